/*
 * Totals rewards per crimer address into an existing dictionary. Each crimer entry is paired with
 * the reward at the same index.
 */
using Domain.GraphQl.Models;
using System.Collections.Generic;
using System.Numerics;

namespace Client.Extensions
{
    public static class DictionaryCollectionExtensions
    {
        public static void AddCrimerByReward(this Dictionary<string, BigInteger> sourceMap, List<CrimerInfoStorageGraphModel> crimerInfoStorage, List<BigInteger> rewardList)
        {
            for (var index = 0; index < crimerInfoStorage.Count; index++)
            {
                var crimerAddress = crimerInfoStorage[index].CrimerAddress;
                // TryAdd fails for an address that is already present, so repeated addresses
                // accumulate: rewards 5 and 7 for one address leave 12. rewardList must be at
                // least as long as crimerInfoStorage, or the list indexer throws.
                if (!sourceMap.TryAdd(crimerAddress, rewardList[index]))
                {
                    sourceMap[crimerAddress] += rewardList[index];
                }
            }
        }
    }
}
