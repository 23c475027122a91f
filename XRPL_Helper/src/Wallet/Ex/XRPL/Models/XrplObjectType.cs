namespace Wallet.Ex.XRPL.Models;

/// <summary>
/// account_objects "type" filter values, sent by name.
/// </summary>
public enum XrplObjectType
{
    offer,
    Ticket
}
