/*
 * Status enum that defines only Success, with the value zero.
 */
namespace ZenriTro.Application.Enums
{
    public enum TransactionStatuses
    {
        Success = 0,
    }
}
