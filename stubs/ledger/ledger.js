// The ledger of the local XRP Ledger server (stubs/ledger/server.js): one chain of ledgers kept in memory
// like a standalone rippled, and the transaction engine that applies submitted single-signed transactions
// to it with rippled's result codes and metadata: Payment (XRP, or a token through its issuer), TrustSet
// (limit, NoRipple), OfferCreate (crossing the books, tfSell, replacing by OfferSequence), OfferCancel,
// TicketCreate and AccountSet (asfDefaultRipple), each also on a ticket. Each applied transaction closes
// a new validated ledger.
'use strict';
const { createHash } = require('node:crypto');
const { EventEmitter } = require('node:events');
const xrpl = require('xrpl');

const GENESIS = 'rHb9CJAWyB4rj91VRWn96DkukG4bwdtyTh';
const TOTAL_DROPS = 100000000000000000n;
const BASE_FEE = 10n;
const RESERVE_BASE = 10000000n;
const RESERVE_INC = 2000000n;
const ACCOUNT_ONE = 'rrrrrrrrrrrrrrrrrrrrBZbvji';
const RIPPLE_EPOCH = 946684800;

// rippled's result codes and texts
const RESULTS = {
  tesSUCCESS: [0, 'The transaction was applied. Only final in a validated ledger.'],
  tecPATH_PARTIAL: [101, 'Path could not send full amount.'],
  tecUNFUNDED_OFFER: [103, 'Insufficient balance to fund created offer.'],
  tecUNFUNDED_PAYMENT: [104, 'Insufficient XRP balance to send.'],
  tecINSUF_RESERVE_LINE: [122, 'Insufficient reserve to add trust line.'],
  tecINSUF_RESERVE_OFFER: [123, 'Insufficient reserve to create offer.'],
  tecNO_DST: [124, 'Destination does not exist. Send XRP to create it.'],
  tecNO_DST_INSUF_XRP: [125, 'Destination does not exist. Too little XRP sent to create it.'],
  tecNO_LINE_INSUF_RESERVE: [126, 'No such line. Too little reserve to create it.'],
  tecNO_LINE_REDUNDANT: [127, "Can't set non-existent line to default."],
  tecPATH_DRY: [128, 'Path could not send partial amount.'],
  tecNO_ISSUER: [133, 'Issuer account does not exist.'],
  tecINSUFFICIENT_RESERVE: [141, 'Insufficient reserve to complete requested operation.'],
  tefBAD_AUTH: [-196, "Transaction's public key is not authorized."],
  tefPAST_SEQ: [-190, 'This sequence number has already passed.'],
  tefMAX_LEDGER: [-187, 'Ledger sequence too high.'],
  tefNO_TICKET: [-180, 'Ticket is not in ledger.'],
  terINSUF_FEE_B: [-97, "Account balance can't pay fee."],
  terNO_ACCOUNT: [-96, 'The source account does not exist.'],
  terPRE_SEQ: [-92, 'Missing/inapplicable prior transaction.'],
  terPRE_TICKET: [-88, 'Ticket is not yet in ledger.'],
  telINSUF_FEE_P: [-394, 'Fee insufficient.'],
  temBAD_AMOUNT: [-298, 'Malformed: Bad amount.'],
  temBAD_CURRENCY: [-297, 'Malformed: Bad currency.'],
  temBAD_FEE: [-295, 'Invalid fee, negative or not XRP.'],
  temBAD_LIMIT: [-293, 'Limits must be non-negative.'],
  temBAD_OFFER: [-292, 'Malformed: Bad offer.'],
  temBAD_SEND_XRP_MAX: [-287, 'Malformed: Send max is not allowed for XRP to XRP.'],
  temBAD_SEQUENCE: [-283, 'Malformed: Sequence is not in the past.'],
  temDST_IS_SRC: [-279, 'Destination may not be source.'],
  temDST_NEEDED: [-278, 'Destination not specified.'],
  temINVALID_FLAG: [-276, 'The transaction has an invalid flag.'],
  temREDUNDANT: [-275, 'The transaction is redundant.'],
  temDISABLED: [-273, 'The transaction requires logic that is currently disabled.'],
  temINVALID_COUNT: [-266, 'Malformed: Count field outside valid range.'],
  temSEQ_AND_TICKET: [-263, 'Transaction contains a TicketSequence and a non-zero Sequence.'],
};

// ledger flags
const lsf = {
  RequireDestTag: 0x20000, RequireAuth: 0x40000, DisallowXRP: 0x80000, DisableMaster: 0x100000,
  NoFreeze: 0x200000, GlobalFreeze: 0x400000, DefaultRipple: 0x800000, DepositAuth: 0x1000000,
  LowReserve: 0x10000, HighReserve: 0x20000, LowNoRipple: 0x100000, HighNoRipple: 0x200000,
  LowFreeze: 0x400000, HighFreeze: 0x800000, Sell: 0x20000,
};
const TF_UNIVERSAL = 0x80000000;

