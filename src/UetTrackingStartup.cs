namespace QuareFen.UetAnalytics;

using QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Starts UET tracking from the host startup event when enabled.
/// <para>
/// The tracker is created and initialized on a background task; a failure is
/// logged and does not delay launch.
/// </para>
/// </summary>
public sealed class UetTrackingStartup : IHostStartupParticipant
{
    private readonly Func<IUetTracker> tracker;
    private readonly bool isEnabled;
    private readonly ILogger logger;

    public UetTrackingStartup(Func<IUetTracker> tracker, bool isEnabled, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(tracker);
        ArgumentNullException.ThrowIfNull(logger);

        this.tracker = tracker;
        this.isEnabled = isEnabled;
        this.logger = logger;
    }

    // Synchronous interface; the body starts fire-and-forget so startup is not
    // blocked by SDK initialization.
    public void OnStarted()
    {
        // When disabled, the tracker delegate is never invoked, so no tracker is built for this
        // session.
        if (!this.isEnabled)
            return;

        this.StartAsync();
    }

    private async Task StartAsync()
    {
        try
        {
            // The delegate itself runs on the pool too, so the identity lookup and tracker
            // construction stay off the startup thread as well.
            await Task.Run(() => this.tracker().Initialize());
        }
        catch (Exception ex)
        {
            // Catches exceptions thrown by the delegate or by Initialize; conversion failures
            // after this point are logged by the tracker itself.
            this.logger.LogError("Starting UET tracking failed; UET tracking stays off for this session.", ex);
        }
    }
}
