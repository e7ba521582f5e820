/*
 * Page-size choices for paged lists. Each member's numeric value is its item count, and its
 * Description attribute repeats that number as text.
 */
using System.ComponentModel;

namespace Client.Models;

public enum ElementsPerPage
{
    [Description("1")]
    One = 1,

    [Description("2")]
    Two = 2,

    [Description("3")]
    Three = 3,

    [Description("4")]
    Four = 4,

    [Description("5")]
    Five = 5,

    [Description("10")]
    Ten = 10,

    [Description("15")]
    Fifteen = 15,

    [Description("20")]
    Twenty = 20,

    [Description("25")]
    TwentyFive = 25,

    [Description("50")]
    Fifty = 50,

    [Description("100")]
    Hundred = 100
}
