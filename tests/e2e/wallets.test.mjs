import assert from 'node:assert/strict';
import { test } from 'node:test';
import { APP, choose, createWallet, field, firstStart, newPage, setup, toAddWallet, type, useLocalServer } from './helpers.mjs';

setup();

const count = (page, name, n) => folder(page, name).locator('.accordion-button', { hasText: `(${n})` }).waitFor();
const folder = (page, name) => page.locator('.accordion-item', { has: page.locator('.accordion-button', { hasText: new RegExp(`^${name}\\s`) }) });

async function open(page, name) {
  const button = folder(page, name).locator('.accordion-button');
  if ((await button.getAttribute('class')).includes('collapsed')) await button.click();
  return folder(page, name);
}

test('wallets and folders: listed by folder, current switched; a folder added, renamed, deleted; a wallet renamed, moved, removed', async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);
  await createWallet(page, 'First');
  await toAddWallet(page);
  await createWallet(page, 'Second');

  await page.locator('a[href="wallets/all"]').click();
  await count(page, 'Default', 2);
  await folder(page, 'Default').locator('label', { hasText: 'First' }).click();
  await page.waitForURL(`${APP}/`);
  await page.locator('h3', { hasText: 'First' }).waitFor();

  await page.getByRole('link', { name: 'Settings' }).click();
  await page.locator('a[href="/settings/account"]').click();
  await page.getByRole('link', { name: 'Add new folder' }).click();
  await type(field(page, 'Folder'), 'Travel');
  await page.getByRole('button', { name: 'Save and add folder' }).click();
  await (await open(page, 'Travel')).getByRole('link', { name: 'Edit folder' }).click();
  await type(field(page, 'Folder'), 'Trips');
  await page.getByRole('button', { name: 'Back' }).click();

  await (await open(page, 'Default')).locator('a', { hasText: 'Second' }).click();
  await type(field(page, 'Wallet name'), 'Spare');
  await choose(page, 'Folder', 'Trips');
  await page.getByRole('button', { name: 'Back' }).click();
  await (await open(page, 'Trips')).locator('a', { hasText: 'Spare' }).click();
  await page.getByRole('button', { name: 'Remove wallet' }).click();

  await count(page, 'Trips', 0);
  await count(page, 'Default', 1);
  assert.equal(await folder(page, 'Travel').count(), 0);
  await (await open(page, 'Trips')).getByRole('link', { name: 'Edit folder' }).click();
  await page.getByRole('button', { name: 'Remove folder' }).click();
  await folder(page, 'Default').waitFor();
  assert.equal(await folder(page, 'Trips').count(), 0);
});
