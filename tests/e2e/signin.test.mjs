import assert from 'node:assert/strict';
import { test } from 'node:test';
import { BOOT, PASSCODE, enterPasscode, firstStart, go, newPage, setup, signIn } from './helpers.mjs';

setup();

test('sign in: a wrong passcode refused, the right one lets in; passcode changed; auto-lock kept', async (t) => {
  const page = await newPage(t);
  await firstStart(page);

  await page.reload();
  await page.waitForURL(/\/sign-in/, BOOT);
  await enterPasscode(page, '000000');
  await page.locator('.passcode-frame-error').waitFor();
  await enterPasscode(page, PASSCODE);
  await page.waitForURL('**/settings/wallets/new');

  const changed = '246802';
  await go(page, '/settings/security');
  await page.getByRole('link', { name: 'Change password' }).click();
  await enterPasscode(page, PASSCODE);
  await page.getByText('Please set your passcode').waitFor();
  await enterPasscode(page, changed);
  await page.getByText('Please confirm your passcode').waitFor();
  await enterPasscode(page, changed);
  await page.locator('.snackbar-item', { hasText: 'Password was updated' }).waitFor();

  await go(page, '/settings/security/auto-lock');
  await page.locator('label[for=lock-300]').click();
  await page.reload();
  await signIn(page, changed);
  await page.waitForURL('**/settings/security/auto-lock');
  assert.ok(await page.locator('#lock-300').isChecked());
  assert.ok(!(await page.locator('#lock-0').isChecked()));
});
