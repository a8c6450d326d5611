namespace QuareFen.UetAnalytics;

using QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Builds the shared UET tracker for a host session, preferring no tracking
/// over exceptions and tracking-on-error.
/// </summary>
public static class UetTrackerFactory
{
    /// <summary>
    /// Selects the product configuration by package family name and builds the
    /// matching tracker. Any failure in between falls back to
    /// <see cref="NullUetTracker"/>: UET then stays off and the cause is visible
    /// in logs.
    /// </summary>
    public static IUetTracker Create(
        Func<string?> packageFamilyName,
        UetProductConfiguration production,
        UetProductConfiguration test,
        long tagId,
        ILogger logger)
    {
        // Argument checks stay outside the try: a wrong call throws instead of quietly producing a
        // tracker that does nothing.
        ArgumentNullException.ThrowIfNull(packageFamilyName);
        ArgumentNullException.ThrowIfNull(production);
        ArgumentNullException.ThrowIfNull(test);
        ArgumentNullException.ThrowIfNull(logger);

        try
        {
            // The delegate runs inside the try, so a failing package identity lookup also falls
            // back to NullUetTracker.
            var identity = packageFamilyName();
            var configuration = Select(identity, production, test);

            if (configuration is null)
            {
                // Info, not Error: packages outside the UET program are normal.
                logger.LogInfo($"UET tracking stays off: package identity {identity} is outside the UET program.");
                return new NullUetTracker();
            }

            // The tag id is passed as given; nothing here checks it against the configuration.
            return new UetTracker(configuration, tagId, logger);
        }
        catch (Exception ex)
        {
            // Reached when the identity lookup, selection or UetTracker construction throws.
            logger.LogError("UET tracker creation failed; UET tracking stays off for this session.", ex);
            return new NullUetTracker();
        }
    }

    /// <summary>
    /// Public so the mapping can be checked on its own; a null or unknown name returns null rather
    /// than throwing.
    /// </summary>
    public static UetProductConfiguration? Select(
        string? packageFamilyName,
        UetProductConfiguration production,
        UetProductConfiguration test)
    {
        ArgumentNullException.ThrowIfNull(production);
        ArgumentNullException.ThrowIfNull(test);

        // Production is checked first, so if both configurations share a package family name,
        // production wins.
        if (string.Equals(packageFamilyName, production.PackageFamilyName, StringComparison.OrdinalIgnoreCase))
            return production;

        if (string.Equals(packageFamilyName, test.PackageFamilyName, StringComparison.OrdinalIgnoreCase))
            return test;

        return null;
    }
}
