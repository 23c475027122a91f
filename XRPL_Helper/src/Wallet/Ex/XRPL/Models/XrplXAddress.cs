/*
 * Holds a classic address with an optional tag and a test flag.
 */
using System.Security.Cryptography;

namespace Wallet.Ex.XRPL.Models;

public sealed class XrplXAddress
{
    public string ClassicAddress { get; set; }
    public uint? Tag { get; set; }
    public bool Test { get; set; }
}
