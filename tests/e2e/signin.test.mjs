import assert from 'node:assert/strict';
import { test } from 'node:test';
import { BOOT, PASSCODE, enterPasscode, firstStart, go, newPage, setup, signIn } from './helpers.mjs';

setup();

// The page hidden, then shown again after `ms`, as when the user leaves the tab and comes back.
async function leaveTab(page, ms) {
  const show = (hidden) => page.evaluate((h) => {
    Object.defineProperty(document, 'hidden', { configurable: true, get: () => h });
    document.dispatchEvent(new Event('visibilitychange'));
  }, hidden);
  await show(true);
  await page.waitForTimeout(ms);
  await show(false);
}

test('sign in: a wrong passcode refused, the right one lets in; passcode changed; auto-lock kept and locking', async (t) => {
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

  // Immediately: back on the tab, the passcode is asked and lets the user back in.
  await page.locator('label[for=lock-0]').click();
  await page.waitForTimeout(500);
  await leaveTab(page, 500);
  await signIn(page, changed);
  await page.waitForURL('**/settings/security/auto-lock');

  // 1 minute: a short leave does not lock.
  await page.locator('label[for=lock-60]').click();
  await page.waitForTimeout(500);
  await leaveTab(page, 1000);
  await page.waitForTimeout(2000);
  assert.ok(await page.locator('#lock-60').isChecked({ timeout: 1000 }));
  assert.ok(page.url().endsWith('/settings/security/auto-lock'));
});
