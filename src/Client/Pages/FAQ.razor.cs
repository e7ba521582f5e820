/*
 * Code-behind for the /faq page, shown inside AppLayoutWithNavbarInfo, that holds fixed tables as
 * in-memory data: LP-token pool values with APY rates, attack and defense weapon rows, perk odds,
 * and worked staking and burn examples. No method here computes or changes them. The loader and
 * ServiceManager are supplied by the framework rather than built here.
 */
using System.Collections.Generic;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;

namespace Client.Pages;

[Route("/faq")]
[Layout(typeof(AppLayoutWithNavbarInfo))]
public partial class FAQ
{
    /// <summary>
    /// Filled from an ancestor component's cascading value; nullable because no ancestor may supply
    /// one.
    /// </summary>
    [CascadingParameter]
    public Loader? Loader { get; set; }

    /// <summary>
    /// Set by dependency injection before any lifecycle method runs, so it is not null-checked.
    /// </summary>
    [Inject] private ServiceManager ServiceManager { get; set; }

    
    /// <summary>
    /// Holds 30 entries, as many as PoolsValuesApyRates, so any index valid in one is valid in the
    /// other.
    /// </summary>
    private ulong[] PoolsValuesLPToken { get; set; } =
        {
            500000, 600000, 700000, 800000, 900000, 1000000, 2000000, 5000000, 6000000,
            6000000, 7000000, 8000000, 9000000, 10000000, 50000000, 55000000, 60000000, 70000000, 75000000,
            80000000, 90000000, 100000000, 250000000, 350000000, 400000000, 500000000,
            650000000, 800000000, 1000000000, 1000000000
        };

    private ulong[] PoolsValuesApyRates { get; set; } =
        {
            15, 25, 20, 15, 10, 10,
            5, 5, 5, 5, 4, 4, 4, 4, 3,
            3, 3, 3, 3, 3, 3, 3, 2, 2
            , 2, 2, 2, 2, 2, 2
        };

    /// <summary>
    /// Each row is (name, number, number), all as text. The third column sums to 100
    /// (20+15+12+10+8+7+7+6+5+4+3+2+1), and the blank-named last row carries that total. Each
    /// second-column value is a bit over twice the one before it, for example 1386 then 3049.
    /// </summary>
    private List<(string, string, string)> AttackWeapons = new()
    {
        ("Colt M911", "1386", "20"),
        ("Revolver", "3049", "15"),
        ("Uzi", "6403", "12"),
        ("Shotgun", "14087", "10"),
        ("MP5k", "29583", "8"),
        ("G36C", "65083", "7"),
        ("AK47", "136675", "7"),
        ("Sig Sauer MCX", "300685", "6"),
        ("Beretta CX4 Storm", "661507", "5"),
        ("FGM-148 Javelin", "1389165", "4"),
        ("Armed Jeep", "3056163", "3"),
        ("Bayraktar TB2", "6417942", "2"),
        ("Tank", "14119472", "1"),
        ("", "", "100")
    };

    /// <summary>
    /// Same shape as AttackWeapons. Its third column also sums to the closing row's 100.
    /// </summary>
    private List<(string, string, string)> DefenseWeapons = new()
    {
        ("Bulletproof Vest", "1155", "20"),
        ("Flashbang", "2541", "15"),
        ("UAV Recon", "5336", "12"),
        ("Claymore", "11739", "10"),
        ("3 Bodyguards", "24653", "8"),
        ("Spot (Boston Dynamics)", "54236", "7"),
        ("2 Rooftop snipers", "113896", "7"),
        ("Underground bunker", "250571", "6"),
        ("Weaponized Defense Dron", "551256", "5"),
        ("EMP Drone", "1157637", "4"),
        ("Private Encrypted Satelite", "2546802", "3"),
        ("MIM-104 Patriot", "5348285", "2"),
        ("US Government Protection", "11766227", "1"),
        ("", "", "100")
    };

    /// <summary>
    /// Pairs of (bonus, chance): as the bonus rises, its chance falls from 50% to 1%.
    /// </summary>
    private List<(string, string)> FarmingPerks = new()
    {
        ("3%", "50%"), ("5%", "25%"), ("10%", "15%"), ("20%", "10%"), ("50%", "4%"),
        ("DOUBLE FARMING 100%", "1%")
    };

    private List<(string, string)> DefensePerks = new()
    {
        ("1%", "50%"), ("2%", "25%"), ("3%", "15%"), ("4%", "10%"), ("5%", "4%"),
        ("10%", "1%")
    };

    private List<(string, string)> AttackPerks = new()
    {
        ("1%", "50%"), ("2%", "25%"), ("3%", "15%"), ("4%", "10%"), ("5%", "4%"),
        ("10%", "1%")
    };

    private List<(string, string)> TotalPowerPerks = new()
    {
        ("1%", "50%"), ("2%", "25%"), ("3%", "15%"), ("4%", "10%"), ("5%", "4%"),
        ("10%", "1%")
    };


    /// <summary>
    /// Row fields are player, stake, share, reward, burn and net. With no burn, net equals reward,
    /// and reward follows share: 25% gives 3750, 50% gives 7500.
    /// </summary>
    private List<(string, string, string, string, string, string)> smallStakers = new()
    {
        ("Player 1", "10000", "25%", "3750", "0", "3750"), ("Player 2", "10000", "25%", "3750", "0", "3750"),
        ("Player 3", "20000", "50%", "7500", "0", "7500")
    };

    /// <summary>
    /// Burn cuts the reward. For Player 1, 20% of 3750 is 750, leaving 3000.
    /// </summary>
    private List<(string, string, string, string, string, string)> stakerMoreThanHundred = new()
    {
        ("Player 1", "10000", "25%", "3750", "20% (750 will be burn)", "3000"),
        ("Player 2", "10000", "25%", "3750", "20% (750 will be burn)", "3000"),
        ("Player 3", "20000", "50%", "7500", "80% (6000 will be burn)", "1750")
    };

    /// <summary>
    /// Pairs of (share threshold, burn). Higher shares burn more.
    /// </summary>
    private List<(string, string)> stakerHundred = new()
    {
        ("50% + ", "burn 80%"), ("30% + ", "burn 50%"), ("10% + ", "burn 20%")
    };

    /// <summary>
    /// Same thresholds as stakerHundred, with higher burn rates.
    /// </summary>
    private List<(string, string)> stakerThousand = new()
    {
        ("50% + ", "burn 90%"), ("30% + ", "burn 80%"), ("10% + ", "burn 50%")
    };

    /// <summary>
    /// Adds a 5% threshold row not present in the smaller tiers.
    /// </summary>
    private List<(string, string)> stakerTenThousand = new()
    {
        ("50% + ", "burn 95%"), ("30% + ", "burn 90%"), ("10% + ", "burn 80%"), ("5% + ", "burn 50%")
    };
}
