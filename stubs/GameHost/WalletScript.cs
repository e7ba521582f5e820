// Stand-in for the Metamask extension: GET /wallet.js sets window.ethereum holding the seeded player account (in lower case, as Metamask gives it) and handing requests to /rpc.
namespace GameHost;

/// <summary>
/// Builds a script defining window.ethereum with one fixed account and chain. Account and chain
/// queries answer at once, and chain-switching and asset requests resolve to null without a prompt.
/// Other requests go to the RPC URL, and registered events never fire.
/// </summary>
public static class WalletScript
{
    public static string Text(string rpcUrl, string account, int chainId) => """
        // Stand-in for the Metamask extension, served by the GameHost stand-in.
        (function () {
            var rpc = '__RPC__';
            var account = '__ACCOUNT__';
            var chainId = '0x' + (__CHAINID__).toString(16);
            var handlers = {};
            var nextId = 1;
            window.ethereum = {
                isMetaMask: true,
                selectedAddress: account,
                chainId: chainId,
                isConnected: function () { return true; },
                on: function (event, handler) { (handlers[event] = handlers[event] || []).push(handler); },
                removeListener: function (event, handler) { handlers[event] = (handlers[event] || []).filter(function (h) { return h !== handler; }); },
                request: function (args) {
                    switch (args.method) {
                        case 'eth_requestAccounts':
                        case 'eth_accounts':
                            return Promise.resolve([account]);
                        case 'eth_chainId':
                            return Promise.resolve(chainId);
                        case 'net_version':
                            return Promise.resolve(String(__CHAINID__));
                        case 'wallet_switchEthereumChain':
                        case 'wallet_addEthereumChain':
                        case 'wallet_watchAsset':
                            return Promise.resolve(null);
                    }
                    return fetch(rpc, {
                        method: 'POST',
                        headers: { 'Content-Type': 'application/json' },
                        body: JSON.stringify({ jsonrpc: '2.0', id: nextId++, method: args.method, params: args.params || [] })
                    }).then(function (r) { return r.json(); }).then(function (r) {
                        if (r.error) { var e = new Error(r.error.message); e.code = r.error.code; e.data = r.error.data; throw e; }
                        return r.result;
                    });
                }
            };
        })();
        """.Replace("__RPC__", rpcUrl).Replace("__ACCOUNT__", account).Replace("__CHAINID__", chainId.ToString());
}
