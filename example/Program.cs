namespace QuareFen.UetAnalytics.Example;

using System.Globalization;
using MiraLor.WindowsStore.Uet;

/// <summary>
/// A console host: starts UET tracking as an app does at startup, then reports the purchases read
/// from standard input, one a line: kind,phase,plan,in-app,price-micros,currency.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        (UetProductConfiguration Production, UetProductConfiguration Test)? product = args.FirstOrDefault() switch
        {
            "DraraTor" => (UetProductConfigurations.DraraTor, UetProductConfigurations.DraraTorTest),
            "GalleTra" => (UetProductConfigurations.GalleTra, UetProductConfigurations.GalleTraTest),
            _ => null,
        };
        if (product is null || args.Length < 2)
        {
            Console.Error.WriteLine("usage: DraraTor|GalleTra <package family name> [no-consent]");
            return 1;
        }

        var packageFamilyName = args[1];
        var consented = args.Length < 3 || args[2] != "no-consent";
        var logger = new ConsoleLogger();

        // Built once, on first use: the startup delegate builds it off the startup thread, and the
        // purchases below go to the same instance.
        var tracker = new Lazy<IUetTracker>(() => new ConsentedUetTracker(
            UetTrackerFactory.Create(
                () => packageFamilyName,
                product.Value.Production,
                product.Value.Test,
                UetProductConfigurations.TagId,
                logger),
            () => consented));
        new UetTrackingStartup(() => tracker.Value, isEnabled: true, logger).OnStarted();

        string? line;
        while ((line = Console.In.ReadLine()) is not null)
        {
            var fields = line.Split(',').Select(field => field.Length == 0 ? null : field).ToArray();
            if (fields.Length != 6
                || !double.TryParse(fields[4], NumberStyles.Float, CultureInfo.InvariantCulture, out var priceMicros))
            {
                Console.Error.WriteLine($"skipped: {line}");
                continue;
            }

            tracker.Value.TrackConversion(UetConversionFactory.Create(
                isSubscription: fields[0] == "subscription",
                isTrial: fields[1] == "trial",
                planName: fields[2],
                inApp: fields[3],
                priceMicros: priceMicros,
                currencyCode: fields[5]));
        }

        // Sends run in the background with no handle to wait on; give them a moment to finish.
        Thread.Sleep(TimeSpan.FromSeconds(1));
        return 0;
    }
}
