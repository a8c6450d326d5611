namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// A part that takes part in the host's startup.
/// </summary>
public interface IHostStartupParticipant
{
    /// <summary>
    /// Called once by the host when it has started.
    /// </summary>
    void OnStarted();
}
