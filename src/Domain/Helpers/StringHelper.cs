/*
 * Picks length characters independently from 36 lowercase letters and digits through
 * Random.Shared; zero gives an empty string and a negative length makes Enumerable.Range throw.
 */
using System;
using System.Linq;

namespace Domain.Helpers;

public static class StringHelper
{
    private const string Characters = "abcdefghijklmnopqrstuvwxyz0123456789";

    public static string GenerateName(int length) =>
        new(Enumerable.Range(0, length).Select(_ => Characters[Random.Shared.Next(Characters.Length)]).ToArray());
}
