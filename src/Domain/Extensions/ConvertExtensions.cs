/*
 * Moves token amounts between integer base units and decimals through Nethereum's UnitConversion,
 * strips trailing decimal zeros, and turns hex strings into byte arrays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Util;

namespace Domain.Extensions;

public static class ConvertExtensions
{
    /// <summary>
    /// decimals is the count of decimal places to shift, so 1500 with decimals 3 gives 1.5.
    /// </summary>
    public static decimal ToDecimal(this BigInteger value, int decimals = 0) =>
        UnitConversion.Convert.FromWei(value, decimals);

    public static BigInteger ToBigInteger(this decimal value, int decimals = 0) =>
        UnitConversion.Convert.ToWei(value, decimals);

    /// <summary>
    /// Dividing by one with a long scale makes decimal drop trailing zeros, so 1.500m becomes 1.5m.
    /// </summary>
    public static decimal NormalizeDecimal(this decimal value) =>
        value / 1.000000000000000000000000000000000m;

    public static decimal? NormalizeDecimal(this decimal? value) =>
        value?.NormalizeDecimal();

    public static List<byte[]> ToByteList(this IEnumerable<string> hexValues) =>
        hexValues.Select(hex => hex.HexToByteArray()).ToList();
}
