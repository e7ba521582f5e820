/*
 * Parsing helpers for token amounts and Ethereum addresses. Unparsable input yields null or zero
 * instead of throwing. Unit conversions go through Nethereum's converter, with the sign removed
 * first and restored afterwards.
 */
using Nethereum.Web3;
using System;
using System.Numerics;
using System.Text.RegularExpressions;

namespace Client.Extensions
{
    public static class StringExtensions
    {
        private const string ZeroAddress = "0x0000000000000000000000000000000000000000";

        public static BigInteger? ToBigInteger(this string str)
        {
            // Null, empty or non-numeric input gives null instead of zero.
            var hasValue = BigInteger.TryParse(str, out var result);
            return hasValue ? result : null;
        }

        public static BigInteger ToBigIntegerWithDecimals(this string str, int precision)
        {
            if (!decimal.TryParse(str, out var value))
            {
                return 0;
            }
            
            // The absolute value is scaled by 10^precision and then the sign is reapplied. For
            // example, "1.5" with precision 18 gives 1500000000000000000, and "-2" with precision
            // 6 gives -2000000.
            var unsignedValue = (BigInteger)Web3.Convert.ToWei(Math.Abs(value), precision);
            return unsignedValue * (value < 0 ? -1 : 1);
        }

        public static decimal ToBigIntegerParseDecimals(this string str, int precision)
        {
            if (!BigInteger.TryParse(str, out var value))
            {
                return 0;
            }
            
            // Works in the opposite direction, from integer units back to a decimal: "-1500000"
            // with precision 6 gives -1.5.
            var unsignedValue = (decimal)Web3.Convert.FromWei(BigInteger.Abs(value), precision);
            return unsignedValue * (value < 0 ? -1 : 1);
        }

        public static decimal ToDecimal(this string str)
        {
            return decimal.TryParse(str, out var result) ? result : 0;
        }

        public static decimal ToDecimalWithPrecision(this string str, int precision)
        {
            // Scales by a power of ten computed as a double, so "2.5" with precision 2 gives 250.
            // The result stays a decimal.
            return decimal.TryParse(str, out var result) ? result * (decimal)Math.Pow(10, precision) : 0;
        }

        public static bool IsAddress(this string str)
        {
            // Requires exactly 0x followed by 40 hex digits, in any letter case. Mixed-case
            // checksums are not validated.
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^0x[0-9a-fA-F]{40}$");
        }

        public static bool IsZeroAddress(this string str)
        {
            // Compares case-insensitively, so an uppercase X prefix also matches.
            return !string.IsNullOrEmpty(str) && string.Equals(str, ZeroAddress, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
