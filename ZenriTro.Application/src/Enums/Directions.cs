/*
 * Two-valued direction, with Positive as the zero default.
 */
namespace ZenriTro.Application.Enums
{
    public enum Directions
    {
        Positive = 0,
        Negative = 1,
    }
}