// ---- keys and numbers ----
const sha512Half = hex => createHash('sha512').update(Buffer.from(hex, 'hex')).digest('hex').slice(0, 64).toUpperCase();
const accId = a => Buffer.from(xrpl.decodeAccountID(a)).toString('hex').toUpperCase();
const u32 = n => n.toString(16).padStart(8, '0');
const curHex = c => c === 'XRP' ? '0'.repeat(40) : c.length === 3
  ? '0'.repeat(24) + Buffer.from(c, 'ascii').toString('hex').toUpperCase() + '0'.repeat(10) : c.toUpperCase();
const issHex = a => a.currency === 'XRP' ? '0'.repeat(40) : accId(a.issuer);
const K = {
  account: a => sha512Half('0061' + accId(a)),
  ownerDir: a => sha512Half('004F' + accId(a)),
  line: (a, b, cur) => xrpl.hashes.hashTrustline(a, b, curHex(cur)).toUpperCase(),
  offer: (a, seq) => sha512Half('006F' + accId(a) + u32(seq)),
  ticket: (a, seq) => sha512Half('0054' + accId(a) + u32(seq)),
  // book of offers that pay `pays` to their owner and give `gets`
  book: (pays, gets) => sha512Half('0042' + curHex(pays.currency) + curHex(gets.currency) + issHex(pays) + issHex(gets)).slice(0, 48),
};
const reserve = n => RESERVE_BASE + BigInt(n) * RESERVE_INC;
// issued values keep 15 significant digits here (a double holds no more); rippled prints 16
const round15 = v => v === 0 ? 0 : Number(v.toPrecision(15));
const tiny = v => Math.abs(v) < 1e-80;

// an issued value as rippled prints it (STAmount::getText)
function iouText(v) {
  if (tiny(v)) return '0';
  const [m, e] = Math.abs(v).toExponential(14).split('e');
  const mant = m.replace('.', '') + '0';
  const exp = Number(e) - 15;
  const sign = v < 0 ? '-' : '';
  if (exp !== 0 && (exp < -25 || exp > -5)) return `${sign}${mant}e${exp}`;
  const point = 16 + exp;
  const int = point <= 0 ? '0' : mant.slice(0, point);
  const frac = (point < 0 ? '0'.repeat(-point) + mant : mant.slice(point)).replace(/0+$/, '');
  return sign + int + (frac ? '.' + frac : '');
}
// the 64-bit quality of a rate (as in an offer's book directory)
function qualityHex(rate) {
  const [m, e] = rate.toExponential(14).split('e');
  return ((BigInt(Number(e) - 15 + 100) << 56n) | BigInt(m.replace('.', '') + '0')).toString(16).padStart(16, '0').toUpperCase();
}
// assets and amounts: {currency, issuer?} and numbers (drops for XRP)
const asset = a => typeof a === 'string' ? { currency: 'XRP' } : { currency: a.currency, issuer: a.issuer };
const num = a => typeof a === 'string' ? Number(a) : Number(a.value);
const amount = (as, v) => as.currency === 'XRP' ? String(Math.max(0, Math.round(v))) : { currency: as.currency, issuer: as.issuer, value: iouText(v) };
const sameAsset = (a, b) => a.currency === b.currency && (a.currency === 'XRP' || a.issuer === b.issuer);
const rippleTime = () => Math.floor(Date.now() / 1000) - RIPPLE_EPOCH;
const isoTime = t => new Date((t + RIPPLE_EPOCH) * 1000).toISOString().replace('.000Z', 'Z');

// ---- a view of the state that records changes (a transaction's sandbox) ----
class View {
  constructor(parent) { this.parent = parent; this.changes = new Map(); }
  get(idx) { return this.changes.has(idx) ? this.changes.get(idx) : this.parent.get(idx) ?? null; }
  mod(idx) {
    if (this.changes.has(idx)) return this.changes.get(idx);
    const e = this.parent.get(idx);
    if (!e) return null;
    const copy = structuredClone(e);
    this.changes.set(idx, copy);
    return copy;
  }
  insert(idx, e) { this.changes.set(idx, e); }
  // an erased entry is remembered as it was last, so that DeletedNode shows the changes made before
  erase(idx) {
    let top = this;
    while (top.parent instanceof View) top = top.parent;
    (top.lastSeen ??= new Map()).set(idx, this.get(idx));
    this.changes.set(idx, null);
  }
  keys() { const k = new Set(this.parent.keys()); for (const i of this.changes.keys()) k.add(i); return k; }
  commit() { for (const [i, e] of this.changes) this.parent.changes.set(i, e); }
}

