// Helpers of the token, offer, ticket and history tests: accounts made and funded on the local ledger,
// an issuer played through xrpl.js, a funded wallet opened in the app, and the confirm page's swipe.
import xrpl from 'xrpl';
import { APP, LEDGER, firstStart, fund, importSeed, submit, useLocalServer } from './helpers.mjs';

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
    await submit(holder, { TransactionType: 'TrustSet', LimitAmount: { currency, issuer: issuer.address, value: limit } });
    if (Number(amount) > 0) await pay(issuer, holder.address, currency, issuer.address, amount);
  }
}

export const pay = (from, to, currency, issuer, value) =>
  submit(from, { TransactionType: 'Payment', Destination: to, Amount: { currency, issuer, value } });

// The ledger's view of an account's line: { balance, limit } from the holder's side, or undefined.
export async function line(address, issuer, currency) {
  const client = new xrpl.Client(LEDGER);
  await client.connect();
  try {
    const { result } = await client.request({ command: 'account_lines', account: address, peer: issuer });
    return result.lines.find((l) => l.currency === currency);
  } finally {
    await client.disconnect();
  }
}

// First start, the local ledger chosen and the funded `wallet` imported from its seed; ends on home.
export async function openWallet(page, wallet, name = 'Trader') {
  await firstStart(page);
  await useLocalServer(page);
  await importSeed(page, wallet.seed, name);
  await page.getByText('Features').waitFor();
}

// On the confirm page: the swipe button dragged to its end; waits for the complete page and returns
// its status (the engine result), then goes back home.
export async function confirm(page) {
  await page.waitForURL('**/transaction/confirm');
  const handle = page.locator('.swipe-btn-touch-element');
  const track = page.locator('.swipe-btn-touch-container');
  await handle.waitFor();
  // The swipe script binds to the button once it is there.
  await page.waitForTimeout(300);
  const h = await handle.boundingBox();
  const t = await track.boundingBox();
  await page.mouse.move(h.x + h.width / 2, h.y + h.height / 2);
  await page.mouse.down();
  await page.mouse.move(t.x + t.width - h.width / 2, h.y + h.height / 2, { steps: 10 });
  await page.mouse.up();
  await page.waitForURL('**/transaction/complete');
  const status = (await page.locator('.complete-page--status-block-content-header').textContent()).trim();
  await page.getByRole('button', { name: 'Back to' }).click();
  await page.waitForURL(`${APP}/`);
  return status;
}
