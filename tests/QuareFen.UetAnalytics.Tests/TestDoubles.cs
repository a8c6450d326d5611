// The stand-in SDK writes to the process's standard output, which the reporting test captures.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuareFen.UetAnalytics.Tests;

using System.Collections.Concurrent;
using QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Records the log lines it receives.
/// </summary>
public sealed class RecordingLogger : ILogger
{
    public ConcurrentQueue<string> Infos { get; } = new();

    public ConcurrentQueue<string> Errors { get; } = new();

    public void LogInfo(string message) => this.Infos.Enqueue(message);

    public void LogError(string message, Exception exception) => this.Errors.Enqueue(message);
}

/// <summary>
/// Records the calls it receives.
/// </summary>
public sealed class RecordingTracker : IUetTracker
{
    private int initializeCount;

    public int InitializeCount => this.initializeCount;

    public ConcurrentQueue<UetConversion> Conversions { get; } = new();

    public void Initialize() => Interlocked.Increment(ref this.initializeCount);

    public void TrackConversion(UetConversion conversion) => this.Conversions.Enqueue(conversion);
}
