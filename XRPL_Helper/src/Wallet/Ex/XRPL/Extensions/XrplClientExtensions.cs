using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Ex.XRPL.Extensions;

public static class XrplClientExtensions
{
    /// <summary>
    /// SourceTag put on every transaction the wallet builds; none when null.
    /// </summary>
    public static uint? SourceTag { get; set; }

    /// <summary>
    /// One memo holding the text (as hex).
    /// </summary>
    public static List<MemoWrapper> GetMemos(string text) =>
        new() { new MemoWrapper { Memo = new Memo { MemoData = text.ToHex() } } };
}
