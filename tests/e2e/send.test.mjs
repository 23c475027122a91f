import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { createWallet, dropdown, field, firstStart, fund, newPage, request, setup, signIn, swipe, type, useLocalServer, xrpBalance } from './helpers.mjs';

setup();

async function destination(page, text) {
  await dropdown(page, 'To').locator('.btn-dropdown').click();
  await type(page.locator('.popup:visible input[type=text]'), text);
  await page.locator('.popup:visible .dropdown-list-item').first().click();
}

test('send XRP: destination tag (a negative one dropped) and memo, confirmed and completed; balances follow; invalid and unknown destinations refused', async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);
  const address = await createWallet(page, 'Main');
  await fund(address, '200');
  const to = xrpl.Wallet.generate().address;
  await fund(to, '50');
  // The wallet's key text is stored encrypted, and signing after a sign-in opens it.
  assert.match(await page.evaluate(() => JSON.parse(localStorage.repo_Wallet)[0].KeyValue), /^enc:/);
  await page.reload();
  await signIn(page);

  await page.getByRole('link', { name: 'Send' }).click();
  await page.waitForURL('**/wallets/send');
  await destination(page, 'rNotAnAddress');
  await page.getByText('Account not valid').waitFor();
  await destination(page, xrpl.Wallet.generate().address);
  await page.getByText('Account not activated').waitFor();

  await destination(page, to);
  await page.locator('input.amount-input').fill('25');
  // A negative tag typed over one is no tag (not the one before): the box is emptied.
  const tag = field(page, 'Destination tag');
  await type(tag, '77');
  await type(tag, '-5');
  await page.waitForFunction((el) => el.value === '', await tag.elementHandle());
  await type(tag, '77');
  await field(page, 'Memo').click();
  await type(page.locator('.popup:visible textarea'), 'rent');
  await page.locator('.popup:visible .icon-close').click();
  await page.getByRole('button', { name: 'Next' }).click();

  await page.waitForURL('**/transaction/confirm');
  await page.getByText('Review transaction').waitFor();
  await swipe(page);
  await page.waitForURL('**/transaction/complete');
  await page.locator('.complete-page--status-block-content-header').waitFor();

  const [tx] = (await request({ command: 'account_tx', account: address, limit: 1 })).transactions;
  const sent = tx.tx_json ?? tx.tx;
  assert.equal(tx.meta.TransactionResult, 'tesSUCCESS');
  assert.deepEqual([sent.Destination, sent.DestinationTag, sent.DeliverMax ?? sent.Amount], [to, 77, '25000000']);
  assert.equal(xrpl.convertHexToString(sent.Memos[0].Memo.MemoData), 'rent');
  assert.equal(await xrpBalance(to), 75);
  // The wallet's own payments go with the fee xrpl.js fills in (the confirm page offers a fee only to dApps).
  const left = 200e6 - 25e6 - Number(sent.Fee);
  assert.equal(await xrpBalance(address), left / 1e6);
  await page.getByRole('button', { name: 'Back to' }).click();
  await page.locator('span.font-16', { hasText: String((left - 10e6) / 1e6) }).waitFor();
});
