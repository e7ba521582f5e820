/*
 * Named width thresholds, whose values descend from Large to XSmall.
 */
namespace Client.Models;

public enum WindowSize
{
    Large = 1200,
    Medium = 992,
    Small = 640,
    XSmall = 400
}
