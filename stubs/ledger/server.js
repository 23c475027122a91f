// Local XRP Ledger server for this machine: a WebSocket JSON API on 127.0.0.1 (port 6006, or the port given
// as the first argument or in LEDGER_PORT) that keeps one ledger in memory like a standalone rippled
// (ledger.js), answers the requests the wallet and xrpl.js make in rippled's api_version 2 shapes, applies
// submitted signed transactions and streams validated transactions to subscribed accounts.
// Start: node stubs/ledger/server.js [port]
'use strict';
const { WebSocketServer } = require('ws');
const xrpl = require('xrpl');
const { Ledger, RESULTS, K, iouText, lsf, isoTime, BASE_FEE, RESERVE_BASE, RESERVE_INC } = require('./ledger');

const port = Number(process.argv[2] ?? process.env.LEDGER_PORT ?? 6006);
const ledger = new Ledger();
const BUILD_VERSION = '2.4.0';
const started = Date.now();

// rippled's RPC errors: [code, message]
const ERRORS = {
  actMalformed: [35, 'Account malformed.'],
  actNotFound: [19, 'Account not found.'],
  entryNotFound: [21, 'Entry not found.'],
  invalidParams: [31, 'Invalid parameters.'],
  lgrNotFound: [21, 'ledgerNotFound'],
  txnNotFound: [29, 'Transaction not found.'],
  unknownCmd: [32, 'Unknown method.'],
};
class RpcError extends Error {
  constructor(error, message, extra) { super(message ?? ERRORS[error]?.[1] ?? ''); Object.assign(this, { error, extra }); }
}

// ---- shared pieces of answers ----
function pickLedger(req) {
  const l = ledger.find(req.ledger_index, req.ledger_hash);
  if (!l) throw new RpcError('lgrNotFound');
  return l;
}
const ledgerFields = l => l.current ? { ledger_current_index: l.header.ledger_index, validated: false }
  : { ledger_hash: l.header.ledger_hash, ledger_index: l.header.ledger_index, validated: true };
function account(req, field = 'account') {
  const a = req[field];
  if (typeof a !== 'string' || !xrpl.isValidClassicAddress(a)) throw new RpcError(a === undefined ? 'invalidParams' : 'actMalformed',
    a === undefined ? `Missing field '${field}'.` : undefined);
  return a;
}
function rootOf(l, a) {
  const r = l.state.get(K.account(a));
  if (!r) throw new RpcError('actNotFound', undefined, { account: a, ...ledgerFields(l) });
  return r;
}
const withIndex = (idx, e) => ({ ...e, index: idx });
function ownedObjects(l, a) {
  const dir = l.state.get(K.ownerDir(a));
  return (dir?.Indexes ?? []).map(i => [i, l.state.get(i)]);
}
const limitOf = (req, def) => Math.min(400, Number(req.limit) > 0 ? Math.floor(Number(req.limit)) : def);
function page(items, req) {
  const limit = limitOf(req, 200);
  let start = 0;
  if (req.marker !== undefined) {
    start = items.findIndex(([i]) => i === String(req.marker).split(',')[0]);
    if (start < 0) throw new RpcError('invalidParams', "Invalid field 'marker'.");
  }
  const slice = items.slice(start, start + limit), next = items[start + limit];
  return { slice, limit, marker: next ? `${next[0]},0` : undefined };
}
// a transaction as api_version 2 shows it: tx_json with date and ledger_index, Payment's Amount as DeliverMax
function txJson(rec) {
  const j = { ...rec.tx };
  if (j.TransactionType === 'Payment' && j.Amount !== undefined) { j.DeliverMax = j.Amount; delete j.Amount; }
  if (rec.ledger_index) Object.assign(j, { date: rec.date, ledger_index: rec.ledger_index });
  return j;
}
const txEntry = rec => ({ close_time_iso: isoTime(rec.date), hash: rec.hash, ledger_hash: rec.ledger_hash,
  ledger_index: rec.ledger_index, meta: rec.meta, tx_json: txJson(rec), validated: true });
