namespace QuareFen.UetAnalytics;

/// <summary>
/// Identifies one shipping identity of a product — and the UET reporting identity
/// of the app: which package runs, which registry key it uses, which Store product
/// its conversions belong to, and how it names itself to UET.
/// </summary>
public sealed class UetProductConfiguration
{
    /// <summary>
    /// All four values are required and must be non-blank; an invalid configuration throws here
    /// rather than failing later inside the SDK.
    /// </summary>
    public UetProductConfiguration(
        string packageFamilyName,
        string registryKey,
        string storeProductId,
        string productName)
    {
        if (string.IsNullOrWhiteSpace(packageFamilyName))
            throw new ArgumentException("Package family name is required.", nameof(packageFamilyName));
        // Compared case-insensitively by UetTrackerFactory.Select, so two configurations differing
        // only in case would never both be selected.
        this.PackageFamilyName = packageFamilyName;

        if (string.IsNullOrWhiteSpace(registryKey))
            throw new ArgumentException("Registry key is required.", nameof(registryKey));
        this.RegistryKey = registryKey;

        if (string.IsNullOrWhiteSpace(storeProductId))
            throw new ArgumentException("Store product id is required.", nameof(storeProductId));
        this.StoreProductId = storeProductId;

        if (string.IsNullOrWhiteSpace(productName))
            throw new ArgumentException("Product name is required.", nameof(productName));
        this.ProductName = productName;
    }

    /// <summary>
    /// The package family name this configuration belongs to; selects the
    /// configuration at runtime.
    /// </summary>
    public string PackageFamilyName { get; }

    /// <summary>
    /// The registry key passed to the UET SDK.
    /// </summary>
    public string RegistryKey { get; }

    /// <summary>
    /// The Microsoft Store product id to report conversions against for this app.
    /// </summary>
    public string StoreProductId { get; }

    /// <summary>
    /// The product name reported with every conversion.
    /// </summary>
    public string ProductName { get; }
}
