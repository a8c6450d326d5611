namespace QuareFen.UetAnalytics;

/// <summary>
/// No-op tracker for products outside the UET program — test packages, non-store
/// channels, anything without a configuration.
/// </summary>
public sealed class NullUetTracker : IUetTracker
{
    /// <summary>
    /// Deliberately empty: callers keep one code path whether or not UET applies to this package.
    /// </summary>
    public void Initialize()
    {
    }

    public void TrackConversion(UetConversion conversion)
    {
    }
}
