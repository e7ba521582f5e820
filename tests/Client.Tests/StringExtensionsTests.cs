/*
 * Checks the string helpers against fixed examples: decimal text scaled to integer token units and
 * back, and recognition of hex addresses.
 */
using System.Numerics;
using Client.Extensions;
using Xunit;

namespace Client.Tests;

public class StringExtensionsTests
{
    [Fact]
    public void TypedAmountsBecomeTokenUnitsWithTheirSign()
    {
        // 1.25 with 18 decimals is 1.25 × 10^18. The sign survives scaling, and text that cannot
        // be parsed yields zero instead of an error.
        Assert.Equal(new BigInteger(1_250_000_000_000_000_000), "1.25".ToBigIntegerWithDecimals(18));
        Assert.Equal(new BigInteger(-150), "-1.5".ToBigIntegerWithDecimals(2));
        Assert.Equal(BigInteger.Zero, "abc".ToBigIntegerWithDecimals(18));
        // The reverse direction: -150 with 2 decimals becomes -1.5.
        Assert.Equal(-1.5m, "-150".ToBigIntegerParseDecimals(2));
    }

    [Fact]
    public void AddressesAreRecognised()
    {
        // A string of 0x plus forty hex digits passes in either case, while short, non-hex,
        // prefixed or empty input fails.
        Assert.True("0x0000000000000000000000000000000000000000".IsZeroAddress());
        Assert.True("0xAbC0000000000000000000000000000000000001".IsAddress());
        Assert.False("0x123".IsAddress());
        Assert.False("0xZZZ0000000000000000000000000000000000001".IsAddress());
        Assert.False("to 0xAbC0000000000000000000000000000000000001".IsAddress());
        Assert.False("".IsAddress());
    }
}
