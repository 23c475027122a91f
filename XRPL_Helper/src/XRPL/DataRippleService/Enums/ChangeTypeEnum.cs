/*
 * Names the kind of each BalanceChangeData entry; exchange is the only kind.
 */
namespace XRPL.DataRippleService.Enums;

public enum ChangeTypeEnum
{
    exchange
}
