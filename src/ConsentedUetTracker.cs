namespace QuareFen.UetAnalytics;

/// <summary>
/// Gates conversion reporting behind a consent check.
/// <para>
/// Consent is re-checked on every call, so flipping consent takes effect
/// immediately; the tracker underneath decides whether tags start up at all.
/// </para>
/// </summary>
public sealed class ConsentedUetTracker : IUetTracker
{
    private readonly IUetTracker tracker;
    /// <summary>
    /// Consent is asked for again on each call instead of cached, so the delegate must be cheap and
    /// callable from any thread that tracks.
    /// </summary>
    private readonly Func<bool> isConsented;

    public ConsentedUetTracker(IUetTracker tracker, Func<bool> isConsented)
    {
        ArgumentNullException.ThrowIfNull(tracker);
        ArgumentNullException.ThrowIfNull(isConsented);

        this.tracker = tracker;
        this.isConsented = isConsented;
    }

    public void Initialize()
    {
        // Without consent at start, the inner tracker never begins SDK creation here; a later
        // consented TrackConversion can still start it lazily.
        if (this.isConsented())
            this.tracker.Initialize();
    }

    public void TrackConversion(UetConversion conversion)
    {
        // Null is rejected even when consent is off, so callers get the same contract either way.
        ArgumentNullException.ThrowIfNull(conversion);

        if (this.isConsented())
            this.tracker.TrackConversion(conversion);
    }
}
