namespace MiraLor.WindowsStore.Uet;

using QuareFen.UetAnalytics;

/// <summary>
/// Central UET configuration for the products that ship UET: the Microsoft Store
/// DraraTor apps (release and test) and the GalleTra apps (release and test).
/// <para>
/// All products share one UET tag, <see cref="TagId"/>.
/// </para>
/// <para>
/// One configuration per product identity. The app's package family name selects
/// the configuration and tells release from test. <see cref="UetProductConfiguration.StoreProductId"/>
/// is the Store product whose conversions belong to the app's reports.
/// </para>
/// </summary>
public static class UetProductConfigurations
{
    // DraraTor (Microsoft Store) products.
    public static readonly UetProductConfiguration DraraTor = new(
        packageFamilyName: "QuareFen.DraraTor_8m57vzdwnbybp",
        registryKey: "QuareFen.DraraTor.Uet",
        storeProductId: "YOUR_STORE_PRODUCT_ID",
        productName: "DraraTor");

    /// <summary>
    /// Both DraraTor identities report under the one product name, so release and test are told
    /// apart only by package family name and registry key.
    /// </summary>
    public static readonly UetProductConfiguration DraraTorTest = new(
        packageFamilyName: "QuareFen.OfficeSuiteFreeTest_8m57vzdwnbybp",
        registryKey: "QuareFen.OfficeSuiteFreeTest.Uet",
        storeProductId: "YOUR_STORE_PRODUCT_ID",
        productName: "DraraTor");

    // GalleTra products.
    public static readonly UetProductConfiguration GalleTra = new(
        packageFamilyName: "QuareFen.GalleTra_8m57vzdwnbybp",
        registryKey: "QuareFen.GalleTra.Uet",
        storeProductId: "YOUR_STORE_PRODUCT_ID",
        productName: "GalleTra");

    /// <summary>
    /// Same scheme as DraraTor: the test identity differs in package family name and registry key,
    /// while keeping the product name "GalleTra".
    /// </summary>
    public static readonly UetProductConfiguration GalleTraTest = new(
        packageFamilyName: "QuareFen.PdfExtraTest_8m57vzdwnbybp",
        registryKey: "QuareFen.PdfExtraTest.Uet",
        storeProductId: "YOUR_STORE_PRODUCT_ID",
        productName: "GalleTra");

    /// <summary>
    /// The shared Microsoft Advertising UET tag id.
    /// </summary>
    public const long TagId = 0;

    /// <summary>
    /// Each registry key above already ends with this suffix; nothing in this class appends it.
    /// </summary>
    private const string RegistryKeySuffix = ".Uet";
}
