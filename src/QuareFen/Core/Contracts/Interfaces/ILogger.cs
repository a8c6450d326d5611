namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Receives the library's log lines; the host hands in its own implementation.
/// </summary>
public interface ILogger
{
    /// <summary>
    /// Logs an informational message.
    /// </summary>
    void LogInfo(string message);

    /// <summary>
    /// Logs an error together with the exception that caused it.
    /// </summary>
    void LogError(string message, Exception exception);
}
