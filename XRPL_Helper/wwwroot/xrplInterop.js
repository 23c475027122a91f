// The ledger client of the page: one xrpl.js Client shared by every XrpJsInterop instance.
// Every export answers a JSON string, {"result": ...} or {"error": {connection, name, message, data}},
// which the C# side reads with Newtonsoft, so rippled's field names reach the models unchanged.

const assembly = 'XRPL_Helper';
const bundleUrl = new URL('./lib/xrpl-latest-min.js', import.meta.url).href;

let xrplLoad = null;
let client = null;
const listeners = [];

// The xrpl browser bundle is a classic script defining the global `xrpl`; it is added to the page
// unless the page has loaded it already.
function loadXrpl() {
    if (globalThis.xrpl) {
        return Promise.resolve(globalThis.xrpl);
    }
    xrplLoad ??= new Promise((resolve, reject) => {
        const script = document.createElement('script');
        script.src = bundleUrl;
        script.onload = () => resolve(globalThis.xrpl);
        script.onerror = () => {
            xrplLoad = null;
            reject(new Error('Failed to load ' + bundleUrl));
        };
        document.head.appendChild(script);
    });
    return xrplLoad;
}

async function answer(work) {
    const xrpl = await loadXrpl();
    try {
        const result = await work(xrpl);
        return JSON.stringify({ result: result ?? null });
    } catch (e) {
        return JSON.stringify({
            error: {
                connection: e instanceof xrpl.ConnectionError,
                name: e?.name,
                message: e?.message ?? String(e),
                data: e?.data ?? null
            }
        });
    }
}

function callStatic(method, ...args) {
    globalThis.DotNet?.invokeMethodAsync(assembly, method, ...args).catch(e => console.error(e));
}

function callListeners(method, ...args) {
    for (const ref of listeners) {
        ref.invokeMethodAsync(method, ...args).catch(e => console.error(e));
    }
}

function createClient(xrpl, server) {
    client = new xrpl.Client(server);
    client.on('connected', () => callStatic('Connected'));
    client.on('disconnected', code => {
        callListeners('Disconnected', code ?? null);
        callStatic('Disconnected', code ?? null);
    });
    client.on('error', (code, message, data) =>
        callStatic('Error', String(code ?? ''), String(message ?? ''),
            data !== null && typeof data === 'object' ? JSON.stringify(data) : null));
    client.on('transaction', tx => callListeners('Transaction', JSON.stringify(tx)));
}

function requireClient(xrpl) {
    if (!client) {
        throw new xrpl.NotConnectedError('The client has no server yet.');
    }
    return client;
}

// 'secp256k1' and 'ecdsa-secp256k1' name the same algorithm; nothing means: take it from the seed.
function algorithmOf(xrpl, algorithm) {
    const name = (algorithm ?? '').toLowerCase();
    if (name.includes('ed25519')) {
        return xrpl.ECDSA.ed25519;
    }
    if (name.includes('secp256k1')) {
        return xrpl.ECDSA.secp256k1;
    }
    return undefined;
}

function walletAnswer(xrpl, wallet, input = {}) {
    return {
        classicAddress: wallet.classicAddress,
        seed: wallet.seed ?? null,
        mnemonic: input.mnemonic ?? null,
        xummNumbers: input.xummNumbers ?? null,
        algorithm: input.algorithm ||
            (wallet.publicKey.toUpperCase().startsWith('ED') ? xrpl.ECDSA.ed25519 : xrpl.ECDSA.secp256k1),
        derivationPath: input.derivationPath ?? null,
        publicKey: wallet.publicKey,
        privateKey: wallet.privateKey
    };
}

// The signer of a submit: the wallet's own keys, else its seed, else its mnemonic.
function signerOf(xrpl, w) {
    if (w.publicKey && w.privateKey) {
        return new xrpl.Wallet(w.publicKey, w.privateKey, { masterAddress: w.classicAddress || undefined });
    }
    if (w.seed) {
        return xrpl.Wallet.fromSeed(w.seed, { algorithm: algorithmOf(xrpl, w.algorithm) });
    }
    if (w.mnemonic) {
        return xrpl.Wallet.fromMnemonic(w.mnemonic, { derivationPath: w.derivationPath || undefined });
    }
    throw new xrpl.ValidationError('The wallet has no keys to sign with.');
}

