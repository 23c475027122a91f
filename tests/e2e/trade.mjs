// Helpers of the token, offer, ticket and history tests: accounts made and funded on the local ledger,
// an issuer played through xrpl.js, a funded wallet opened in the app, and the confirm page worked through.
import xrpl from 'xrpl';
import { APP, firstStart, fund, importSeed, request, submit, swipe, useLocalServer } from './helpers.mjs';

// A new account on the local ledger, funded with `xrp`.
export async function account(xrp = '1000') {
  const wallet = xrpl.Wallet.generate();
  await fund(wallet.address, xrp);
  return wallet;
}

// An issuer (funded, DefaultRipple set so that holders can pay each other) and its holders' lines:
// each holder trusts `currency` up to `limit` and receives `amount` of it.
export async function issue(issuer, currency, holders = [], amount = '0', limit = '1000') {
  await fund(issuer.address);
  await submit(issuer, { TransactionType: 'AccountSet', SetFlag: xrpl.AccountSetAsfFlags.asfDefaultRipple });
  for (const holder of holders) {
    await trust(holder, issuer, currency, limit);
    if (Number(amount) > 0) await pay(issuer, holder.address, currency, issuer.address, amount);
  }
}

// The holder's line to `issuer` for `currency` set to `limit`, with the TrustSet `Flags` given.
export const trust = (holder, issuer, currency, limit, Flags) =>
  submit(holder, { TransactionType: 'TrustSet', LimitAmount: { currency, issuer: issuer.address, value: limit }, Flags });

export const pay = (from, to, currency, issuer, value) =>
  submit(from, { TransactionType: 'Payment', Destination: to, Amount: { currency, issuer, value } });

// The ledger's view of an account's line: { balance, limit } from the holder's side, or undefined.
export const line = async (address, issuer, currency) =>
  (await request({ command: 'account_lines', account: address, peer: issuer })).lines.find((l) => l.currency === currency);

// First start, the local ledger chosen and the funded `wallet` imported from its seed; ends on home.
export async function openWallet(page, wallet, name = 'Trader') {
  await firstStart(page);
  await useLocalServer(page);
  await importSeed(page, wallet.seed, name);
  await page.getByText('Features').waitFor();
}

// On the confirm page: the swipe; waits for the complete page and returns its status (the engine
// result), then goes back home.
export async function confirm(page) {
  await page.waitForURL('**/transaction/confirm');
  await swipe(page);
  await page.waitForURL('**/transaction/complete');
  const status = (await page.locator('.complete-page--status-block-content-header').textContent()).trim();
  await page.getByRole('button', { name: 'Back to' }).click();
  await page.waitForURL(`${APP}/`);
  return status;
}
