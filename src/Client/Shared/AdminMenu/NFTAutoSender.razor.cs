/*
 * Admin panel that mints NFTs to recipients listed in an .xlsx sheet, signing each mint with an
 * account built from a private key typed into the page. The operator saves a key, which creates
 * _web3, then uploads a sheet into _listOfNFTAutoSenderInfos and sends. Each row without a TxHash
 * is minted in order, its hash is written back into the row, and the list is exported again as
 * .xlsx. A holders sheet in the same format can be built from a paginated GraphQL query. Public
 * handlers run their private counterparts inside Loader.WaitFor.
 */
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimeNFTItem;
using Domain.CrimeNFTItem.ContractDefinition;
using Domain.GraphQl;
using Domain.Models.Entities;
using GraphQL;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace Client.Shared.AdminMenu
{
    public class NFTAutoSender : StateDataChangeableBase
    {
        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }
        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private ILogger Logger { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }
        [Inject]
        private ServiceManager ServiceManager { get; set; }
        [CascadingParameter]
        public Loader Loader { get; set; }

        /// <summary>
        /// Loader is a cascading parameter, so an ancestor must supply it or this call throws a
        /// NullReferenceException.
        /// </summary>
        protected override Task OnInitializedAsync() => Loader.WaitFor(Initialize(), true);

        /// <summary>
        /// Bound to the account from the saved private key and null until _savePrivateKey succeeds;
        /// its null value hides the upload and send UI and makes _sendNFTs return early.
        /// </summary>
        private Nethereum.Web3.Web3 _web3;
        /// <summary>
        /// Gas price cap in gwei as raw text, bound to the Max GasPrice input; _maxGasPrice
        /// converts it to wei.
        /// </summary>
        private string _maxGasPriceString;
        /// <summary>
        /// Both the work queue and the progress record: TxHash is filled in as each mint is
        /// submitted, and blank hashes mark rows still to send.
        /// </summary>
        private List<NFTAutoSenderInfo> _listOfNFTAutoSenderInfos = new List<NFTAutoSenderInfo>();
        private string _inputPrivateKey = string.Empty;

        /// <summary>
        /// Getter parses decimal gwei and multiplies by 10^9, e.g. "500" gives 500000000000 wei;
        /// unparseable text gives zero, so any nonzero network price exceeds the cap. Setter
        /// divides by 10^9 with integer division, so fractional gwei are dropped, e.g. 1500000000
        /// wei becomes "1".
        /// </summary>
        private BigInteger _maxGasPrice
        {
            get => decimal.TryParse(_maxGasPriceString, out var gwei) ? new BigInteger(gwei * 1000000000m) : BigInteger.Zero;
            set => _maxGasPriceString = (value / new BigInteger(Math.Pow(10, 9))).ToString();
        }

        /// <summary>
        /// Hand-built render tree; sequence numbers are fixed per call site, so every table row
        /// emitted by the loop reuses the same numbers 39 to 45.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\n    table, th, td {\n      border: 1px solid black;\n      border-collapse: collapse;\n      border-color: white;\n    }\n</style>\n\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "text-white");

            builder.OpenElement(3, "div");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _downloadNFTHoldersFileForSend));
            builder.AddContent(6, "Download NFT Holders File For Send");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddContent(8, "Current sender address: ");
            builder.AddContent(9, _web3 != null ? _web3.TransactionManager.Account.Address : "null");
            builder.CloseElement();

            builder.AddMarkupContent(10, "<div>Set/change sender:</div>\n    <div>(private key)</div>\n    ");
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "value", BindConverter.FormatValue(_inputPrivateKey));
            // The binder assigns only on the change event; the key has no effect until Save is
            // clicked.
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _inputPrivateKey = value, _inputPrivateKey));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n    ");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SavePrivateKey));
            builder.AddContent(17, "Save");
            builder.CloseElement();

            // Upload, gas cap, send and table appear only once a sender account exists.
            if (_web3 != null)
            {
                builder.AddMarkupContent(18, "<div>Upload .xlsx file</div>");
                builder.OpenComponent<InputFile>(19);
                builder.AddAttribute(20, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UploadFile));
                builder.CloseComponent();

                if (_listOfNFTAutoSenderInfos.Count() > 0)
                {
                    // Progress lives only in this component's list, so leaving the page loses
                    // which rows already have hashes unless the file was downloaded.
                    builder.AddMarkupContent(21, "<div class=\"text-red\">PLEASE DO NOT LEAVE PAGE IF SOMETHING WENT WRONG!</div>");

                    builder.OpenElement(22, "div");
                    builder.AddMarkupContent(23, "\n                Max GasPrice:\n                ");
                    builder.OpenElement(24, "input");
                    builder.AddAttribute(25, "value", BindConverter.FormatValue(_maxGasPriceString));
                    builder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _maxGasPriceString = value, _maxGasPriceString));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.AddMarkupContent(27, "\n                GWei\n            ");
                    builder.CloseElement();

                    builder.OpenElement(28, "div");
                    builder.OpenElement(29, "button");
                    builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendNFTs));
                    builder.AddContent(31, "Send NFTs");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(32, "div");
                    builder.OpenElement(33, "button");
                    builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadFile));
                    builder.AddContent(35, "Download file");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(36, "table");
                    builder.AddAttribute(37, "style", "width:100%");
                    builder.AddMarkupContent(38, "<tr><th>Address</th><th>NFTId</th><th>TxHash</th></tr>");
                    // One row per entry; TxHash stays blank until that row is submitted.
                    foreach (var info in _listOfNFTAutoSenderInfos)
                    {
                        builder.OpenElement(39, "tr");
                        builder.OpenElement(40, "th");
                        builder.AddContent(41, info.Address);
                        builder.CloseElement();
                        builder.OpenElement(42, "th");
                        builder.AddContent(43, info.NFTId);
                        builder.CloseElement();
                        builder.OpenElement(44, "th");
                        builder.AddContent(45, info.TxHash);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        private async Task Initialize()
        {
            // Default cap of 500000000000 wei, which the setter shows as "500" gwei in the input.
            _maxGasPrice = BigInteger.Parse("500000000000");
            await Task.Delay(500); // skip delay warning
        }

        private async Task UploadFile(InputFileChangeEventArgs inputFileChangeEventArgs)
        {
            Logger.LogInformation("Uploading file...");
            await Loader.WaitFor(_uploadFile(inputFileChangeEventArgs));
            Logger.LogInformation("File has been uploaded");
        }
        /// <summary>
        /// Accepts any file whose name merely contains ".xlsx", copies it into memory and replaces
        /// the whole list with the rows ExcelService converts. Any failure is logged and shown as a
        /// toast; the old list survives only if the exception occurs before the assignment.
        /// </summary>
        private async Task _uploadFile(InputFileChangeEventArgs inputFileChangeEventArgs)
        {
            if (!inputFileChangeEventArgs.File.Name.ToString().Contains(".xlsx"))
            {
                ToastService.ShowError("Require .xlsx file");
                return;
            }
            try
            {
                var ms = new System.IO.MemoryStream();
                // Read limit is 1024 * 500 = 512000 bytes; a larger file throws here and lands in
                // the catch below.
                await inputFileChangeEventArgs.File.OpenReadStream(1024 * 500).CopyToAsync(ms);

                using (var excelPackage = new OfficeOpenXml.ExcelPackage(ms))
                {
                    _listOfNFTAutoSenderInfos = ExcelService.ConvertExcelPackageToIEnumerable<NFTAutoSenderInfo>(excelPackage).ToList();
                    Logger.LogInformation($"ExcelPackage has been converted ({_listOfNFTAutoSenderInfos.Count()} entities)");
                }
                ToastService.ShowSuccess("File has been uploaded");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message);
                ToastService.ShowError("UploadFile error");
            }
        }


        private async Task SavePrivateKey()
        {
            Logger.LogInformation("Saving private key...");
            await Loader.WaitFor(_savePrivateKey());
            Logger.LogInformation("Private key has been saved");
        }
        /// <summary>
        /// Builds an account from the key with chain id AppState.GameNetworkId and pairs it with
        /// the RPC client of the MetaMask-provided Web3. Requests go over the wallet's connection,
        /// but transactions are signed with this key. An invalid key throws before _web3 is
        /// assigned, so the previous sender stays.
        /// </summary>
        private async Task _savePrivateKey()
        {
            try
            {
                var account = new Nethereum.Web3.Accounts.Account(_inputPrivateKey, AppState.GameNetworkId);
                Logger.LogInformation("Account has been initialized");
                _web3 = new Nethereum.Web3.Web3(account, (await MetamaskHostProvider.GetWeb3Async()).Client);
                Logger.LogInformation("Sender changed to: " + _web3.TransactionManager.Account.Address);

                ToastService.ShowSuccess("Sender has been changed");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message);
                ToastService.ShowError("SavePrivateKey error");
            }
            await Task.Delay(500); // skip delay warning
        }


        /// <summary>
        /// The export runs whether the send finished or stopped early, so the hashes gathered so
        /// far are saved to a file.
        /// </summary>
        private async Task SendNFTs()
        {
            Logger.LogInformation("Sending NFTs...");
            await Loader.WaitFor(_sendNFTs());
            Logger.LogInformation("NFTs have been sended");

            await DownloadFile();
        }
        /// <summary>
        /// Sends one mint per unsent row and halts the whole run at the first error, leaving later
        /// rows blank. A run needs a saved sender and a non-null
        /// ServiceManager.CrimeMarketplaceService.
        /// </summary>
        private async Task _sendNFTs()
        {
            if (_web3 == null)
            {
                ToastService.ShowError("Need to set private key");
                return;
            }

            if(ServiceManager?.CrimeMarketplaceService == null)
            {
                ToastService.ShowError("Cannot find CrimeMarketplaceService");
                return;
            }

            // A fresh service bound to _web3, so calls are signed by the saved account, aimed at
            // the contract address of the shared CrimeNFTItemService.
            var service = new CrimeNFTItemService(_web3, ServiceManager.CrimeNFTItemService.ContractHandler.ContractAddress);

            Logger.LogInformation("Sender address : " + _web3.TransactionManager.Account.Address);
            Logger.LogInformation("Crime Marketplace address : " + service.ContractHandler.ContractAddress);
            Logger.LogInformation("Gas price limit: " + _maxGasPrice.ToString());

            // Rows with a non-blank TxHash are skipped, so running again resumes at the first
            // unsent row.
            for (int i = 0; i < _listOfNFTAutoSenderInfos.Count(); i++)
            {
                if(_listOfNFTAutoSenderInfos[i].TxHash == null || _listOfNFTAutoSenderInfos[i].TxHash.Trim() == string.Empty)
                {
                    try
                    {
                        // get gas price
                        var gasPrice = (await _web3.Eth.GasPrice.SendRequestAsync()).Value;
                        Logger.LogInformation($"{i+1}. Sending NFT (id: {_listOfNFTAutoSenderInfos[i].NFTId}) to {_listOfNFTAutoSenderInfos[i].Address} (tx GasPrice: {gasPrice.ToString()}");

                        // The gas price is fetched fresh for each row; exceeding the cap is
                        // handled like any other error and ends the run, not just this row.
                        if (gasPrice > _maxGasPrice) throw new Exception("Gas too high");

                        // Mints one unit of the row's NFTId to the row's address, paying the gas
                        // price just read.
                        var mintItemInput = new MintItemFunction
                        {
                            NftId = new BigInteger(_listOfNFTAutoSenderInfos[i].NFTId),
                            MintTo = _listOfNFTAutoSenderInfos[i].Address,
                            FromAddress = _web3.TransactionManager.Account.Address,
                            GasPrice = gasPrice,
                            Amount = 1
                        };

                        var txHash = await service.MintItemRequestAsync(mintItemInput);
                        // Stored right after submission, before the receipt arrives, so a row
                        // whose receipt polling fails is still treated as sent on the next run.
                        _listOfNFTAutoSenderInfos[i].TxHash = txHash;

                        // Polling is cancelled after 30000 ms; the resulting exception stops the
                        // run although the transaction may still be mined.
                        var cts = new System.Threading.CancellationTokenSource();
                        cts.CancelAfter(30000); // waits 30 secs

                        var receipt = await _web3.TransactionManager.TransactionReceiptService.PollForReceiptAsync(txHash, cts.Token);

                        Logger.LogInformation(receipt.TransactionHash ?? "");
                        _listOfNFTAutoSenderInfos[i].TxHash = receipt.TransactionHash;
                    }
                    catch (Exception ex)
                    {
                        ToastService.ShowError("NFTs have not been sended");
                        ToastService.ShowError(ex.Message);
                        Logger.LogError(ex.Message);
                        // Stops at the first failure; rows after this one keep blank hashes.
                        return;
                    }
                }
            }

            ToastService.ShowSuccess("NFTs have been sended");
        }

        private async Task DownloadFile()
        {
            Logger.LogInformation("Downloading result...");
            await Loader.WaitFor(_downloadFile());
            Logger.LogInformation("Result has been downloaded");
        }
        /// <summary>
        /// Serializes the current list, including partial hashes, and hands it as base64 to the JS
        /// function window.ExcelService.saveAsFile under a name stamped with local time as
        /// yyyyMMdd_HHmmss.
        /// </summary>
        private async Task _downloadFile()
        {
            var excelFileBytes = ExcelService.ConvertIEnumerableToBytes(_listOfNFTAutoSenderInfos);
            await JSRuntime.InvokeVoidAsync("window.ExcelService.saveAsFile", "AutoSender-" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx", Convert.ToBase64String(excelFileBytes));
            ToastService.ShowSuccess("File has been downloaded");
        }

        private async Task _downloadNFTHoldersFileForSend()
        {
            await Loader.WaitFor(downloadNFTHoldersFileForSend());
        }

        /// <summary>
        /// Holder entry from the subgraph: Id becomes the recipient address and Ids are the token
        /// ids that holder owns.
        /// </summary>
        private class NFTHolderGraphModel
        {
            public string Id { get; set; }
            public BigInteger[] Ids { get; set; }
        }
        private class NFTHolderGraphResponse
        {
            public List<NFTHolderGraphModel> NFTHolders { get; set; }
        }

        /// <summary>
        /// Pages through nftholders 1000 at a time from the URL under the configuration key
        /// subGraphNftHoldersUrl until a page comes back empty. For 2500 holders, skip values 0,
        /// 1000 and 2000 return 1000, 1000 and 500, then 3000 returns none and the loop ends. The
        /// result is flattened to one row per holder and token id with no TxHash, ready to upload
        /// and send.
        /// </summary>
        private async Task downloadNFTHoldersFileForSend()
        {
            var graphQuery = new GraphQlQueryService(new GraphQLHttpClient(Configuration["subGraphNftHoldersUrl"], new NewtonsoftJsonSerializer()));

            int skip = 0;
            var holders = new List<NFTHolderGraphModel>();
            while(true)
            {
                var newNFTHolders = (await graphQuery.QueryAsync<NFTHolderGraphResponse>(new GraphQLRequest
                {
                    Query = @"
                        query getAllNFTHolders($skip: Int!) {
                          nftholders(first: 1000, skip: $skip) {
                            id
                            ids
                          }
                        }
                    ",
                    Variables = new { skip }
                })).NFTHolders;

                if (!newNFTHolders.Any()) break;

                holders.AddRange(newNFTHolders);
                // Advances by the page size given in the query's first: argument; the two values
                // must stay in step or holders are skipped or repeated.
                skip += 1000;
            }

            var list = new List<NFTAutoSenderInfo>();

            foreach (var holder in holders)
            {
                foreach (var id in holder.Ids)
                {
                    // The explicit BigInteger-to-int cast throws OverflowException for an id above
                    // int.MaxValue, which aborts the whole download.
                    list.Add(new NFTAutoSenderInfo
                    {
                        Address = holder.Id,
                        NFTId = (int)id,
                        TxHash = null
                    });
                }
            }

            var excelFileBytes = ExcelService.ConvertIEnumerableToBytes(list);
            await JSRuntime.InvokeVoidAsync("window.ExcelService.saveAsFile", "NFTHolders-" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx", Convert.ToBase64String(excelFileBytes));
        }
    }
}
