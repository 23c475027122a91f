import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { field, go, newPage, request, setup, submit, type } from './helpers.mjs';
import { account, confirm, issue, openWallet } from './trade.mjs';

setup();

const offers = async (address) => (await request({ command: 'account_objects', account: address, type: 'offer' })).account_objects;

test('offers: one placed on the account is listed, edited, filled in part by a crossing offer, and cancelled; a sell edited', async (t) => {
  // An issuer of its own, so that no other test's offers stand in the book.
  const issuer = xrpl.Wallet.generate();
  const holder = await account();
  const taker = await account();
  await issue(issuer, 'USD', [holder, taker]);
  await submit(issuer, { TransactionType: 'Payment', Destination: holder.address, Amount: { currency: 'USD', issuer: issuer.address, value: '100' } });
  // 30 USD offered for 10 XRP: a buy at 3 USD per XRP.
  const USD = (value) => ({ currency: 'USD', issuer: issuer.address, value });
  assert.equal(await submit(holder, { TransactionType: 'OfferCreate', TakerGets: USD('30'), TakerPays: xrpl.xrpToDrops('10') }), 'tesSUCCESS');
  const page = await newPage(t);
  await openWallet(page, holder);

  await go(page, '/offers');
  const offer = page.locator('.box', { has: page.getByRole('button', { name: 'Cancel' }) });
  await offer.filter({ hasText: '30 USD' }).waitFor();
  await offer.getByRole('button', { name: 'Edit' }).click();
  const popup = page.locator('.popup:visible');
  // A zero price leaves the derived total empty, as no price does.
  const price = await field(popup, 'Price').inputValue();
  await type(field(popup, 'Price'), '0');
  await type(field(popup, 'Volume'), '9');
  assert.equal(await field(popup, 'Total').inputValue(), '');
  await type(field(popup, 'Price'), price);
  // Typed key by key, the volume stays as typed and the total follows it.
  const keyByKey = async (label, value) => { await field(popup, label).fill(''); await field(popup, label).pressSequentially(value); };
  await keyByKey('Volume', '18');
  assert.deepEqual([await field(popup, 'Volume').inputValue(), await field(popup, 'Total').inputValue()], ['18', '6']);
  assert.match(await popup.locator('.separated-detail-box').textContent(), /To spend\s*18 USD\s*To receive\s*6 XRP/);
  await popup.locator('.popup-footer button').click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  const [edited] = await offers(holder.address);
  assert.deepEqual([edited.TakerGets.value, edited.TakerPays], ['18', xrpl.xrpToDrops('6')]);

  await go(page, '/offers');
  await offer.filter({ hasText: '18 USD' }).waitFor();
  // The taker buys 6 USD at the offer's rate; the rest stays listed.
  assert.equal(await submit(taker, { TransactionType: 'OfferCreate', TakerGets: xrpl.xrpToDrops('2'), TakerPays: USD('6') }), 'tesSUCCESS');
  await offer.filter({ hasText: '12 USD' }).waitFor();
  await offer.getByRole('button', { name: 'Cancel' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.deepEqual(await offers(holder.address), []);
  await go(page, '/offers');
  await page.getByText('No offers').waitFor();

  // A sell of 10 USD at 3 XRP each: its total, typed key by key, stays as typed.
  assert.equal(await submit(holder, { TransactionType: 'OfferCreate', Flags: xrpl.OfferCreateFlags.tfSell, TakerGets: USD('10'), TakerPays: xrpl.xrpToDrops('30') }), 'tesSUCCESS');
  await go(page, '/offers');
  await offer.filter({ hasText: '10 USD' }).getByRole('button', { name: 'Edit' }).click();
  await keyByKey('Total', '12');
  assert.deepEqual([await field(popup, 'Volume').inputValue(), await field(popup, 'Total').inputValue()], ['4', '12']);
  await popup.locator('.popup-footer button').click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  const [sell] = await offers(holder.address);
  assert.deepEqual([sell.TakerGets.value, sell.TakerPays], ['4', xrpl.xrpToDrops('12')]);
});
