/*
 * Tests the library one job at a time: turning a purchase into a conversion, picking a product
 * configuration, building trackers, reporting to the SDK, gating on consent and running at
 * startup. Test parallelization is disabled for the whole assembly, so the one test that redirects
 * Console.Out cannot mix its captured output with another test's. Work that runs in the background
 * is checked by polling with SpinWait up to Bound.
 */
namespace QuareFen.UetAnalytics.Tests;

using MiraLor.WindowsStore.Uet;
using Xunit;

/// <summary>
/// One test for each job of the library, then the rules and error paths they rest on.
/// </summary>
public sealed class UetAnalyticsTests
{
    /// <summary>
    /// Upper limit for polling background work: SpinUntil returns false when it runs out, so a
    /// stuck path fails the test instead of hanging it.
    /// </summary>
    private static readonly TimeSpan Bound = TimeSpan.FromSeconds(5);

    private static readonly UetProductConfiguration DraraTor = UetProductConfigurations.DraraTor;

    private static readonly UetProductConfiguration DraraTorTest = UetProductConfigurations.DraraTorTest;

    [Fact]
    public void Job1_PurchaseBecomesConversion()
    {
        // Prices arrive in micros: 3_990_000 / 1,000,000 gives revenue 3.99, and isSubscription
        // true gives the subscribe action.
        var conversion = UetConversionFactory.Create(true, false, "Pro", "Monthly", 3_990_000, "GBP");

        Assert.Equal("inapp_subscribe", conversion.Action);
        Assert.Equal("Pro | Monthly", conversion.Label);
        // The 6 compares to six decimal places, since dividing micros gives a double.
        Assert.Equal(3.99, conversion.Revenue, 6);
        Assert.Equal("GBP", conversion.CurrencyCode);
    }

    [Fact]
    public void Job2_RunningPackageSelectsItsConfiguration()
    {
        // Assert.Same requires the very production instance that was passed in, not an equal copy.
        Assert.Same(DraraTor, UetTrackerFactory.Select("QuareFen.DraraTor_8m57vzdwnbybp", DraraTor, DraraTorTest));
    }

    [Fact]
    public void Job3_KnownIdentityGetsUetTracker()
    {
        var logger = new RecordingLogger();

        // The lookup returns production's own identity, so the success path is taken, and it logs
        // nothing at all.
        var tracker = UetTrackerFactory.Create(() => DraraTor.PackageFamilyName, DraraTor, DraraTorTest, 7, logger);

        Assert.IsType<UetTracker>(tracker);
        Assert.Empty(logger.Infos);
        Assert.Empty(logger.Errors);
    }

    [Fact]
    public void Job4_ConversionsReachSdkCreatedOnce()
    {
        var output = new StringWriter();
        var original = Console.Out;
        // UETSdk writes with Console.WriteLine, so its lines land in output until the finally
        // block restores the real writer.
        Console.SetOut(output);
        // Console wraps the buffer in a writer that locks itself on each write; reads take that lock too.
        string Captured()
        {
            lock (Console.Out)
                return output.ToString();
        }

        try
        {
            var tracker = UetTrackerFactory.Create(
                () => UetProductConfigurations.GalleTra.PackageFamilyName,
                UetProductConfigurations.GalleTra,
                UetProductConfigurations.GalleTraTest,
                42,
                new RecordingLogger());

            tracker.Initialize();
            tracker.TrackConversion(new UetConversion("inapp_purchase", "RemoveAds", 3.99, "GBP"));
            // The null label and currency still print their keys, with empty values after the
            // equals sign.
            tracker.TrackConversion(new UetConversion("inapp_subscribe", null, 0, null));

            // Reporting happens off the calling thread, so the test waits until both goal lines
            // have appeared.
            Assert.True(SpinWait.SpinUntil(() => CountOf(Captured(), "UETSdk goal") == 2, Bound));
            var text = Captured();
            // Initialize plus two conversions must construct the SDK exactly once.
            Assert.Equal(1, CountOf(text, "UETSdk created"));
            // tagId=42 comes from the Create argument; the registry key and product id come from
            // the GalleTra configuration.
            Assert.Contains("registryKey=QuareFen.GalleTra.Uet storeProductId=YOUR_STORE_PRODUCT_ID tagId=42", text);
            Assert.Contains("action=inapp_purchase label=RemoveAds productName=GalleTra revenue=3.99 currencyCode=GBP", text);
            Assert.Contains("action=inapp_subscribe label= productName=GalleTra revenue=0 currencyCode=", text);
        }
        finally
        {
            Console.SetOut(original);
        }
    }

