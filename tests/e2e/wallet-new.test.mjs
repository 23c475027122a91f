import assert from 'node:assert/strict';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { APP, choose, field, firstStart, newPage, setup, type, useLocalServer } from './helpers.mjs';

setup();

test('new wallet: generated, its seed shown, the wizard (algorithm, folder, name) creates it, home shows it not activated', async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);

  await page.getByRole('link', { name: 'Create an account' }).click();
  const seed = await page.locator('input.form-control').inputValue();
  assert.match(seed, /^s\w{20,}$/);
  await page.getByRole('button', { name: 'Next' }).click();

  await page.waitForURL('**/settings/wallets/wizard?**');
  await choose(page, 'Algorithm', 'secp256k1');
  const address = xrpl.Wallet.fromSeed(seed, { algorithm: 'ecdsa-secp256k1' }).classicAddress;
  await page.waitForFunction((a) => [...document.querySelectorAll('input')].some((i) => i.value === a), address);
  await choose(page, 'Folder', 'Primary');
  await type(field(page, 'short info'), 'Savings');
  await page.getByRole('button', { name: 'Create' }).click();

  await page.waitForURL(`${APP}/`);
  await page.getByText('Your account is not activated').waitFor();
  await page.locator('h3', { hasText: 'Savings' }).waitFor();
  await page.getByText(address.slice(0, 8)).first().waitFor();
  await page.locator('a[href="wallets/all"]').click();
  await page.locator('.accordion-item', { hasText: 'Primary' }).getByText('Savings').waitFor();
});