function humanTime(t) {
  const d = new Date((t + 946684800) * 1000), m = 'Jan Feb Mar Apr May Jun Jul Aug Sep Oct Nov Dec'.split(' ')[d.getUTCMonth()];
  const p = n => String(n).padStart(2, '0');
  return `${d.getUTCFullYear()}-${m}-${p(d.getUTCDate())} ${p(d.getUTCHours())}:${p(d.getUTCMinutes())}:${p(d.getUTCSeconds())}.000000000 UTC`;
}

// ---- the commands ----
const commands = {
  ping: () => ({}),

  server_info() {
    const h = ledger.validated.header;
    return { info: {
      build_version: BUILD_VERSION, complete_ledgers: `1-${h.ledger_index}`, hostid: 'LOCAL', io_latency_ms: 1,
      jq_trans_overflow: '0', last_close: { converge_time_s: 0, proposers: 0 }, load_factor: 1, peers: 0,
      pubkey_node: 'n9KAa2zVWjPHgfzsE3iZ8HAbzJtPrnoh4H2M2HgE7dfqtvyEb1KJ', server_state: 'full',
      server_state_duration_us: String((Date.now() - started) * 1000), time: humanTime(Math.floor(Date.now() / 1000) - 946684800),
      uptime: Math.floor((Date.now() - started) / 1000),
      validated_ledger: { age: 0, base_fee_xrp: Number(BASE_FEE) / 1e6, hash: h.ledger_hash,
        reserve_base_xrp: Number(RESERVE_BASE) / 1e6, reserve_inc_xrp: Number(RESERVE_INC) / 1e6, seq: h.ledger_index },
      validation_quorum: 0,
    } };
  },

  server_state() {
    const h = ledger.validated.header;
    return { state: {
      build_version: BUILD_VERSION, complete_ledgers: `1-${h.ledger_index}`, io_latency_ms: 1, jq_trans_overflow: '0',
      last_close: { converge_time: 0, proposers: 0 }, load_base: 256, load_factor: 256, load_factor_fee_escalation: 256,
      load_factor_fee_queue: 256, load_factor_fee_reference: 256, load_factor_server: 256, peers: 0,
      pubkey_node: 'n9KAa2zVWjPHgfzsE3iZ8HAbzJtPrnoh4H2M2HgE7dfqtvyEb1KJ', server_state: 'full',
      uptime: Math.floor((Date.now() - started) / 1000),
      validated_ledger: { base_fee: Number(BASE_FEE), close_time: h.close_time, hash: h.ledger_hash,
        reserve_base: Number(RESERVE_BASE), reserve_inc: Number(RESERVE_INC), seq: h.ledger_index },
      validation_quorum: 0,
    } };
  },

  ledger(req) {
    const l = pickLedger(req), h = l.header;
    if (l.current) return { ledger: { closed: false, ledger_index: h.ledger_index, parent_hash: ledger.validated.header.ledger_hash,
      total_coins: ledger.validated.header.total_coins }, ...ledgerFields(l) };
    const out = { account_hash: h.account_hash, close_flags: h.close_flags, close_time: h.close_time, close_time_human: humanTime(h.close_time),
      close_time_iso: isoTime(h.close_time), close_time_resolution: h.close_time_resolution, closed: true, ledger_hash: h.ledger_hash,
      ledger_index: h.ledger_index, parent_close_time: h.parent_close_time, parent_hash: h.parent_hash, total_coins: h.total_coins,
      transaction_hash: h.transaction_hash };
    return { ledger: out, ...ledgerFields(l) };
  },

  account_info(req) {
    const a = account(req), l = pickLedger(req), r = rootOf(l, a);
    const f = r.Flags;
    return { account_data: withIndex(K.account(a), r),
      account_flags: { defaultRipple: !!(f & lsf.DefaultRipple), depositAuth: !!(f & lsf.DepositAuth),
        disableMasterKey: !!(f & lsf.DisableMaster), disallowIncomingXRP: !!(f & lsf.DisallowXRP), globalFreeze: !!(f & lsf.GlobalFreeze),
        noFreeze: !!(f & lsf.NoFreeze), passwordSpent: !!(f & 0x10000), requireAuthorization: !!(f & lsf.RequireAuth),
        requireDestinationTag: !!(f & lsf.RequireDestTag) },
      ...ledgerFields(l) };
  },

  account_objects(req) {
    const a = account(req), l = pickLedger(req);
    rootOf(l, a);
    const TYPES = { offer: 'Offer', ticket: 'Ticket' };
    let type;
    if (req.type !== undefined) {
      type = TYPES[String(req.type).toLowerCase()];
      if (!type) throw new RpcError('invalidParams', "Invalid field 'type'.");
    }
    const items = ownedObjects(l, a).filter(([, e]) => !type || e.LedgerEntryType === type);
    const { slice, limit, marker } = page(items, req);
    return { account: a, account_objects: slice.map(([i, e]) => withIndex(i, e)), ...ledgerFields(l), ...(marker ? { limit, marker } : {}) };
  },

  account_lines(req) {
    const a = account(req), l = pickLedger(req);
    rootOf(l, a);
    const peer = req.peer === undefined ? undefined : account(req, 'peer');
    const items = ownedObjects(l, a).filter(([, e]) => e.LedgerEntryType === 'RippleState' &&
      (!peer || e.LowLimit.issuer === peer || e.HighLimit.issuer === peer));
    const { slice, limit, marker } = page(items, req);
    const lines = slice.map(([, e]) => {
      const low = e.LowLimit.issuer === a, [me, other] = low ? ['Low', 'High'] : ['High', 'Low'];
      const bal = Number(e.Balance.value) * (low ? 1 : -1);
      const otherAcc = e[other + 'Limit'].issuer;
      const defRipple = x => !!(l.state.get(K.account(x)).Flags & lsf.DefaultRipple);
      const line = { account: otherAcc, balance: iouText(bal), currency: e.Balance.currency, limit: e[me + 'Limit'].value,
        limit_peer: e[other + 'Limit'].value, quality_in: 0, quality_out: 0 };
      const noRipple = !!(e.Flags & lsf[me + 'NoRipple']), noRipplePeer = !!(e.Flags & lsf[other + 'NoRipple']);
      if (noRipple || !defRipple(a)) line.no_ripple = noRipple;
      if (noRipplePeer || !defRipple(otherAcc)) line.no_ripple_peer = noRipplePeer;
      return line;
    });
    return { account: a, lines, ...ledgerFields(l), ...(marker ? { limit, marker } : {}) };
  },

  ledger_entry(req) {
    const l = pickLedger(req);
    const rs = req.ripple_state;
    if (rs === undefined) throw new RpcError('invalidParams', 'No ledger_entry params provided.');
    if (!Array.isArray(rs.accounts) || rs.accounts.length !== 2 || typeof rs.currency !== 'string' ||
      !rs.accounts.every(x => xrpl.isValidClassicAddress(x)) || rs.accounts[0] === rs.accounts[1]) throw new RpcError('malformedRequest', 'Malformed request.');
    const idx = K.line(rs.accounts[0], rs.accounts[1], rs.currency);
    const e = l.state.get(idx);
    if (!e) throw new RpcError('entryNotFound', undefined, ledgerFields(l));
    return { index: idx, ...ledgerFields(l), node: withIndex(idx, e) };
  },

  account_tx(req) {
    const a = account(req);
    // newest first (forward: false), from the first ledger to the last validated one
    const recs = ledger.txList.filter(r => r.accounts?.includes(a)).reverse();
    const limit = limitOf(req, 200);
    let start = 0;
    if (req.marker) start = Math.max(0, recs.findIndex(r => r.ledger_index === Number(req.marker.ledger)));
    const slice = recs.slice(start, start + limit), next = recs[start + limit];
    return { account: a, ledger_index_min: 1, ledger_index_max: ledger.validated.header.ledger_index, limit,
      ...(next ? { marker: { ledger: next.ledger_index, seq: 0 } } : {}), transactions: slice.map(txEntry), validated: true };
  },

  tx(req) {
    const rec = ledger.txs.get(String(req.transaction ?? '').toUpperCase());
    if (!rec) throw new RpcError('txnNotFound');
    return txEntry(rec);
  },

  submit(req) {
    if (typeof req.tx_blob !== 'string') throw new RpcError('invalidParams', "Missing field 'tx_blob'.");
    let tx;
    try { tx = xrpl.decode(req.tx_blob); } catch (e) { throw new RpcError('invalidTransaction', undefined, { error_exception: e.message }); }
    let ok = false;
    try { ok = xrpl.verifySignature(req.tx_blob); } catch { ok = false; }
    if (!ok) throw new RpcError('invalidTransaction', undefined, { error_exception: 'fails local checks: Invalid signature.' });
    const hash = xrpl.hashes.hashSignedTx(req.tx_blob);
    const { ter, applied } = ledger.submit(tx, hash);
    const [code, message] = RESULTS[ter];
    const root = ledger.validated.state.get(K.account(tx.Account));
    const kept = applied || ter.startsWith('ter');
    return { accepted: applied, account_sequence_available: root?.Sequence, account_sequence_next: root?.Sequence, applied, broadcast: applied,
      engine_result: ter, engine_result_code: code, engine_result_message: message, kept, open_ledger_cost: String(BASE_FEE),
      queued: false, tx_blob: req.tx_blob, tx_json: { ...txJson({ tx }), hash }, validated_ledger_index: ledger.validated.header.ledger_index };
  },

  subscribe(req, ws) { return subscription(req, ws, true); },
  unsubscribe(req, ws) { return subscription(req, ws, false); },
};