// ---- the engine: one transaction applied to a view ----
class Apply {
  constructor(view, tx, hash, seq) { Object.assign(this, { view, tx, hash, seq }); }
  root(a) { return this.view.get(K.account(a)); }
  modRoot(a) { return this.view.mod(K.account(a)); }
  adjOwner(a, d) { this.modRoot(a).OwnerCount += d; }
  balance(a) { return BigInt(this.root(a).Balance); }
  addXrp(a, drops) { const r = this.modRoot(a); r.Balance = String(BigInt(r.Balance) + drops); }

  dirAdd(root, idx, fields) {
    let d = this.view.mod(root);
    if (!d) this.view.insert(root, d = { LedgerEntryType: 'DirectoryNode', Flags: 0, ...fields, Indexes: [], RootIndex: root });
    d.Indexes.push(idx);
  }
  dirRemove(root, idx) {
    const d = this.view.mod(root);
    d.Indexes = d.Indexes.filter(i => i !== idx);
    if (!d.Indexes.length) this.view.erase(root);
  }

  // trust lines
  line(a, b, cur) { return this.view.get(K.line(a, b, cur)); }
  lineBalance(line, a) { const v = Number(line.Balance.value); return line.LowLimit.issuer === a ? v : -v; }
  // a new line set by `me` toward `peer`; the peer's side takes its default NoRipple
  createLine(me, peer, cur, noRipple) {
    const [low, high] = accId(me) < accId(peer) ? [me, peer] : [peer, me];
    const idx = K.line(me, peer, cur);
    let flags = 0;
    if (noRipple) flags |= me === low ? lsf.LowNoRipple : lsf.HighNoRipple;
    if (!(this.root(peer).Flags & lsf.DefaultRipple)) flags |= peer === low ? lsf.LowNoRipple : lsf.HighNoRipple;
    const line = { LedgerEntryType: 'RippleState', Flags: flags, Balance: { currency: cur, issuer: ACCOUNT_ONE, value: '0' },
      LowLimit: { currency: cur, issuer: low, value: '0' }, HighLimit: { currency: cur, issuer: high, value: '0' },
      LowNode: '0', HighNode: '0', PreviousTxnID: '0'.repeat(64), PreviousTxnLgrSeq: 0 };
    this.view.insert(idx, line);
    this.dirAdd(K.ownerDir(low), idx, { Owner: low });
    this.dirAdd(K.ownerDir(high), idx, { Owner: high });
    return line;
  }
  // whether a side of a line differs from the default (then it holds a reserve)
  sideNonDefault(line, side) {
    const acc = line[side + 'Limit'].issuer;
    const defRipple = !!(this.root(acc).Flags & lsf.DefaultRipple);
    const noRipple = !!(line.Flags & lsf[side + 'NoRipple']);
    const bal = this.lineBalance(line, acc);
    return Number(line[side + 'Limit'].value) !== 0 || bal > 0 || noRipple === defRipple;
  }
  // TrustSet: set both sides' reserve flags and owner counts from the line's state; delete it when both are default
  settleLine(idx) {
    const line = this.view.mod(idx);
    for (const side of ['Low', 'High']) {
      const need = this.sideNonDefault(line, side), has = !!(line.Flags & lsf[side + 'Reserve']);
      if (need !== has) { line.Flags ^= lsf[side + 'Reserve']; this.adjOwner(line[side + 'Limit'].issuer, need ? 1 : -1); }
    }
    if (!(line.Flags & (lsf.LowReserve | lsf.HighReserve)) && tiny(Number(line.Balance.value))) this.deleteLine(idx, line);
  }
  deleteLine(idx, line) {
    this.dirRemove(K.ownerDir(line.LowLimit.issuer), idx);
    this.dirRemove(K.ownerDir(line.HighLimit.issuer), idx);
    this.view.erase(idx);
  }
  // move v of currency cur from a to b on their line; a missing line is made for the receiver (offers);
  // the sender's side gives up its reserve when it returns to default, and the line goes when both sides have
  rippleCredit(a, b, cur, v) {
    const idx = K.line(a, b, cur);
    let line = this.view.mod(idx);
    if (!line) {
      line = this.createLine(b, a, cur, !(this.root(b).Flags & lsf.DefaultRipple));
      line.Flags |= lsf[line.LowLimit.issuer === b ? 'LowReserve' : 'HighReserve'];
      this.adjOwner(b, 1);
    }
    const before = this.lineBalance(line, a);
    line.Balance.value = iouText(round15(Number(line.Balance.value) + (line.LowLimit.issuer === a ? -v : v)));
    const [side, other] = line.LowLimit.issuer === a ? ['Low', 'High'] : ['High', 'Low'];
    if (before > 0 && this.lineBalance(line, a) <= 0 && (line.Flags & lsf[side + 'Reserve']) && !this.sideNonDefault(line, side)) {
      line.Flags &= ~lsf[side + 'Reserve'];
      this.adjOwner(a, -1);
      if (tiny(Number(line.Balance.value)) && !(line.Flags & lsf[other + 'Reserve'])) this.deleteLine(idx, line);
    }
  }
  // what `a` can spend of an asset
  funds(a, as) {
    if (as.currency === 'XRP') { const r = this.root(a); return Number(BigInt(r.Balance) - reserve(r.OwnerCount)); }
    if (a === as.issuer) return Infinity;
    const line = this.line(a, as.issuer, as.currency);
    return line ? Math.max(0, this.lineBalance(line, a)) : 0;
  }
  // move an amount from a to b (tokens through their issuer)
  transfer(a, b, as, v) {
    if (as.currency === 'XRP') { const d = BigInt(Math.round(v)); this.addXrp(a, -d); this.addXrp(b, d); return; }
    if (a === as.issuer || b === as.issuer) return this.rippleCredit(a, b, as.currency, v);
    this.rippleCredit(a, as.issuer, as.currency, round15(v));
    this.rippleCredit(as.issuer, b, as.currency, v);
  }

