/*
 * A bUnit test that presses PasscodeFrame keys for a four-digit code. Delete removes the last
 * digit, and the callback is raised once, when the code is full. Further presses are ignored until
 * ClearAsync with showError empties the dots and shows the error. The next press hides the error
 * again, and the next full code raises a second time.
 */
using Bunit;
using Wallet.UI.Components.PasscodeFrame;

namespace Wallet.Tests.Components;

public class PasscodeFrameTests : BunitContext
{
    [Fact]
    public async Task Gathers_Length_digits_raises_once_and_ClearAsync_resets()
    {
        var raised = new List<PasscodeFrameValueSetEventArgs>();
        var cut = Render<PasscodeFrame>(p => p
            .Add(x => x.Length, 4)
            .Add(x => x.OnValueSetCallback, a => raised.Add(a)));
        // Finds a key button by its label text and clicks it.
        void Press(string key) => cut.FindAll(".passcode-frame-key").First(b => b.TextContent == key).Click();

        Press("1"); Press("2"); Press("9");
        // Delete removes the 9, so the first code reads 1234.
        cut.Find("[aria-label=Delete]").Click();
        Press("3");
        Assert.Empty(raised);
        Press("4");
        Press("5"); // full: ignored until cleared

        var args = Assert.Single(raised);
        Assert.Equal("1234", args.Value);
        Assert.Same(cut.Instance, args.Sender);
        Assert.Equal(4, cut.FindAll(".passcode-frame-dot.filled").Count);

        // ClearAsync runs on the renderer's dispatcher through cut.InvokeAsync.
        await cut.InvokeAsync(() => args.Sender.ClearAsync(showError: true));
        Assert.Empty(cut.FindAll(".passcode-frame-dot.filled"));
        Assert.Single(cut.FindAll(".passcode-frame-error"));

        Press("5");
        Assert.Empty(cut.FindAll(".passcode-frame-error"));
        Press("6"); Press("7"); Press("0");
        Assert.Equal(2, raised.Count);
        Assert.Equal("5670", raised[1].Value);
    }
}
