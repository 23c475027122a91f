/*
 * Fee levels in rising order; Auto is zero and so the default.
 */
namespace ZenriTro.Application.Enums
{
    public enum TransactionFeeTypes
    {
        Auto = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }
}
