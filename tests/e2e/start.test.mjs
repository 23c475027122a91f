import assert from 'node:assert/strict';
import { test } from 'node:test';
import { APP, BOOT, PASSCODE, acceptRules, enterPasscode, newPage, setup } from './helpers.mjs';

setup();

test('first start: progress, rules accepted, passcode set twice with a mismatch refused, wallet page reached', async (t) => {
  const page = await newPage(t);
  await page.addInitScript(() => new MutationObserver(() => {
    window.progressShown ||= !!document.querySelector('.initialization-container-inner .v2-progress-bar');
  }).observe(document, { childList: true, subtree: true }));
  await page.goto(APP);
  await page.waitForURL('**/rules', BOOT);
  assert.ok(await page.evaluate(() => window.progressShown), 'the start shows its progress');
  await page.locator('#checkboxLastRuleUnderstend').check();
  assert.ok(await page.getByRole('button', { name: 'Next' }).isDisabled(), 'Next needs the terms ticked too');
  await acceptRules(page);

  await page.waitForURL('**/init/set-password');
  await enterPasscode(page, PASSCODE);
  await page.getByText('Please confirm your passcode').waitFor();
  await enterPasscode(page, '000000');
  await page.locator('.passcode-frame-error:visible').waitFor();
  assert.match(page.url(), /\/init\/set-password$/);
  await enterPasscode(page, PASSCODE);

  await page.waitForURL('**/settings/wallets/new');
  await page.getByText('How are you going to add new wallet?').waitFor();
});
