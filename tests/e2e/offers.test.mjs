import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { field, go, newPage, request, setup, submit, type } from './helpers.mjs';
import { account, confirm, issue, openWallet } from './trade.mjs';

setup();

const offers = async (address) => (await request({ command: 'account_objects', account: address, type: 'offer' })).account_objects;

test('offers: one placed on the account is listed, edited, filled in part by a crossing offer, and cancelled', async (t) => {
  // An issuer of its own, so that no other test's offers stand in the book.
  const issuer = xrpl.Wallet.generate();
  const holder = await account();
  const taker = await account();
  await issue(issuer, 'USD', [holder, taker]);
  await submit(issuer, { TransactionType: 'Payment', Destination: holder.address, Amount: { currency: 'USD', issuer: issuer.address, value: '100' } });
  // 10 USD offered for 20 XRP.
  const USD = (value) => ({ currency: 'USD', issuer: issuer.address, value });
  assert.equal(await submit(holder, { TransactionType: 'OfferCreate', TakerGets: USD('10'), TakerPays: xrpl.xrpToDrops('20') }), 'tesSUCCESS');
  const page = await newPage(t);
  await openWallet(page, holder);

  await go(page, '/offers');
  const offer = page.locator('.box', { has: page.getByRole('button', { name: 'Cancel' }) });
  await offer.filter({ hasText: '20 XRP/USD' }).filter({ hasText: '10 USD' }).waitFor();
  await offer.getByRole('button', { name: 'Edit' }).click();
  const popup = page.locator('.popup:visible');
  // A zero price leaves the derived total empty, as no price does.
  const price = await field(popup, 'Price').inputValue();
  await type(field(popup, 'Price'), '0');
  await type(field(popup, 'Volume'), '9');
  assert.equal(await field(popup, 'Total').inputValue(), '');
  await type(field(popup, 'Price'), price);
  await type(field(popup, 'Volume'), '8');
  await popup.locator('.popup-footer button').click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  const [edited] = await offers(holder.address);
  assert.deepEqual([edited.TakerGets.value, edited.TakerPays], ['8', xrpl.xrpToDrops('16')]);

  await go(page, '/offers');
  await offer.filter({ hasText: '8 USD' }).waitFor();
  // The taker buys 4 USD at the offer's rate; the rest stays listed.
  assert.equal(await submit(taker, { TransactionType: 'OfferCreate', TakerGets: xrpl.xrpToDrops('8'), TakerPays: USD('4') }), 'tesSUCCESS');
  await offer.filter({ hasText: '4 USD' }).waitFor();
  await offer.getByRole('button', { name: 'Cancel' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.deepEqual(await offers(holder.address), []);
  await go(page, '/offers');
  await page.getByText('No offers').waitFor();
});
