/*
 * Holds a Web3 client and contract address through Nethereum's ContractWeb3ServiceBase, but
 * declares no function, event or error message types, so each type list it reports is empty.
 */
using System;
using System.Collections.Generic;
using Nethereum.Web3;

namespace Domain.CrimerInfoStorageFactory;

public partial class CrimerInfoStorageFactoryService : ContractWeb3ServiceBase
{
    /// <summary>
    /// The base constructor builds the contract handler from these two values.
    /// </summary>
    public CrimerInfoStorageFactoryService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>();
    }

    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>();
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
