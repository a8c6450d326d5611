// Stand-in for the Microsoft Advertising UET SDK, which no package registry here serves.
// It sends nothing anywhere: the constructor and each TrackGoal write one line to standard
// output with the values they were given, so a run shows what would be reported.
namespace Microsoft.BingAds.UETSdk;

using System.Globalization;

/// <summary>
/// Stand-in for the UET SDK client: prints what it is given instead of reporting it.
/// </summary>
public sealed class UETSdk
{
    public UETSdk(string registryKey, string storeProductId, long tagId)
    {
        Console.WriteLine($"UETSdk created: registryKey={registryKey} storeProductId={storeProductId} tagId={tagId}");
    }

    public void TrackGoal(string action, string? label, string productName, double revenue, string? currencyCode)
    {
        Console.WriteLine(string.Create(
            CultureInfo.InvariantCulture,
            $"UETSdk goal: action={action} label={label} productName={productName} revenue={revenue} currencyCode={currencyCode}"));
    }
}
