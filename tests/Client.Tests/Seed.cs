namespace Client.Tests;

/// What stubs/GameHost/data seeds.
public static class Seed
{
    public const int ChainId = 1337;
    public const string AdminApiKey = "admin-key-1";
    public const string Owner = "0xFd5dF080781116A9caaB5b04c7Eb2baF69fbb729";
    public const string Player = "0xB74C97223A681B08959AD363e73051a4c6adc29C";
    public const string Newcomer = "0x83C5eBD2BB54D07483e782e4F64a2449d26806C9";
}
