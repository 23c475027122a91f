import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { ISSUERS, newPage, setup, submit } from './helpers.mjs';
import { account, issue, openWallet, pay, trust } from './trade.mjs';

setup();

test('portfolio: tokens with balances, searched; a token\'s overview, offers and catalogue info', async (t) => {
  const { sunrise, coinhold } = ISSUERS;
  const holder = await account();
  await issue(sunrise, 'USD', [holder], '100');
  await issue(coinhold, 'BTC', [holder], '2');
  assert.equal(await submit(holder, { TransactionType: 'OfferCreate', TakerGets: { currency: 'BTC', issuer: coinhold.address, value: '1' }, TakerPays: xrpl.xrpToDrops('50') }), 'tesSUCCESS');
  const page = await newPage(t);
  await openWallet(page, holder);

  await page.getByRole('link', { name: 'Portfolio' }).click();
  const usd = page.locator(`a[href="portfolio/${sunrise.address}-USD"]`);
  const btc = page.locator(`a[href="portfolio/${coinhold.address}-BTC"]`);
  await usd.filter({ hasText: /100$/ }).waitFor();
  await btc.filter({ hasText: /2$/ }).waitFor();
  // A line set and then dropped on the ledger while the list is open comes and goes without a reload.
  const eur = page.locator(`a[href="portfolio/${sunrise.address}-EUR"]`);
  assert.equal(await trust(holder, sunrise, 'EUR', '10'), 'tesSUCCESS');
  await eur.waitFor();
  assert.equal(await trust(holder, sunrise, 'EUR', '0', xrpl.TrustSetFlags.tfSetNoRipple), 'tesSUCCESS');
  await eur.waitFor({ state: 'detached' });
  await page.getByRole('button', { name: 'Search' }).click();
  await page.locator('.page-header-search').fill('btc');
  await usd.waitFor({ state: 'detached' });
  await btc.click();

  await page.waitForURL(`**/portfolio/${coinhold.address}-BTC`);
  const tab = page.locator('.tab-content');
  await tab.locator('div', { hasText: /^Available balance/ }).filter({ hasText: '2' }).first().waitFor();
  await page.getByRole('button', { name: 'Offers' }).click();
  await tab.locator('.box', { hasText: '50 XRP/BTC' }).filter({ hasText: '1 BTC' }).waitFor();
  await page.getByRole('button', { name: 'Token info' }).click();
  for (const [name, value] of [['Holders', '177'], ['Trustlines', '219'], ['KYC', 'False']]) {
    await tab.locator('.separated-detail-box > div', { has: page.locator('.flex-fill', { hasText: new RegExp(`^${name}$`) }) }).filter({ hasText: value }).waitFor();
  }
});
