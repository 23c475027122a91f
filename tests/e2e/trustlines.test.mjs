import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { ISSUERS, field, go, newPage, setup, type } from './helpers.mjs';
import { account, confirm, issue, line, openWallet, pay, trust } from './trade.mjs';

setup();

test('trust lines: set to an issuer, limit edited, removal with a balance refused then done; one imported from the catalogue', async (t) => {
  const { sunrise, coinhold } = ISSUERS;
  const holder = await account();
  await issue(sunrise, 'USD');
  await issue(coinhold, 'ETH');
  const page = await newPage(t);
  await openWallet(page, holder);

  await go(page, '/trustlines');
  await page.getByRole('button', { name: 'Set new trustline' }).click();
  const popup = page.locator('.popup:visible');
  await type(field(popup, 'Limit'), '500');
  await type(field(popup, 'Issuer'), sunrise.address);
  await type(field(popup, 'Currency code'), 'USD');
  await popup.getByRole('button', { name: 'Set trustline' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.equal((await line(holder.address, sunrise.address, 'USD')).limit, '500');

  await go(page, '/trustlines');
  const usd = page.locator('.accordion-item', { hasText: sunrise.address.slice(0, 6) });
  // A line set and then dropped on the ledger while the list is open comes and goes without a reload.
  await usd.waitFor();
  const eur = page.locator('.accordion-item', { hasText: 'EUR' });
  assert.equal(await trust(holder, sunrise, 'EUR', '10'), 'tesSUCCESS');
  await eur.waitFor();
  assert.equal(await trust(holder, sunrise, 'EUR', '0', xrpl.TrustSetFlags.tfSetNoRipple), 'tesSUCCESS');
  await eur.waitFor({ state: 'detached' });
  await usd.locator('.accordion-button').click();
  await usd.getByRole('button', { name: 'Edit' }).click();
  await type(field(popup, 'Limit'), '800');
  await popup.getByRole('button', { name: 'Edit' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.equal((await line(holder.address, sunrise.address, 'USD')).limit, '800');

  // A line holding a balance is not removed; once paid back it is.
  assert.equal(await pay(sunrise, holder.address, 'USD', sunrise.address, '5'), 'tesSUCCESS');
  await go(page, '/trustlines');
  await usd.locator('.accordion-button').click();
  const balance = usd.locator('.accordion-button .text-end');
  await balance.filter({ hasText: /^5$/ }).waitFor();
  await usd.getByRole('button', { name: 'Remove' }).click();
  await page.locator('.snackbar-item', { hasText: 'Balance must be 0!' }).waitFor();
  assert.equal(await pay(holder, sunrise.address, 'USD', sunrise.address, '5'), 'tesSUCCESS');
  await balance.filter({ hasText: /^0$/ }).waitFor();
  page.once('dialog', (d) => d.accept().catch(() => {}));
  await usd.getByRole('button', { name: 'Remove' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.equal(await line(holder.address, sunrise.address, 'USD'), undefined);

  // The catalogue: a page of 20, the rest on scrolling, then searched; its amount becomes the limit.
  await go(page, '/trustlines');
  await page.getByRole('button', { name: 'Set new trustline' }).click();
  await popup.getByRole('link', { name: 'Import' }).click();
  await page.waitForURL('**/trustlines/import');
  const items = page.locator('.accordion-item');
  await items.nth(19).waitFor();
  await items.last().scrollIntoViewIfNeeded();
  await items.nth(21).waitFor();
  await page.getByRole('button', { name: 'Search' }).click();
  await page.locator('.page-header-search').fill('ETH');
  await page.waitForFunction(() => document.querySelectorAll('.accordion-item').length === 1);
  const eth = items.filter({ hasText: coinhold.address.slice(0, 6) }).filter({ has: page.getByText('ETH', { exact: true }) });
  await eth.locator('.accordion-button').click();
  await eth.getByRole('button', { name: 'Set trustline' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.equal((await line(holder.address, coinhold.address, 'ETH')).limit, '2000000');
});