  // offers
  deleteOffer(idx) {
    const o = this.view.get(idx);
    this.dirRemove(o.BookDirectory, idx);
    this.dirRemove(K.ownerDir(o.Account), idx);
    this.view.erase(idx);
    this.adjOwner(o.Account, -1);
  }
  // take offers that give `want` for `give`, at their rates (up to `limit` given per unit received),
  // until wantMax is received or giveMax given
  cross(taker, want, give, wantMax, giveMax, { sell, limit }) {
    const base = K.book(give, want);
    const dirs = [...this.view.keys()].filter(i => i.startsWith(base) && this.view.get(i)).sort();
    let got = 0, gave = 0;
    for (const dir of dirs) {
      for (const idx of [...(this.view.get(dir)?.Indexes ?? [])]) {
        if ((!sell && wantMax - got <= 0) || giveMax - gave <= 0) return { got, gave };
        const o = this.view.get(idx);
        const og = num(o.TakerGets), op = num(o.TakerPays);
        const q = round15(op / og);
        if (q > limit) return { got, gave };
        if (o.Account === taker) continue;
        const fund = this.funds(o.Account, want);
        if (fund <= 0) { this.deleteOffer(idx); continue; }
        let g = Math.min(og, fund);
        if (!sell) g = Math.min(g, wantMax - got);
        let p = g * op / og;
        if (p > giveMax - gave) { p = giveMax - gave; g = p * og / op; }
        g = want.currency === 'XRP' ? Math.floor(g) : round15(g);
        p = give.currency === 'XRP' ? Math.min(Math.ceil(p), giveMax - gave) : round15(p);
        if (g <= 0 || p <= 0) return { got, gave };
        this.transfer(o.Account, taker, want, g);
        this.transfer(taker, o.Account, give, p);
        got += g; gave += round15(p);
        const left = round15(og - g), leftPays = round15(op - p);
        const mo = this.view.mod(idx);
        mo.TakerGets = amount(want, left); mo.TakerPays = amount(give, leftPays);
        if (num(mo.TakerGets) <= 0 || num(mo.TakerPays) <= 0 || this.funds(o.Account, want) <= 0) this.deleteOffer(idx);
      }
    }
    return { got: round15(got), gave: round15(gave) };
  }

  // ---- transactions ----
  Payment(prior) {
    const { tx } = this;
    const want = asset(tx.Amount), dst = tx.Destination;
    const dstRoot = this.root(dst);
    if (want.currency === 'XRP' && !tx.SendMax) {
      const drops = BigInt(tx.Amount);
      if (!dstRoot && drops < RESERVE_BASE) return 'tecNO_DST_INSUF_XRP';
      const src = this.root(tx.Account);
      const mmm = reserve(src.OwnerCount) > BigInt(tx.Fee) ? reserve(src.OwnerCount) : BigInt(tx.Fee);
      if (prior < drops + mmm) return 'tecUNFUNDED_PAYMENT';
      if (!dstRoot) this.view.insert(K.account(dst), { LedgerEntryType: 'AccountRoot', Account: dst, Balance: '0',
        Flags: 0, OwnerCount: 0, Sequence: this.seq, PreviousTxnID: '0'.repeat(64), PreviousTxnLgrSeq: 0 });
      this.addXrp(tx.Account, -drops); this.addXrp(dst, drops);
      this.delivered = tx.Amount;
      return 'tesSUCCESS';
    }
    if (!dstRoot) return 'tecNO_DST';
    // a token (and SendMax, if any, in it): issuer to holder, holder to issuer, or holder to holder through the issuer
    const wantV = num(tx.Amount);
    const iss = want.issuer, as = want;
    const through = tx.Account !== iss && dst !== iss;
    let cap = Infinity;
    if (dst !== iss) {
      const l = this.line(dst, iss, as.currency);
      cap = l ? Math.max(0, Number((l.LowLimit.issuer === dst ? l.LowLimit : l.HighLimit).value) - this.lineBalance(l, dst)) : 0;
    }
    if (through) {
      const l1 = this.line(tx.Account, iss, as.currency), l2 = this.line(iss, dst, as.currency);
      const blocked = l => l && (l.Flags & (l.LowLimit.issuer === iss ? lsf.LowNoRipple : lsf.HighNoRipple));
      if (blocked(l1) && blocked(l2)) cap = 0;
    }
    const maxSend = tx.SendMax ? num(tx.SendMax) : wantV;
    const delivered = round15(Math.min(wantV, cap, this.funds(tx.Account, as), maxSend));
    if (delivered <= 0) return 'tecPATH_DRY';
    if (delivered < wantV) return 'tecPATH_PARTIAL';
    this.transfer(tx.Account, dst, as, delivered);
    this.delivered = amount(want, delivered);
    return 'tesSUCCESS';
  }

