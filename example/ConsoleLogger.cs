namespace QuareFen.UetAnalytics.Example;

using QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Writes the library's log lines to standard error.
/// </summary>
public sealed class ConsoleLogger : ILogger
{
    public void LogInfo(string message) => Console.Error.WriteLine($"info: {message}");

    public void LogError(string message, Exception exception) =>
        Console.Error.WriteLine($"error: {message} {exception.Message}");
}
