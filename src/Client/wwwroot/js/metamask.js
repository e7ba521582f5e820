window.NethereumMetamaskInterop = (function () {
    let listening = false;

    const request = (method, params) => window.ethereum.request(params ? { method, params } : { method });

    const toError = e => ({ code: e.code, message: e.message, data: e.data });

    const report = e => DotNet.invokeMethodAsync('Client', 'HandleJsInteropException', JSON.stringify(toError(e)));

    const listen = () => {
        if (listening || !window.ethereum) return;
        listening = true;
        window.ethereum.on('accountsChanged', accounts =>
            DotNet.invokeMethodAsync('Client', 'SelectedAccountChanged', accounts[0] || null));
        window.ethereum.on('chainChanged', chainId =>
            DotNet.invokeMethodAsync('Client', 'SelectedNetworkChanged', chainId));
    };

    window.addEventListener('ethereum#initialized', () => {
        listen();
        DotNet.invokeMethodAsync('Client', 'MetamaskAvailableChanged', true);
    }, { once: true });

    // rethrow: for callers that catch (signing, switching chains); the others get null once the error is shown.
    const reporting = (fn, rethrow = true) => async (...args) => {
        try {
            return await fn(...args);
        } catch (e) {
            report(e);
            if (rethrow) throw e;
            return null;
        }
    };

    const addChain = (chainId, chainName, currencyName, currencySymbol, rpc) =>
        request('wallet_addEthereumChain', [{
            chainId: '0x' + chainId.toString(16),
            chainName,
            nativeCurrency: { name: currencyName, symbol: currencySymbol, decimals: 18 },
            rpcUrls: rpc.split(';')
        }]);

    return {
        EnableEthereum: reporting(async () => {
            listen();
            const accounts = await request('eth_requestAccounts');
            return accounts[0];
        }, false),

        IsMetamaskAvailable: () => {
            listen();
            return !!window.ethereum;
        },

        IsMetamaskConnected: async () => {
            if (!window.ethereum) return false;
            const accounts = await request('eth_accounts');
            return accounts.length > 0;
        },

        GetSelectedAddress: async () => {
            if (!window.ethereum) return null;
            const accounts = await request('eth_accounts');
            return accounts[0] || null;
        },

        GetSelectedNetwork: async () => parseInt(await request('eth_chainId'), 16),

        Request: async json => {
            const message = JSON.parse(json);
            const params = message.params || [];
            if (message.method === 'eth_sendTransaction' && params[0] && !params[0].from) {
                params[0].from = message.from;
            }
            try {
                const result = await request(message.method, params);
                return JSON.stringify({ jsonrpc: '2.0', id: message.id, result });
            } catch (e) {
                report(e);
                return JSON.stringify({ jsonrpc: '2.0', id: message.id, error: toError(e) });
            }
        },

        Sign: reporting(async utf8Hex => {
            const accounts = await request('eth_accounts');
            return await request('personal_sign', [utf8Hex, accounts[0]]);
        }),

        SwitchChain: async (chainId, chainName, currencyName, currencySymbol, rpc) => {
            try {
                await request('wallet_switchEthereumChain', [{ chainId: '0x' + chainId.toString(16) }]);
            } catch (e) {
                if (e.code !== 4902) {
                    report(e);
                    throw e;
                }
                await reporting(addChain)(chainId, chainName, currencyName, currencySymbol, rpc);
            }
        },

        AddChain: reporting(addChain)
    };
})();
