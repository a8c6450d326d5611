namespace QuareFen.UetAnalytics;

using QuareFen.Core.Contracts.Interfaces;
using Microsoft.BingAds.UETSdk;

/// <summary>
/// Reports conversion goals to Microsoft Advertising via the UET SDK.
/// <para>
/// The SDK is created once, on a background task; Initialize starts that
/// creation and TrackConversion starts it lazily if Initialize was not called.
/// If creation fails, tracking stays off for the session.
/// </para>
/// <para>
/// Every send runs on a background task; failures are logged and never reach
/// the caller.
/// </para>
/// </summary>
public sealed class UetTracker : IUetTracker
{
    private readonly UetProductConfiguration configuration;
    private readonly long tagId;
    private readonly ILogger logger;
    /// <summary>
    /// Null until first use; after that it holds the single creation task whose result, possibly
    /// null, is reused for the rest of the session.
    /// </summary>
    private Task<UETSdk?>? initializationTask;
    private readonly object initializationLock = new();

    public UetTracker(UetProductConfiguration configuration, long tagId, ILogger logger)
    {
        this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        this.tagId = tagId;
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public void Initialize() => this.EnsureInitializationStarted();

    /// <summary>
    /// The returned task is dropped, so this returns before anything is sent and an exception
    /// raised later never reaches the caller.
    /// </summary>
    public void TrackConversion(UetConversion conversion)
    {
        if (conversion is null)
            throw new ArgumentNullException(nameof(conversion));

        // Fire-and-forget: failures are logged inside TrackConversionAsync.
        this.TrackConversionAsync(conversion);
    }

    private async Task TrackConversionAsync(UetConversion conversion)
    {
        try
        {
            // Every conversion awaits the same creation task, so events tracked before creation
            // finishes are sent once it completes, in no guaranteed order.
            var sdk = await this.EnsureInitializationStarted().ConfigureAwait(false);
            // A null SDK means creation failed; the event is then skipped silently, since that
            // failure was already logged once.
            sdk?.TrackGoal(
                conversion.Action,
                conversion.Label,
                this.configuration.ProductName,
                conversion.Revenue,
                conversion.CurrencyCode);
        }
        catch (Exception ex)
        {
            this.logger.LogError("UET conversion tracking failed.", ex);
        }
    }

    private Task<UETSdk?> EnsureInitializationStarted()
    {
        lock (this.initializationLock)
        {
            // The lock keeps two threads from each starting a creation; a failed creation is not
            // retried, because the task stays cached.
            return this.initializationTask ??= Task.Run(this.CreateSdk);
        }
    }

    private UETSdk? CreateSdk()
    {
        try
        {
            // Runs on the thread pool so the SDK constructor cannot block the caller's thread.
            return new UETSdk(this.configuration.RegistryKey, this.configuration.StoreProductId, this.tagId);
        }
        catch (Exception ex)
        {
            this.logger.LogError("UET SDK initialization failed; UET tracking stays off for this session.", ex);
            return null;
        }
    }
}
