namespace Client.Tests;

/// What stubs/GameHost/data seeds.
public static class Seed
{
    /// <summary>
    /// The tests compare the wallet's chain id with this after a switch.
    /// </summary>
    public const int ChainId = 1337;
    public const string AdminApiKey = "admin-key-1";
    // The accounts in lower case, as Metamask hands them out.
    public const string Owner = "0xfd5df080781116a9caab5b04c7eb2baf69fbb729";
    public const string Player = "0xb74c97223a681b08959ad363e73051a4c6adc29c";
    public const string Newcomer = "0x83c5ebd2bb54d07483e782e4f64a2449d26806c9";
}
