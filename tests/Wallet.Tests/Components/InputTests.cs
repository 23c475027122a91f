/*
 * bUnit tests of the input components: NumberBox for decimal? and int, TextBox, CodeInput and
 * Switcher. A recording clipboard is registered as IClipboardService so that copy buttons can be
 * checked with their notify flag. Loose JS mode lets the components' JS calls pass unplanned.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Wallet.UI.Components.CodeInput;
using Wallet.UI.Components.NumberBox;
using Wallet.UI.Components.Switcher;
using Wallet.UI.Components.TextBox;
using Wallet.UI.Core.Services;

namespace Wallet.Tests.Components;

public class InputTests : BunitContext
{
    /// <summary>
    /// Shared with the services so that tests can read what was copied.
    /// </summary>
    private readonly Clipboard _clipboard = new();

    public InputTests()
    {
        Services.AddSingleton<IClipboardService>(_clipboard);
        // In loose mode, JS calls nobody set up return defaults instead of failing.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void NumberBox_reads_decimals_and_keeps_the_last_good_text()
    {
        var raised = new List<decimal?>();
        var cut = Render<NumberBox<decimal?>>(p => p.Add(x => x.ValueChanged, v => raised.Add(v)));
        // Types text into the box and returns the value attribute the box shows afterwards.
        string Type(string text)
        {
            cut.Find("input").Input(text);
            return cut.Find("input").GetAttribute("value");
        }

        // A comma is taken as the decimal separator and shown as a dot.
        Assert.Equal("1.5", Type("1,5"));
        Assert.Equal("1.5", Type("1.5."));   // a second separator is refused
        Assert.Equal("12.", Type("12."));    // kept as text, no value yet
        // A leading separator gains a zero: ".5" is shown as "0.5".
        Assert.Equal("0.5", Type(".5"));
        Assert.Equal("0.5", Type("abc"));    // not a number: dropped
        Assert.Equal("", Type(""));          // cleared: back to default

        // Only accepted values are raised: 1.5, 0.5, then null for the cleared box. The refused
        // "1.5." and "abc" and the unfinished "12." raise nothing.
        Assert.Equal(new decimal?[] { 1.5m, 0.5m, null }, raised);
        Assert.Null(cut.Instance.Value);
    }

    [Fact]
    public void NumberBox_of_int_refuses_separators_and_overflow()
    {
        var raised = new List<int>();
        var cut = Render<NumberBox<int>>(p => p.Add(x => x.ValueChanged, v => raised.Add(v)));

        cut.Find("input").Input("7");
        // "7.5" is refused because an int takes no separator.
        cut.Find("input").Input("7.5");
        // 99999999999 is beyond int.MaxValue (2147483647) and is refused, so the value stays 7.
        cut.Find("input").Input("99999999999");

        Assert.Equal(new[] { 7 }, raised);
        Assert.Equal(7, cut.Instance.Value);
    }

    [Fact]
    public void TextBox_raises_only_real_changes_and_copies_with_notice()
    {
        var raised = new List<string>();
        var cut = Render<TextBox>(p => p
            .Add(x => x.ValueChanged, v => raised.Add(v))
            .Add(x => x.ShowCopyToClipboardButton, true));

        cut.Find("input").Change("rAddress");
        // The parent sending back the same value raises no second change.
        cut.Render(p => p.Add(x => x.Value, "rAddress")); // the parent echoes it back
        // The copy button copies the value with notify set to true.
        cut.Find(".input-group-text").Click();

        Assert.Equal(new[] { "rAddress" }, raised);
        Assert.Equal(("rAddress", true), Assert.Single(_clipboard.Copied));
    }

    [Fact]
    public void CodeInput_completes_only_when_every_box_is_filled_and_marks_a_failed_check()
    {
        var completed = new List<string>();
        var cut = Render<CodeInput>(p => p
            .Add(x => x.Length, 3)
            .Add(x => x.Validation, code => code == "123")
            .Add(x => x.ValueComplete, v => completed.Add(v)));
        void Type(int box, string digit) => cut.FindAll("input")[box].Input(digit);

        Type(0, "1");
        Type(1, "2");
        Assert.Empty(completed);

        Type(2, "3");
        Assert.Equal(new[] { "123" }, completed);
        Assert.DoesNotContain("invalid", cut.Find(".code-input").ClassList);

        // Changing the last box of a full code completes again with "124"; Validation rejects it,
        // so the box is marked invalid.
        Type(2, "4");
        Assert.Equal(new[] { "123", "124" }, completed);
        Assert.Contains("invalid", cut.Find(".code-input").ClassList);
    }

    [Fact]
    public void CodeInput_keeps_digits_on_other_keys_and_refuses_letters()
    {
        var completed = new List<string>();
        var cut = Render<CodeInput>(p => p
            .Add(x => x.Length, 2)
            .Add(x => x.ValueComplete, v => completed.Add(v)));
        IElement Box(int box) => cut.FindAll("input")[box];

        Box(0).Input("1");
        // Key-ups of a digit, Tab or Shift leave the digit already typed in place.
        Box(0).KeyUp(new KeyboardEventArgs { Key = "1" });
        Box(1).KeyUp(new KeyboardEventArgs { Key = "Tab" });   // focus moved on with Tab
        Box(1).KeyUp(new KeyboardEventArgs { Key = "Shift" });
        Assert.Equal('1', cut.Instance.Value[0]);

        // A letter is refused, so the code is not complete.
        Box(1).Input("a");
        Assert.Empty(completed);
        Box(1).Input("2");
        Assert.Equal(new[] { "12" }, completed);
    }

    [Fact]
    public void NumberBox_copies_before_any_value_is_set()
    {
        var cut = Render<NumberBox<decimal>>(p => p.Add(x => x.ShowCopyToClipboardButton, true));

        cut.Find(".input-group-text").Click();

        // With no value set the box copies the default 0, and with notify false, unlike TextBox.
        Assert.Equal(("0", false), Assert.Single(_clipboard.Copied));
    }

    [Fact]
    public void Switcher_raises_only_when_the_value_changes()
    {
        var raised = new List<bool>();
        var cut = Render<Switcher>(p => p.Add(x => x.ValueChanged, v => raised.Add(v)));

        cut.Find("input").Change(true);
        cut.Render(p => p.Add(x => x.Value, true)); // the parent echoes it back
        // The echoed true raised nothing; only the user changes true and false are recorded.
        cut.Find("input").Change(false);

        Assert.Equal(new[] { true, false }, raised);
    }

    private sealed class Clipboard : IClipboardService
    {
        public List<(string, bool)> Copied { get; } = new();

        /// <summary>
        /// The one-argument overload records notify as false.
        /// </summary>
        public Task CopyToAsync(string text) => CopyToAsync(text, false);

        public Task CopyToAsync(string text, bool notify)
        {
            Copied.Add((text, notify));
            return Task.CompletedTask;
        }

        public Task<string> PasteFromAsync() => Task.FromResult(string.Empty);
    }
}