  TrustSet(prior) {
    const { tx } = this;
    const lim = tx.LimitAmount, peer = lim.issuer, me = tx.Account, f = tx.Flags ?? 0;
    if (!this.root(peer)) return 'tecNO_DST';
    const idx = K.line(me, peer, lim.currency);
    const exists = !!this.view.get(idx);
    if (!exists && Number(lim.value) === 0) return 'tecNO_LINE_REDUNDANT';
    const myRoot = this.root(me);
    const reserveNeeded = myRoot.OwnerCount < 2 ? 0n : reserve(myRoot.OwnerCount + 1);
    if (!exists && prior < reserveNeeded) return 'tecNO_LINE_INSUF_RESERVE';
    const line = exists ? this.view.mod(idx) : this.createLine(me, peer, lim.currency, !!(f & 0x20000));
    const side = line.LowLimit.issuer === me ? 'Low' : 'High';
    line[side + 'Limit'] = { currency: lim.currency, issuer: me, value: iouText(round15(Number(lim.value))) };
    if (f & 0x20000) line.Flags |= lsf[side + 'NoRipple'];
    if (f & 0x40000) line.Flags &= ~lsf[side + 'NoRipple'];
    if (f & 0x200000) line.Flags &= ~lsf[side + 'Freeze'];
    const hadReserve = !!(line.Flags & lsf[side + 'Reserve']);
    if (exists && !hadReserve && this.sideNonDefault(line, side) && prior < reserveNeeded) return 'tecINSUF_RESERVE_LINE';
    this.settleLine(idx);
    return 'tesSUCCESS';
  }

  OfferCreate(prior) {
    const { tx } = this;
    const f = tx.Flags ?? 0, sell = !!(f & 0x80000);
    const give = asset(tx.TakerGets), want = asset(tx.TakerPays);
    if (tx.OfferSequence) { const old = K.offer(tx.Account, tx.OfferSequence); if (this.view.get(old)) this.deleteOffer(old); }
    for (const as of [give, want]) if (as.currency !== 'XRP' && !this.root(as.issuer)) return 'tecNO_ISSUER';
    if (this.funds(tx.Account, give) <= 0) return 'tecUNFUNDED_OFFER';
    const wantV = num(tx.TakerPays), giveV = num(tx.TakerGets);
    const { got, gave } = this.cross(tx.Account, want, give, wantV, Math.min(giveV, this.funds(tx.Account, give)),
      { sell, limit: round15(giveV / wantV) });
    let giveLeft, wantLeft;
    if (sell) { giveLeft = round15(giveV - gave); wantLeft = round15(giveLeft * wantV / giveV); }
    else { wantLeft = round15(wantV - got); giveLeft = round15(wantLeft * giveV / wantV); }
    if (give.currency === 'XRP') giveLeft = Math.floor(giveLeft);
    if (want.currency === 'XRP') wantLeft = Math.ceil(wantLeft);
    if (giveLeft <= 0 || wantLeft <= 0 || this.funds(tx.Account, give) <= 0) return 'tesSUCCESS';
    if (prior < reserve(this.root(tx.Account).OwnerCount + 1)) return got > 0 ? 'tesSUCCESS' : 'tecINSUF_RESERVE_OFFER';
    const seq = tx.TicketSequence ?? tx.Sequence;
    const idx = K.offer(tx.Account, seq);
    const gets = amount(give, giveLeft), pays = amount(want, wantLeft);
    const q = qualityHex(num(pays) / num(gets));
    const bookDir = K.book(want, give) + q;
    this.dirAdd(bookDir, idx, { ExchangeRate: q, TakerGetsCurrency: curHex(give.currency), TakerGetsIssuer: issHex(give),
      TakerPaysCurrency: curHex(want.currency), TakerPaysIssuer: issHex(want) });
    this.dirAdd(K.ownerDir(tx.Account), idx, { Owner: tx.Account });
    const offer = { LedgerEntryType: 'Offer', Account: tx.Account, Sequence: seq, TakerPays: pays, TakerGets: gets,
      BookDirectory: bookDir, BookNode: '0', OwnerNode: '0', Flags: sell ? lsf.Sell : 0, PreviousTxnID: '0'.repeat(64), PreviousTxnLgrSeq: 0 };
    this.view.insert(idx, offer);
    this.adjOwner(tx.Account, 1);
    return 'tesSUCCESS';
  }