    [Fact]
    public void Job5_ConsentGatesEveryCall()
    {
        var inner = new RecordingTracker();
        // The lambda captures this local, so setting it to true below changes the consent answer
        // without building a new tracker.
        var consented = false;
        var tracker = new ConsentedUetTracker(inner, () => consented);
        var conversion = new UetConversion("inapp_purchase", null, 0, null);

        tracker.TrackConversion(conversion);
        Assert.Empty(inner.Conversions);

        consented = true;
        tracker.TrackConversion(conversion);
        // Assert.Single returns the one recorded item; Same checks that the conversion passed
        // through unchanged.
        Assert.Same(conversion, Assert.Single(inner.Conversions));
    }

    [Fact]
    public void Consent_WithoutItInitializeIsNotPassedOnAndNullIsRefused()
    {
        var inner = new RecordingTracker();
        var tracker = new ConsentedUetTracker(inner, () => false);

        tracker.Initialize();

        Assert.Equal(0, inner.InitializeCount);
        // Assert.Throws matches the exact exception type, so a derived or base type would fail
        // here.
        Assert.Throws<ArgumentNullException>(() => tracker.TrackConversion(null!));
    }

    [Fact]
    public void Job6_EnabledStartupBuildsAndInitializesTracker()
    {
        var inner = new RecordingTracker();

        new UetTrackingStartup(() => inner, isEnabled: true, new RecordingLogger()).OnStarted();

        // OnStarted returns before the tracker is built and initialized, so the test polls for the
        // single Initialize call.
        Assert.True(SpinWait.SpinUntil(() => inner.InitializeCount == 1, Bound));
    }

    /// <summary>
    /// Rows trace the rules: a blank plan is dropped, so " " and "RemoveAds" give "RemoveAds" and
    /// 500_000 micros give 0.5; two blanks give a null label; a trial appends "(trial)" and reports
    /// revenue 0 even at 3_990_000 micros.
    /// </summary>
    [Theory]
    [InlineData(false, false, "Pro", null, 1_000_000, "inapp_purchase", "Pro", 1)]
    [InlineData(false, false, " ", "RemoveAds", 500_000, "inapp_purchase", "RemoveAds", 0.5)]
    [InlineData(false, false, "", "  ", 0, "inapp_purchase", null, 0)]
    [InlineData(true, true, "Pro", "Monthly", 3_990_000, "inapp_subscribe", "Pro | Monthly (trial)", 0)]
    [InlineData(true, true, null, " ", 3_990_000, "inapp_subscribe", "(trial)", 0)]
    public void Conversion_LabelAndRevenueRules(
        bool isSubscription, bool isTrial, string? plan, string? inApp, double micros, string action, string? label, double revenue)
    {
        // Currency is passed as null because only action, label and revenue are checked.
        var conversion = UetConversionFactory.Create(isSubscription, isTrial, plan, inApp, micros, null);

        Assert.Equal(action, conversion.Action);
        Assert.Equal(label, conversion.Label);
        Assert.Equal(revenue, conversion.Revenue, 6);
    }

    [Fact]
    public void Conversion_BlankActionIsRefused()
    {
        Assert.Throws<ArgumentException>(() => new UetConversion(" ", "label", 1, "GBP"));
    }

    [Theory]
    [InlineData("QUAREFEN.OFFICESUITEFREETEST_8M57VZDWNBYBP", "QuareFen.OfficeSuiteFreeTest.Uet")]
    [InlineData("quarefen.pdfextratest_8m57vzdwnbybp", "QuareFen.PdfExtraTest.Uet")]
    [InlineData("QuareFen.Unknown_8m57vzdwnbybp", null)]
    [InlineData(null, null)]
    public void Selection_MatchesEitherIdentityIgnoringCase(string? packageFamilyName, string? registryKey)
    {
        // Select returns null when neither identity matches, so ?? falls through to the second
        // product; a null family name matches neither.
        var selected = UetTrackerFactory.Select(packageFamilyName, DraraTor, DraraTorTest)
            ?? UetTrackerFactory.Select(packageFamilyName, UetProductConfigurations.GalleTra, UetProductConfigurations.GalleTraTest);

        Assert.Equal(registryKey, selected?.RegistryKey);
    }

