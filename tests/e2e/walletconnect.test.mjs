import assert from 'node:assert/strict';
import { test } from 'node:test';
import { GENESIS, createWallet, firstStart, fund, go, newPage, setup, swipe, useLocalServer, xrpBalance } from './helpers.mjs';
import { connect, createPairing, outcome, pasteCode, reown, startSign } from './dapp.mjs';

setup();

test('walletconnect: paired from Scan, approved, listed; no xrpl refused; a payment signed and submitted, one cancelled; disconnected; all dropped', { timeout: 300000 }, async (t) => {
  const page = await newPage(t);
  page.on('dialog', (d) => d.accept());
  await firstStart(page);
  await useLocalServer(page);
  const address = await createWallet(page, 'Main');
  assert.equal(await fund(address, '100'), 'tesSUCCESS');

  const shop = await connect(page, 'Shop dApp');
  const session = await reown(page, 'WaitForSession', shop.topic);
  assert.equal(session.error, null);
  assert.deepEqual(session.result.namespaces.xrpl.accounts, [`xrpl:1:${address}`]);
  await go(page, '/settings/security');
  await page.getByRole('link', { name: 'Wallet connect' }).click();
  await page.locator('.box', { hasText: 'Shop dApp' }).getByText(address).waitFor();

  const other = await createPairing(page, { eip155: { chains: ['eip155:1'], methods: ['eth_sign'], events: [] } }, 'Other dApp');
  await go(page, '/scan');
  await pasteCode(page, other.uri);
  assert.equal((await reown(page, 'WaitForSession', other.topic)).error, 'Must contain xrpl network Namespace.');

  const payment = { TransactionType: 'Payment', Account: address, Destination: GENESIS.address, Amount: '5000000' };
  await startSign(page, 'paid', shop.topic, payment);
  await page.waitForURL('**/transaction/confirm');
  await page.locator('.box', { hasText: GENESIS.address }).waitFor();
  await swipe(page);
  const paid = await outcome(page, 'paid');
  assert.equal(paid.error, null);
  assert.equal(paid.result.tx_json.Destination, GENESIS.address);
  assert.ok(Number(await xrpBalance(address)) < 95, 'the payment and its fee left the account');

  await startSign(page, 'cancelled', shop.topic, payment);
  await page.waitForURL('**/transaction/confirm');
  await page.getByRole('button', { name: 'Back' }).click();
  assert.equal((await outcome(page, 'cancelled')).error, 'Cancelled by user');

  const game = await connect(page, 'Game dApp');
  assert.equal((await reown(page, 'WaitForSession', game.topic)).error, null);
  await go(page, '/settings/security/wallet-connect');
  await page.locator('.box', { hasText: 'Shop dApp' }).locator('.icon-delete').click();
  await page.locator('.box', { hasText: 'Shop dApp' }).waitFor({ state: 'detached' });
  await page.locator('.box', { hasText: 'Game dApp' }).waitFor();
  assert.match((await reown(page, 'SignTransaction', shop.topic, payment)).error, /No wallet|Session/);

  await page.getByRole('button', { name: 'Drop all' }).click();
  await page.locator('.box', { hasText: 'Game dApp' }).waitFor({ state: 'detached' });
  assert.match((await reown(page, 'SignTransaction', game.topic, payment)).error, /No wallet|Session/);
});
