import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { ISSUERS, newPage, setup, submit } from './helpers.mjs';
import { account, issue, openWallet, pay } from './trade.mjs';

setup();

test('history: payments, trust lines and offers listed by day, searched, and an event\'s details', async (t) => {
  const { sunrise } = ISSUERS;
  const holder = await account();
  await issue(sunrise, 'USD', [holder], '25');
  await submit(holder, { TransactionType: 'OfferCreate', TakerGets: { currency: 'USD', issuer: sunrise.address, value: '5' }, TakerPays: xrpl.xrpToDrops('10') });
  const page = await newPage(t);
  await openWallet(page, holder);

  await page.getByRole('link', { name: 'Events' }).click();
  await page.waitForURL('**/events');
  const today = page.locator('h2', { hasText: 'Today' });
  await today.waitFor();
  const rows = page.locator('a.box[href^="events/"]');
  for (const type of ['Payment Received', 'Set Trustline', 'Offer Created']) await rows.filter({ hasText: type }).first().waitFor();
  assert.equal(await rows.filter({ hasText: 'Payment Received' }).count(), 2);
  await rows.filter({ hasText: 'Offer Created' }).filter({ hasText: '-5 USD' }).filter({ hasText: '10 XRP' }).waitFor();

  await page.getByRole('button', { name: 'Search' }).click();
  await page.locator('.page-header-search').fill('offer');
  await rows.filter({ hasText: 'Payment' }).first().waitFor({ state: 'detached' });
  assert.equal(await rows.count(), 1);
  await rows.first().click();

  await page.waitForURL(/\/events\/r\w+\/[0-9A-F]{64}$/);
  await page.getByText('Event details').first().waitFor();
  await page.locator('.box', { hasText: holder.address }).first().waitFor();
});