  OfferCancel() {
    const idx = K.offer(this.tx.Account, this.tx.OfferSequence);
    if (this.view.get(idx)) this.deleteOffer(idx);
    return 'tesSUCCESS';
  }

  TicketCreate(prior) {
    const { tx } = this, r = this.root(tx.Account), n = tx.TicketCount;
    if (prior < reserve(r.OwnerCount + n)) return 'tecINSUFFICIENT_RESERVE';
    const first = r.Sequence; // already past this transaction's own sequence
    for (let s = first; s < first + n; s++) {
      const idx = K.ticket(tx.Account, s);
      this.view.insert(idx, { LedgerEntryType: 'Ticket', Account: tx.Account, TicketSequence: s, OwnerNode: '0', Flags: 0,
        PreviousTxnID: '0'.repeat(64), PreviousTxnLgrSeq: 0 });
      this.dirAdd(K.ownerDir(tx.Account), idx, { Owner: tx.Account });
    }
    const m = this.modRoot(tx.Account);
    m.Sequence += n; m.OwnerCount += n; m.TicketCount = (m.TicketCount ?? 0) + n;
    return 'tesSUCCESS';
  }

  AccountSet() {
    const { tx } = this, r = this.modRoot(tx.Account);
    if (tx.SetFlag === 8) r.Flags |= lsf.DefaultRipple; // asfDefaultRipple
    return 'tesSUCCESS';
  }
}

// checks that need no ledger (rippled's preflight)
function preflight(tx) {
  const f = tx.Flags ?? 0;
  if (typeof tx.Fee !== 'string' || !/^\d+$/.test(tx.Fee)) return 'temBAD_FEE';
  if (tx.TicketSequence !== undefined && tx.Sequence !== 0) return 'temSEQ_AND_TICKET';
  const badAmount = a => a === undefined || (typeof a === 'string' ? !/^\d+$/.test(a) || BigInt(a) <= 0n
    : !(Number(a.value) > 0) || a.currency === 'XRP' || !a.issuer);
  switch (tx.TransactionType) {
    case 'Payment':
      if (f & ~(TF_UNIVERSAL | 0x70000)) return 'temINVALID_FLAG';
      if (!tx.Destination) return 'temDST_NEEDED';
      if (badAmount(tx.Amount) || (tx.SendMax && badAmount(tx.SendMax))) return 'temBAD_AMOUNT';
      if (typeof tx.Amount === 'string' && (!tx.SendMax || typeof tx.SendMax === 'string')) {
        if (tx.SendMax) return 'temBAD_SEND_XRP_MAX';
        if (tx.Destination === tx.Account) return 'temREDUNDANT';
      } else if (tx.Destination === tx.Account && (!tx.SendMax || sameAsset(asset(tx.SendMax), asset(tx.Amount)))) return 'temREDUNDANT';
      return null;
    case 'TrustSet': {
      const l = tx.LimitAmount;
      if (f & ~(TF_UNIVERSAL | 0xF70000)) return 'temINVALID_FLAG';
      if (!l || typeof l === 'string') return 'temBAD_LIMIT';
      if (l.currency === 'XRP') return 'temBAD_CURRENCY';
      if (!(Number(l.value) >= 0)) return 'temBAD_LIMIT';
      if (l.issuer === tx.Account) return 'temDST_IS_SRC';
      return null;
    }
    case 'OfferCreate':
      if (f & ~(TF_UNIVERSAL | 0xF0000)) return 'temINVALID_FLAG';
      if (badAmount(tx.TakerGets) || badAmount(tx.TakerPays)) return 'temBAD_OFFER';
      if (typeof tx.TakerGets === 'string' && typeof tx.TakerPays === 'string') return 'temBAD_OFFER';
      if (sameAsset(asset(tx.TakerGets), asset(tx.TakerPays))) return 'temREDUNDANT';
      if (tx.OfferSequence === 0) return 'temBAD_SEQUENCE';
      return null;
    case 'OfferCancel':
      return tx.OfferSequence ? null : 'temBAD_SEQUENCE';
    case 'TicketCreate':
      return tx.TicketCount >= 1 && tx.TicketCount <= 250 ? null : 'temINVALID_COUNT';
    case 'AccountSet':
      return null;
    default:
      return 'temDISABLED';
  }
}

