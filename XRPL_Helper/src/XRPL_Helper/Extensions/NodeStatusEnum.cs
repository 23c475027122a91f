/*
 * Ledger node change kinds as in transaction metadata, and offer states.
 */
namespace XRPL_Helper.Extensions;

public enum NodeStatusEnum
{
    CreatedNode,
    ModifiedNode,
    DeletedNode
}

public enum OfferStatusEnum
{
    Created,
    Partially_filled,
    Filled,
    Cancelled
}
