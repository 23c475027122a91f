import assert from 'node:assert/strict';
import { test } from 'node:test';
import { APP, BOOT, newPage, setup } from './helpers.mjs';

setup();

test('start-up failure: unreadable stored app info stops the start; the error view shows the log and copies it', async (t) => {
  const page = await newPage(t);
  // The first migration reads the app info (_sys) to tell an old install from a new one.
  await page.addInitScript(() => localStorage.getItem('__migration_ver') || localStorage.setItem('_sys', '{"Version":'));
  await page.goto(APP);
  await page.getByText('The update failed').waitFor(BOOT);
  const log = page.locator('.box .text-secondary');
  await log.getByText('M_2025_08_26_0900_Init').first().waitFor();
  assert.match(await log.innerText(), /GetAppInfoAsync/);
  // The log box stays inside the app's column at a phone's width.
  const box = await page.locator('.box').boundingBox();
  assert.ok(box.x >= 0 && box.x + box.width <= 430, JSON.stringify(box));

  await page.getByRole('button', { name: 'Copy log' }).click();
  const copied = () => page.evaluate(() => navigator.clipboard.readText());
  for (let i = 0; i < 50 && !(await copied()); i++) await page.waitForTimeout(100);
  assert.match(await copied(), /M_2025_08_26_0900_Init[^]*GetAppInfoAsync/);
});
