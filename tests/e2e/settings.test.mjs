import assert from 'node:assert/strict';
import { test } from 'node:test';
import { BOOT, GENESIS, createWallet, firstStart, fund, go, newPage, request, setup, signIn, swipe, useLocalServer } from './helpers.mjs';
import { connect, outcome, reown, startSign } from './dapp.mjs';

setup();

const lastFee = async (address) => {
  const [last] = (await request({ command: 'account_tx', account: address, limit: 1 })).transactions;
  return (last.tx_json ?? last.tx).Fee;
};

test('settings: default fee kept and used on confirm; about, terms, privacy, disclaimer, FAQ and logs shown; erase all data', { timeout: 300000 }, async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);
  const address = await createWallet(page, 'Main');
  assert.equal(await fund(address, '50'), 'tesSUCCESS');

  await go(page, '/settings/general');
  await page.locator('.btn-dropdown', { hasText: 'Default fee' }).click();
  await page.locator('.dropdown-list-item:visible', { hasText: 'High' }).click();
  await page.reload();
  await signIn(page);
  await page.locator('.btn-dropdown', { hasText: 'Default fee' }).getByText('High').waitFor();

  // A dApp's payment leaves the fee to the wallet: confirm offers the default one and signs with it.
  const dapp = await connect(page, 'Shop dApp');
  await reown(page, 'WaitForSession', dapp.topic);
  await startSign(page, 'paid', dapp.topic, { TransactionType: 'Payment', Account: address, Destination: GENESIS.address, Amount: '1000000' });
  await page.waitForURL('**/transaction/confirm');
  await page.locator('.transaction-fee-row', { hasText: 'High' }).waitFor();
  await page.locator('.confirm-page--fee-button', { hasText: '0.0001 XRP' }).waitFor();
  await swipe(page);
  assert.equal((await outcome(page, 'paid')).result?.tx_json.Fee, '100');
  assert.equal(await lastFee(address), '100', 'the ledger has it with the high fee (100 drops)');

  await go(page, '/settings/general');
  await page.getByRole('link', { name: 'Session log' }).click();
  await page.getByText(/migration M_2025_08_26_0900_Init/).first().waitFor();
  for (const [link, text] of [['Terms and conditions', 'Purpose of the Document'], ['Privacy policy', 'Privacy Policy'],
    ['Disclaimer', 'General Information']]) {
    await go(page, '/settings');
    await page.getByRole('link', { name: link }).click();
    await page.getByText(text).first().waitFor();
  }
  await go(page, '/settings/about');
  await page.getByText('End User License Agreement').waitFor();
  await go(page, '/settings/faq');
  await page.getByText('answer 2').waitFor();
  await page.getByRole('button', { name: 'question 1' }).click();
  await page.getByText('answer 1').waitFor({ state: 'hidden' });

  page.on('dialog', (d) => d.accept());
  await go(page, '/settings/security');
  await page.getByRole('button', { name: 'Erase all data' }).click();
  await page.waitForFunction(() => localStorage.length === 0);
  await page.reload();
  await page.waitForURL('**/rules', BOOT);
});