export function initialize(server, dotNetRef) {
    return answer(async xrpl => {
        if (dotNetRef) {
            listeners.push(dotNetRef);
        }
        if (client && client.url !== server) {
            const old = client;
            client = null;
            await old.disconnect();
        }
        if (!client) {
            createClient(xrpl, server);
        }
    });
}

export function connect() {
    return answer(async xrpl => { await requireClient(xrpl).connect(); });
}

export function reconnect(server) {
    return answer(async xrpl => {
        if (client) {
            await client.disconnect();
        }
        createClient(xrpl, server);
        await client.connect();
    });
}

export function disconnect() {
    return answer(async () => { await client?.disconnect(); });
}

export function isConnected() {
    return answer(async () => client?.isConnected() ?? false);
}

export function url() {
    return answer(async () => client?.url ?? '');
}

export function walletGenerate(algorithm) {
    return answer(async xrpl => walletAnswer(xrpl, xrpl.Wallet.generate(algorithmOf(xrpl, algorithm))));
}

export function walletFromSeed(seed, algorithm) {
    return answer(async xrpl => walletAnswer(xrpl,
        xrpl.Wallet.fromSeed(seed.trim(), { algorithm: algorithmOf(xrpl, algorithm) }), { algorithm }));
}

export function walletFromMnemonic(mnemonic, derivationPath, algorithm) {
    return answer(async xrpl => walletAnswer(xrpl,
        xrpl.Wallet.fromMnemonic(mnemonic, { derivationPath: derivationPath || undefined, mnemonicEncoding: 'bip39' }),
        { mnemonic, derivationPath: derivationPath || "m/44'/144'/0'/0/0" }));
}

export function walletFromSecretNumbers(numbers, algorithm) {
    return answer(async xrpl => walletAnswer(xrpl,
        xrpl.walletFromSecretNumbers(numbers, { algorithm: algorithmOf(xrpl, algorithm) }),
        { xummNumbers: numbers, algorithm }));
}

export function getXrpBalance(address, ledgerIndex, ledgerHash) {
    return answer(async xrpl => requireClient(xrpl).getXrpBalance(address,
        { ledger_index: ledgerIndex || undefined, ledger_hash: ledgerHash || undefined }));
}

export function getLedgerIndex() {
    return answer(async xrpl => requireClient(xrpl).getLedgerIndex());
}

// A rippled request: the command and the request's fields as JSON; answers the response's result.
export function request(command, requestJson, ledgerIndex) {
    return answer(async xrpl => {
        const req = { ...JSON.parse(requestJson ?? '{}'), command };
        if (ledgerIndex && req.ledger_index == null && req.ledger_hash == null) {
            req.ledger_index = ledgerIndex;
        }
        const response = await requireClient(xrpl).request(req);
        return response.result;
    });
}

// Autofills when asked, signs with the wallet's keys and submits; answers the submit result.
export function submit(txJson, wallet, autoFill) {
    return answer(async xrpl => {
        const c = requireClient(xrpl);
        let tx = JSON.parse(txJson);
        if (autoFill) {
            tx = await c.autofill(tx);
        }
        const signed = signerOf(xrpl, wallet).sign(tx);
        const response = await c.submit(signed.tx_blob);
        return response.result;
    });
}

export function getBalanceChanges(metaJson) {
    return answer(async xrpl => xrpl.getBalanceChanges(JSON.parse(metaJson)));
}

export function isValidAddress(address) {
    return answer(async xrpl => xrpl.isValidAddress(address));
}

export function isValidClassicAddress(address) {
    return answer(async xrpl => xrpl.isValidClassicAddress(address));
}

export function isValidXAddress(address) {
    return answer(async xrpl => xrpl.isValidXAddress(address));
}

export function xAddressToClassicAddress(xAddress) {
    return answer(async xrpl => {
        const { classicAddress, tag, test } = xrpl.xAddressToClassicAddress(xAddress);
        return { classicAddress, tag: tag === false ? null : tag, test };
    });
}
