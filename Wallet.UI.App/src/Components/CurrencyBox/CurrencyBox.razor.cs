/*
 * Amount input bound to a decimal value and a token chosen from the trustlines. Setting Value
 * clamps it to Max, keeps a dot-separated text copy and raises ValueChanged. Setting Currency
 * looks up the trustline with that key, fills the name fields and raises CurrencyChanged. Typed
 * text is normalized and parsed, then goes through the same value path.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using ZenriTro.Application.Dtos.Currency;

namespace Wallet.UI.App.Components.CurrencyBox;

public partial class CurrencyBox : ComponentBase
{
    [Parameter]
    public bool Visible { get; set; } = true;
    
    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    private decimal? _value;
    [Parameter]
    public decimal? Value
    {
        get => _value;
        set => SetValueInternal(value);
    }

    [Parameter]
    public string ValueSubText { get; set; }
    
    [Parameter]
    public bool IsValid { get; set; } = true;

    private string _currency;
    [Parameter]
    public string Currency
    {
        get => _currency;
        set
        {
            // An unchanged code returns early, so the trustline lookup and CurrencyChanged happen
            // only when the code actually changes.
            if (string.Compare(value, _currency) == 0)
            {
                return;
            }
            
            _currency = value;
            SelectToken(_currency);
        }
    }

    [Parameter]
    public IReadOnlyList<XrpCurrencyDto> Trustlines { get; set; }

    [Parameter]
    public decimal? Max { get; set; }

    [Parameter]
    public string Placeholder { get; set; }

    [Parameter]
    public string Label { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }
    
    [Parameter]
    public XrpCurrencyDto DisplayedCurrency { get; set; }

    [Parameter]
    public bool AllowChangeToken { get; set; }

    [Parameter]
    public EventCallback<decimal?> ValueChanged { get; set; }

    [Parameter]
    public EventCallback<XrpCurrencyDto> CurrencyChanged { get; set; }

    private bool _shouldRender = true;

    private string _valueStr;

    private XrpCurrencyDto _selectedToken;
    private string _currencyName;
    private string _currencyShortName;

    private void SelectToken(string currency)
    {
        // A missing trustline list or an unknown key yields null, which clears the selection and
        // Max.
        var token = Trustlines?.FirstOrDefault(x => x.Key == currency);

        SelectToken(token);
    }

    private void SelectToken(XrpCurrencyDto token)
    {
        if (_selectedToken == token)
        {
            return;
        }

        if (token == null)
        {
            _selectedToken = null;
            _currencyName = null;
            _currencyShortName = null;
            // Dropping Max along with the token removes any upper clamp on later values.
            Max = null;
            return;
        }

        _selectedToken = token;
        _currencyName = token.Name;
        // The short name keeps the first five characters, e.g. "Bitstamp" becomes "Bitst".
        _currencyShortName = token.Name.Length > 5 ? token.Name.Substring(0, 5) : token.Name;

        if (CurrencyChanged.HasDelegate)
        {
            // Raised without awaiting, and only when a token is selected, not when the selection
            // is cleared.
            CurrencyChanged.InvokeAsync(token);
        }
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        return base.SetParametersAsync(parameters);
    }

    private void SetValueInternal(decimal? value)
    {
        if (_value == value)
        {
            return;
        }

        _shouldRender = true;
        // Over-Max input is clamped: with Max 10, entering 15 stores 10; if 10 was already stored,
        // it returns without raising ValueChanged.
        if (Max.HasValue && value > Max)
        {
            if (_value == Max)
            {
                return;
            }

            _value = Max;
        }
        else
        {
            _value = value;
        }

        // Swaps a comma decimal separator from the current culture for a dot, so 1,5 becomes
        // "1.5".
        _valueStr = _value?.ToString().Replace(',', '.');

        if (ValueChanged.HasDelegate)
        {
            ValueChanged.InvokeAsync(_value);
        }
    }

    private void SetValueInternal(string value)
    {
        _shouldRender = true;
        if (string.IsNullOrWhiteSpace(value))
        {
            _valueStr = null;
            return;
        }

        // Accepts either separator: ",5" becomes ".5" and then "0.5".
        var normalized = value.Replace(',', '.');

        if (normalized.StartsWith("."))
        {
            normalized = "0" + normalized;
        }

        // A second dot typed at the end is dropped ("1.2." becomes "1.2"); a single trailing dot
        // ("1.") is kept as text and the value is left unchanged.
        if (normalized.Split('.').Length - 1 > 1 && normalized.EndsWith("."))
        {
            _valueStr = normalized.TrimEnd('.');
            return;
        }
        else if (normalized.EndsWith("."))
        {
            _valueStr = normalized;
            return;
        }

        if (decimal.TryParse(normalized, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
        {
            // Text that parses to the current value, such as "1.50" for 1.5, only replaces the
            // displayed text and raises no event.
            if (_value == result)
            {
                _valueStr = normalized;
                return;
            }
            else
            {
                SetValueInternal(result);
            }
        }
    }

    private void SetMaxInternal(decimal? value)
    {
        Max = value;
        // Lowering Max below the current value pulls the value down and notifies; a null value or
        // null Max compares false and leaves it alone.
        if (_value > Max)
        {
            _value = Max;
            _valueStr = _value.ToString();
            if (ValueChanged.HasDelegate)
            {
                ValueChanged.InvokeAsync(_value);
            }
        }
    }

    private void SetCurrencyInternal(string currency)
    {
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        return base.OnAfterRenderAsync(firstRender);
    }

    protected override Task OnParametersSetAsync()
    {
        // When token changes are off, DisplayedCurrency is reapplied on every parameter set;
        // Currency is resolved afterwards only if nothing got selected.
        if (!AllowChangeToken && DisplayedCurrency != null)
        {
            SelectToken(DisplayedCurrency);
        }

        if (!string.IsNullOrWhiteSpace(Currency) && _selectedToken == null)
        {
            SelectToken(Currency);
        }

        return base.OnParametersSetAsync();
    }

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }
}