// ---- metadata ----
const NO_META = new Set(['LedgerEntryType', 'index', 'PreviousTxnID', 'PreviousTxnLgrSeq', 'Indexes']);
const isDefault = (k, v) => v === 0 || v === '0' && /Node$/.test(k) || (k === 'Balance' && v === '0');
const strip = (e, keepDefaults) => Object.fromEntries(Object.entries(e).filter(([k, v]) => !NO_META.has(k) && (keepDefaults || !isDefault(k, v))));
const same = (a, b) => JSON.stringify(a) === JSON.stringify(b);
function previousFields(before, after) {
  const p = {};
  for (const [k, v] of Object.entries(before)) if (!NO_META.has(k) && !same(v, after[k])) p[k] = v;
  return p;
}
function affectedNodes(base, changes, lastSeen) {
  const nodes = [];
  for (const idx of [...changes.keys()].sort()) {
    const before = base.get(idx), after = changes.get(idx);
    if (!before && !after) continue;
    if (!before) nodes.push({ CreatedNode: { LedgerEntryType: after.LedgerEntryType, LedgerIndex: idx, NewFields: strip(after, false) } });
    else if (!after) {
      const last = lastSeen?.get(idx) ?? before;
      const prev = previousFields(before, last);
      const node = { LedgerEntryType: before.LedgerEntryType, LedgerIndex: idx, FinalFields: strip(last, true) };
      for (const k of ['PreviousTxnID', 'PreviousTxnLgrSeq']) if (last[k] !== undefined) node.FinalFields[k] = last[k];
      if (Object.keys(prev).length) node.PreviousFields = prev;
      nodes.push({ DeletedNode: node });
    } else {
      const prev = previousFields(before, after);
      const node = { LedgerEntryType: after.LedgerEntryType, LedgerIndex: idx, FinalFields: strip(after, true) };
      if (Object.keys(prev).length) node.PreviousFields = prev;
      if (before.PreviousTxnID) { node.PreviousTxnID = before.PreviousTxnID; node.PreviousTxnLgrSeq = before.PreviousTxnLgrSeq; }
      nodes.push({ ModifiedNode: node });
    }
  }
  return nodes;
}

// accounts a transaction touches (for streams and account_tx)
function affectedAccounts(tx, meta) {
  const set = new Set([tx.Account]);
  if (tx.Destination) set.add(tx.Destination);
  for (const n of meta.AffectedNodes) {
    const node = Object.values(n)[0];
    for (const f of [node.NewFields, node.FinalFields, node.PreviousFields]) {
      if (!f) continue;
      for (const k of ['Account', 'Owner', 'Destination']) if (typeof f[k] === 'string') set.add(f[k]);
      for (const k of ['LowLimit', 'HighLimit', 'TakerGets', 'TakerPays']) if (f[k]?.issuer) set.add(f[k].issuer);
    }
  }
  set.delete(ACCOUNT_ONE);
  return [...set];
}

// ---- the chain of ledgers ----
class Ledger extends EventEmitter {
  constructor() {
    super();
    const state = new Map();
    state.set(K.account(GENESIS), { LedgerEntryType: 'AccountRoot', Account: GENESIS, Balance: String(TOTAL_DROPS), Flags: 0,
      OwnerCount: 0, Sequence: 1, PreviousTxnID: '0'.repeat(64), PreviousTxnLgrSeq: 0 });
    this.ledgers = [];
    this.txs = new Map(); // hash -> {tx, meta, ledger_index, ...}
    this.txList = [];
    this.burnt = 0n; // fees destroyed
    const t = rippleTime();
    this.close(state, null, t - 1);
    this.close(new Map(state), null, t);
  }
  get validated() { return this.ledgers[this.ledgers.length - 1]; }
  get currentIndex() { return this.validated.header.ledger_index + 1; }
  // the ledger asked for by ledger_index / ledger_hash ("validated", "closed", "current", a number)
  find(ledgerIndex, ledgerHash) {
    if (ledgerHash) return this.ledgers.find(l => l.header.ledger_hash === String(ledgerHash).toUpperCase()) ?? null;
    if (ledgerIndex === undefined || ledgerIndex === 'validated' || ledgerIndex === 'closed') return this.validated;
    if (ledgerIndex === 'current') return { current: true, header: { ledger_index: this.currentIndex }, state: this.validated.state };
    const n = Number(ledgerIndex);
    return this.ledgers.find(l => l.header.ledger_index === n) ?? (n === this.currentIndex ? this.find('current') : null);
  }
  close(state, record, closeTime) {
    const parent = this.ledgers[this.ledgers.length - 1];
    const seq = parent ? parent.header.ledger_index + 1 : 1;
    const close_time = parent ? Math.max(closeTime, parent.header.close_time + 1) : closeTime;
    // tree hashes as rippled makes them (a plain hash of the JSON should an entry not encode)
    const treeHash = (hash, items) => {
      try { return hash(items); } catch { return sha512Half(Buffer.from(JSON.stringify(items)).toString('hex')); }
    };
    const header = {
      ledger_index: seq, total_coins: String(TOTAL_DROPS - this.burnt), parent_hash: parent ? parent.header.ledger_hash : '0'.repeat(64),
      transaction_hash: record ? treeHash(xrpl.hashes.hashTxTree, [{ ...record.tx, hash: record.hash, metaData: record.meta }]) : '0'.repeat(64),
      account_hash: treeHash(xrpl.hashes.hashStateTree, [...state].map(([index, e]) => ({ ...e, index }))),
      parent_close_time: parent ? parent.header.close_time : 0, close_time, close_time_resolution: 10, close_flags: 0,
    };
    header.ledger_hash = xrpl.hashes.hashLedgerHeader(header);
    this.ledgers.push({ header, state });
    return header;
  }

