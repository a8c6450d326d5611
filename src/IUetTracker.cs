namespace QuareFen.UetAnalytics;

/// <summary>
/// Reports conversion events to the Microsoft Advertising UET tag.
/// </summary>
public interface IUetTracker
{
    /// <summary>
    /// Starts tracking where the implementation supports it. Safe to call on
    /// every host start.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Reports a conversion event.
    /// </summary>
    void TrackConversion(UetConversion conversion);
}
