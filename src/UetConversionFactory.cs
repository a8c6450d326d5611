namespace QuareFen.UetAnalytics;

/// <summary>
/// Builds a <see cref="UetConversion"/> from store‑confirmed information.
/// <para>
/// Subscriptions use <c>inapp_subscribe</c> and one‑time purchases use
/// <c>inapp_purchase</c>. Trials keep the same action and get a "(trial)" label
/// suffix.
/// </para>
/// <para>
/// Microsoft Store prices are in micro-units (1 000 000 per currency unit,
/// e.g. £3.99 arrives as 3990000) and UET's Revenue field is the value in local
/// currency natural units (e.g. 3.99). Trials record no money (0).
/// </para>
/// </summary>
public static class UetConversionFactory
{
    public const string InAppPurchaseAction = "inapp_purchase";

    public const string InAppSubscribeAction = "inapp_subscribe";

    // Label suffix for the trial events.
    private const string TrialLabelSuffix = " (trial)";

    /// <summary>
    /// 3990000 micros / 1 000 000 = 3.99; as a double the result may not be exact to the cent.
    /// </summary>
    private const double MicrosPerCurrencyUnit = 1_000_000d;

    /// <summary>
    /// Creates the conversion for a completed store purchase.
    /// </summary>
    /// <param name="isSubscription">
    /// <c>true</c> for a subscription; <c>false</c> for a one-time in-app purchase.
    /// </param>
    /// <param name="isTrial">
    /// <c>true</c> for the trial phase of a subscription; the label gets a
    /// "(trial)" suffix and the revenue is 0.
    /// </param>
    /// <param name="planName">
    /// Plan name for the conversion label; when missing, the in-app product
    /// name is used as the label instead.
    /// </param>
    /// <param name="inApp">
    /// In-app product name; combined with <paramref name="planName"/> as the label.
    /// </param>
    /// <param name="priceMicros">
    /// The event's value in Microsoft Store micro-units; divided by 1 000 000
    /// because UET's Revenue field wants natural units (e.g. 3.99 for £3.99).
    /// </param>
    /// <param name="currencyCode">
    /// ISO currency code of the purchase, or null when unknown.
    /// </param>
    public static UetConversion Create(
        bool isSubscription,
        bool isTrial,
        string? planName,
        string? inApp,
        double priceMicros,
        string? currencyCode)
    {
        var action = isSubscription ? InAppSubscribeAction : InAppPurchaseAction;

        // Whitespace-only names are treated as missing, so the label never starts with blanks.
        var label = string.IsNullOrWhiteSpace(planName) ? null : planName;
        // Label rules: plan "Pro" plus in-app "Monthly" gives "Pro | Monthly"; only one present
        // gives that one; neither gives null.
        if (!string.IsNullOrWhiteSpace(inApp))
            label = label is null ? inApp : $"{label} | {inApp}";

        // Marks the event as a trial in the label.
        // A trial with no plan or in-app name gets the bare label "(trial)"; otherwise the suffix
        // is appended, e.g. "Pro | Monthly (trial)".
        if (isTrial)
            label = string.IsNullOrWhiteSpace(label) ? TrialLabelSuffix.Trim() : label + TrialLabelSuffix;

        // A trial records no money.
        var revenue = isTrial ? 0d : priceMicros / MicrosPerCurrencyUnit;

        return new UetConversion(action, label, revenue, currencyCode);
    }
}