function subscription(req, ws, on) {
  const accounts = req.accounts ?? [];
  for (const a of accounts) if (typeof a !== 'string' || !xrpl.isValidClassicAddress(a)) throw new RpcError('actMalformed');
  for (const a of accounts) on ? ws.accounts.add(a) : ws.accounts.delete(a);
  return {};
}

// ---- the server ----
const wss = new WebSocketServer({ host: '127.0.0.1', port });
wss.on('connection', ws => {
  ws.accounts = new Set();
  ws.on('message', data => {
    let req;
    try { req = JSON.parse(data); } catch { return ws.send(JSON.stringify({ error: 'jsonInvalid', error_code: 2, error_message: 'JSON parse error', status: 'error', type: 'response' })); }
    for (const k of Object.keys(req)) if (req[k] === null) delete req[k];
    const base = { id: req.id, ...(req.api_version !== undefined ? { api_version: req.api_version } : {}) };
    const name = req.command;
    try {
      const handler = Object.hasOwn(commands, name) ? commands[name] : null;
      if (!handler) throw new RpcError('unknownCmd');
      const result = handler(req, ws);
      ws.send(JSON.stringify({ ...base, result: JSON.parse(JSON.stringify(result)), status: 'success', type: 'response' }));
    } catch (e) {
      if (!(e instanceof RpcError)) { console.error(e); e = new RpcError('internal', 'Internal error.'); }
      const [code] = ERRORS[e.error] ?? [];
      ws.send(JSON.stringify({ ...base, error: e.error, ...(code !== undefined ? { error_code: code } : {}), ...(e.message ? { error_message: e.message } : {}),
        ...e.extra, request: req, status: 'error', type: 'response' }));
    }
  });
});

// validated transactions go to the subscribers of their accounts, after the submit answer
ledger.on('transaction', rec => setImmediate(() => {
  const [code, message] = RESULTS[rec.meta.TransactionResult];
  const msg = JSON.stringify({ close_time_iso: isoTime(rec.date), engine_result: rec.meta.TransactionResult, engine_result_code: code,
    engine_result_message: message, hash: rec.hash, ledger_hash: rec.ledger_hash, ledger_index: rec.ledger_index, meta: rec.meta,
    status: 'closed', tx_json: txJson(rec), type: 'transaction', validated: true });
  for (const ws of wss.clients) if (rec.accounts.some(a => ws.accounts.has(a))) ws.send(msg);
}));

wss.on('listening', () => console.log(`XRP Ledger server on ws://127.0.0.1:${port} (validated ledger ${ledger.validated.header.ledger_index})`));
