/*
 * Provides extension methods that write numbers as an integer mantissa with an exponent, and that
 * pick out the issuer and account sides of a ripple state entry. The four ripple state methods
 * test the same flags in the same order, so they agree. When lsfHighReserve or lsfHighNoRipple is
 * set, the low limit is the issuer and the high limit is the account; otherwise the sides swap.
 */
using System;
using System.Globalization;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;

namespace XRPL_Helper.Extensions
{
    public static class TrustlineExtensions
    {
        /// <summary>
        /// Only the exact text "0" skips parsing. Any other text must be an unsigned decimal or
        /// exponent form, because no sign is allowed; a leading minus makes double.Parse throw a
        /// FormatException.
        /// </summary>
        public static String ToScientific(this String value)
        {
            if (value == "0")
            {
                return value;
            }
            else
            {
                var d = double.Parse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture );
                // Having no decimal point in the pattern makes the mantissa a whole number of up
                // to 16 digits, with an exponent of at least two digits; 1.5 becomes "15e-01".
                return $"{d:################e00}";
            }
        }

        public static String ToScientific(this double value)
        {
            if (value == 0)
            {
                // Zero is returned as "0" without going through the pattern.
                return "0";
            }
            else
            {
                return $"{value:################e00}";
            }
        }

        public static String ToScientific(this decimal value)
        {
            if (value == 0)
            {
                return "0";
            }
            else
            {
                return $"{value:################e00}";
            }
        }

        /// <summary>
        /// An entry with both flags clear takes the high side as issuer.
        /// </summary>
        public static String GetIssuer(this LORippleState state)
        {
            if (state.Flags.HasFlag(RippleStateFlags.lsfHighReserve))
            {
                return state.LowLimit.Issuer;
            }
            else if (state.Flags.HasFlag(RippleStateFlags.lsfHighNoRipple))
            {
                return state.LowLimit.Issuer;
            }
            else
            {
                return state.HighLimit.Issuer;
            }
        }

        public static Currency GetIssuerLimit(this LORippleState state)
        {
            if (state.Flags.HasFlag(RippleStateFlags.lsfHighReserve))
            {
                return state.LowLimit;
            }
            else if (state.Flags.HasFlag(RippleStateFlags.lsfHighNoRipple))
            {
                return state.LowLimit;
            }
            else
            {
                return state.HighLimit;
            }
        }

        public static Currency GetAccountLimit(this LORippleState state)
        {
            if (state.Flags.HasFlag(RippleStateFlags.lsfHighReserve))
            {
                return state.HighLimit;
            }
            else if (state.Flags.HasFlag(RippleStateFlags.lsfHighNoRipple))
            {
                return state.HighLimit;
            }
            else
            {
                return state.LowLimit;
            }
        }

        /// <summary>
        /// This mirrors GetIssuer, returning the opposite side for each flag case.
        /// </summary>
        public static String GetAccount(this LORippleState state)
        {
            if (state.Flags.HasFlag(RippleStateFlags.lsfHighReserve))
            {
                return state.HighLimit.Issuer;
            }
            else if (state.Flags.HasFlag(RippleStateFlags.lsfHighNoRipple))
            {
                return state.HighLimit.Issuer;
            }
            else
            {
                return state.LowLimit.Issuer;
            }
        }
    }
}
