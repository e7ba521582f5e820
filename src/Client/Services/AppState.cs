/*
 * Holds client-wide game and wallet state: the current account, the round, the network ids,
 * deployment flags and rewards. It also starts a repeating timer whose interval is given at
 * construction. Consumers subscribe to OnDataChange, and InvokeStateUpdate raises it with this
 * instance as both sender and argument.
 */
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Models.Entities;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;
using Client.Models;

namespace Client.Services
{
    public class AppState
    {
        public readonly System.Timers.Timer Timer;
        public BrowserDimension Dimension;
        
        public AppState(int blockchainQueryPeriod)
        {
            // The interval is in milliseconds. The timer starts at once and, with System.Timers
            // defaults, keeps firing every period for any Elapsed handlers.
            Timer = new System.Timers.Timer(blockchainQueryPeriod);
            Timer.Start();
        }

        /// <summary>
        /// Handlers return a Task so that subscribers can be async methods.
        /// </summary>
        public delegate Task TaskAction<in T>(object sender, T args);

        public event TaskAction<AppState> OnDataChange;
        
        public byte CurrentRoundDay { get; set; }
        public Crimer CurrentCrimer { get; set; }

        private bool _isOwner;

        public bool IsOwner
        {
            // A stored owner flag reads false while no account address is set, whether it is null
            // or empty.
            get
                => !string.IsNullOrEmpty(CurrentAccountAddress) && _isOwner;
            set => _isOwner = value;
        }

        /// <summary>
        /// Needs either the back-wallet client or MetaMask, plus a non-null address; unlike
        /// IsOwner, an empty address string still counts here.
        /// </summary>
        public bool IsMetamaskConnected => (IsBackWalletClient || IsMetamaskAvailable) && CurrentAccountAddress != null;
        
        /// <summary>
        /// True only when the wallet's current network id equals the game's configured one.
        /// </summary>
        public bool RightNetworkUsing => GameNetworkId == MetamaskCurrentNetworkId;
        
        public bool IsEverythingOnSetupDeployed { get; set; }
        
        public bool IsEverythingDeployed { get; set; }
        
        
        public string CurrentAccountAddress { get; set; }
        public string CurrentAccountName { get; set; }
        public bool IsRoundOpened { get; set; }
        public bool IsRoundFinished { get; set; }
        public int GameNetworkId { get; set; }
        public int MetamaskCurrentNetworkId { get; set; }
        public BigInteger Criminals { get; set; }
        public BigInteger RoundStartTimeStamp { get; set; }
        public BigInteger CurrentTransactions { get; set; }
        public BigInteger MaxTransactionsPerDay { get; set; }
        public bool ApiKeyValidated { get; set; }
        public string ReferralAddress { get; set; }
        
        public bool IsMetamaskAvailable { get; set; }

        public bool IsBackWalletClient { get; set; }

        public ushort RoundNumber { get; set; }

        public bool IsSeasonUserReward { get; set; }
        
        public List<AvailableUserReward> UserPoolRewards { get; set; }
        
        public void InvokeStateUpdate()
        {
            // Without subscribers this does nothing; a handler's returned Task is not awaited
            // here.
            OnDataChange?.Invoke(this, this);
        }
    }
}