  // apply a decoded, signature-checked transaction; returns its engine result
  submit(tx, hash) {
    const state = this.validated.state, seq = this.currentIndex;
    const rootIdx = K.account(tx.Account);
    const root = state.get(rootIdx);
    let ter = preflight(tx);
    if (!ter && !root) ter = 'terNO_ACCOUNT';
    if (!ter && xrpl.deriveAddress(tx.SigningPubKey) !== tx.Account) ter = 'tefBAD_AUTH';
    if (!ter && tx.TicketSequence !== undefined) {
      if (!state.get(K.ticket(tx.Account, tx.TicketSequence))) ter = tx.TicketSequence >= root.Sequence ? 'terPRE_TICKET' : 'tefNO_TICKET';
    } else if (!ter && tx.Sequence !== root.Sequence) ter = tx.Sequence < root.Sequence ? 'tefPAST_SEQ' : 'terPRE_SEQ';
    if (!ter && tx.LastLedgerSequence !== undefined && tx.LastLedgerSequence < seq) ter = 'tefMAX_LEDGER';
    if (!ter && BigInt(tx.Fee) < BASE_FEE) ter = 'telINSUF_FEE_P';
    if (!ter && BigInt(tx.Fee) > BigInt(root.Balance)) ter = 'terINSUF_FEE_B';
    if (ter) return { ter, applied: false };

    // fee and sequence (or ticket), then the transaction itself in its own sandbox
    const view = new View(state);
    const outer = new Apply(view, tx, hash, seq);
    const prior = BigInt(root.Balance);
    outer.addXrp(tx.Account, -BigInt(tx.Fee));
    if (tx.TicketSequence !== undefined) {
      const t = K.ticket(tx.Account, tx.TicketSequence);
      outer.dirRemove(K.ownerDir(tx.Account), t);
      view.erase(t);
      const r = outer.modRoot(tx.Account);
      r.OwnerCount -= 1;
      if (--r.TicketCount === 0) delete r.TicketCount;
    } else outer.modRoot(tx.Account).Sequence += 1;
    const inner = new Apply(new View(view), tx, hash, seq);
    ter = inner[tx.TransactionType](prior);
    if (ter === 'tesSUCCESS') inner.view.commit();

    // thread the entries and their owners, then close the ledger
    for (const [idx, e] of [...view.changes]) {
      const owners = [];
      const b = state.get(idx);
      if (!e || !b) {
        const x = e ?? b;
        if (x.Account) owners.push(x.Account);
        if (x.LowLimit) owners.push(x.LowLimit.issuer, x.HighLimit.issuer);
      }
      for (const o of owners) if (view.get(K.account(o))) view.mod(K.account(o));
    }
    for (const [, e] of view.changes) if (e && 'PreviousTxnID' in e) { e.PreviousTxnID = hash; e.PreviousTxnLgrSeq = seq; }
    const meta = { AffectedNodes: affectedNodes(state, view.changes, view.lastSeen), TransactionIndex: 0, TransactionResult: ter };
    if (ter === 'tesSUCCESS' && inner.delivered !== undefined) meta.delivered_amount = inner.delivered;
    const next = new Map(state);
    for (const [i, e] of view.changes) e ? next.set(i, e) : next.delete(i);
    const record = { hash, tx, meta };
    this.burnt += BigInt(tx.Fee);
    const header = this.close(next, record, rippleTime());
    this.txList.push(record);
    Object.assign(record, { ledger_index: header.ledger_index, ledger_hash: header.ledger_hash, date: header.close_time,
      accounts: affectedAccounts(tx, meta) });
    this.txs.set(hash, record);
    this.emit('transaction', record);
    return { ter, applied: true };
  }
}

module.exports = { Ledger, RESULTS, K, iouText, lsf, isoTime, BASE_FEE, RESERVE_BASE, RESERVE_INC };