    [Fact]
    public void Selection_ProductionWinsTie()
    {
        // The twin shares production's family name, so both arguments match and production must be
        // chosen.
        var twin = new UetProductConfiguration(DraraTor.PackageFamilyName, "Other.Uet", "P", "Other");

        Assert.Same(DraraTor, UetTrackerFactory.Select(DraraTor.PackageFamilyName, DraraTor, twin));
    }

    [Theory]
    [InlineData(" ", "k", "p", "n")]
    [InlineData("f", "", "p", "n")]
    [InlineData("f", "k", " ", "n")]
    [InlineData("f", "k", "p", null)]
    public void Configuration_BlankValueIsRefused(string? family, string? key, string? product, string? name)
    {
        // Each row blanks one of the four values; the null row also expects plain
        // ArgumentException, since Assert.Throws does not accept derived types such as
        // ArgumentNullException.
        Assert.Throws<ArgumentException>(() => new UetProductConfiguration(family!, key!, product!, name!));
    }

    [Fact]
    public void Creation_UnknownIdentityGivesNullTrackerWithInfo()
    {
        var logger = new RecordingLogger();

        // An unknown identity gives a no-op tracker and one info line naming that identity, and no
        // error.
        var tracker = UetTrackerFactory.Create(() => "QuareFen.Other_x", DraraTor, DraraTorTest, 0, logger);

        Assert.IsType<NullUetTracker>(tracker);
        Assert.Contains("QuareFen.Other_x", Assert.Single(logger.Infos));
        Assert.Empty(logger.Errors);
    }

    [Fact]
    public void Creation_ThrowingLookupGivesNullTrackerWithError()
    {
        var logger = new RecordingLogger();

        // Create catches the lookup's exception, logs one error and still returns a no-op tracker.
        var tracker = UetTrackerFactory.Create(
            () => throw new InvalidOperationException("no identity"), DraraTor, DraraTorTest, 0, logger);

        Assert.IsType<NullUetTracker>(tracker);
        Assert.Single(logger.Errors);
    }

    [Fact]
    public void Creation_NullArgumentThrows()
    {
        var logger = new RecordingLogger();
        Func<string?> identity = () => DraraTor.PackageFamilyName;

        // Each required argument is nulled in turn; the tag id is a value type and is not checked.
        Assert.Throws<ArgumentNullException>(() => UetTrackerFactory.Create(null!, DraraTor, DraraTorTest, 0, logger));
        Assert.Throws<ArgumentNullException>(() => UetTrackerFactory.Create(identity, null!, DraraTorTest, 0, logger));
        Assert.Throws<ArgumentNullException>(() => UetTrackerFactory.Create(identity, DraraTor, null!, 0, logger));
        Assert.Throws<ArgumentNullException>(() => UetTrackerFactory.Create(identity, DraraTor, DraraTorTest, 0, null!));
    }

    [Fact]
    public void Reporting_NullConversionThrows()
    {
        // The tracker is built directly, bypassing the factory, to test its own argument check.
        var tracker = new UetTracker(DraraTor, 0, new RecordingLogger());

        Assert.Throws<ArgumentNullException>(() => tracker.TrackConversion(null!));
    }

    [Fact]
    public void Startup_DisabledNeverRunsDelegate()
    {
        var runs = 0;

        Func<IUetTracker> tracker = () =>
        {
            Interlocked.Increment(ref runs);
            return new RecordingTracker();
        };

        new UetTrackingStartup(tracker, isEnabled: false, new RecordingLogger()).OnStarted();

        // A negative can only be shown over a bounded wait: SpinUntil returning false means the
        // delegate never ran in 300 ms.
        Assert.False(SpinWait.SpinUntil(() => runs > 0, TimeSpan.FromMilliseconds(300)));
    }

    [Fact]
    public void Startup_ThrowingDelegateIsLogged()
    {
        var logger = new RecordingLogger();

        // The delegate throws on the background path, so OnStarted itself returns normally and the
        // error surfaces only in the log.
        new UetTrackingStartup(() => throw new InvalidOperationException("boom"), isEnabled: true, logger).OnStarted();

        Assert.True(SpinWait.SpinUntil(() => logger.Errors.Count == 1, Bound));
    }

    /// <summary>
    /// Splitting on the value leaves one more piece than there are non-overlapping matches: "aXbX"
    /// split on "X" gives three pieces, so 2.
    /// </summary>
    private static int CountOf(string text, string value) => text.Split(value).Length - 1;
}
