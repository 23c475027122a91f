import assert from 'node:assert/strict';
import { test } from 'node:test';
import { createWallet, firstStart, fund, newPage, setup, useLocalServer } from './helpers.mjs';

setup();

test('home: balance and activation from the ledger after funding, hide balance, request popup with QR code and address copy', async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);
  const address = await createWallet(page, 'Main');
  await page.getByText('Your account is not activated').waitFor();

  // 120 XRP funded, 10 of them the reserve: the balance and the activation follow at once.
  assert.equal(await fund(address, '120'), 'tesSUCCESS');
  await page.locator('span.font-16', { hasText: /^110$/ }).waitFor();
  await page.getByText('Locked 10 XRP').waitFor();
  await page.getByText('Your account is not activated').waitFor({ state: 'detached' });
  await page.getByText('Features').waitFor();
  await page.locator('a[href="wallets/send"]').waitFor();

  await page.getByRole('link', { name: 'Request' }).click();
  const popup = page.locator('.popup:visible');
  await popup.locator('img[src^="data:image/png;base64,"]').waitFor();
  await popup.getByRole('button', { name: address }).click();
  assert.equal(await page.evaluate(() => navigator.clipboard.readText()), address);
  await popup.locator('.icon-close').click();

  await page.getByRole('link', { name: 'Settings' }).click();
  await page.locator('label', { hasText: 'Hide balance' }).locator('input').check();
  await page.getByRole('link', { name: 'Wallet' }).click();
  await page.locator('span.font-16', { hasText: /^\*{5}$/ }).waitFor();
});
