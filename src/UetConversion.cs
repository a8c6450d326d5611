namespace QuareFen.UetAnalytics;

/// <summary>
/// One conversion event to report to UET.
/// <para>
/// <see cref="Revenue"/> is the event's value in local currency natural units
/// (e.g. 3.99).
/// </para>
/// <para>
/// Leave the revenue and currency code at 0 / null when the conversion has no
/// value information; such an event is counted but carries no money.
/// </para>
/// </summary>
public sealed class UetConversion
{
    /// <summary>
    /// Only the action is validated; a negative or non-finite revenue, or revenue without a
    /// currency code, passes through unchanged.
    /// </summary>
    public UetConversion(string action, string? label, double revenue, string? currencyCode)
    {
        if (string.IsNullOrWhiteSpace(action))
            throw new ArgumentException("Action is required.", nameof(action));

        this.Action = action;
        this.Label = label;
        // Natural units, not micros: 3.99 rather than 3990000.
        this.Revenue = revenue;
        this.CurrencyCode = currencyCode;
    }

    public string Action { get; }

    public string? Label { get; }

    public double Revenue { get; }

    public string? CurrencyCode { get; }
}
