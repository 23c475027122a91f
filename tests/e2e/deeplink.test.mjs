import assert from 'node:assert/strict';
import crypto from 'node:crypto';
import { test } from 'node:test';
import { APP, BOOT, PASSCODE, createWallet, enterPasscode, firstStart, newPage, setup, swipe } from './helpers.mjs';
import { METADATA, XRPL, reown } from './dapp.mjs';

setup();

test('deep link: the app opened with a wc: link asks for sign-in, then pairs with the dApp', { timeout: 240000 }, async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  const address = await createWallet(page, 'Main');

  // The dApp's link, made before the app opens it; the dApp then waits on its topic.
  const [topic, key] = [crypto.randomBytes(32).toString('hex'), crypto.randomBytes(32).toString('hex')];
  const link = `wc:${topic}@2?relay-protocol=irn&symKey=${key}&expiryTimestamp=${Math.floor(Date.now() / 1000) + 300}`;
  await page.goto(`${APP}/?uri=${encodeURIComponent(link)}`);
  await page.waitForURL(/\/sign-in/, BOOT);
  await reown(page, 'CreatePairingOn', topic, key, XRPL, {}, { ...METADATA, name: 'Linked dApp' });

  await enterPasscode(page, PASSCODE);
  await page.waitForURL('**/transaction/confirm');
  await page.locator('.confirm-page--service-header-name', { hasText: 'Linked dApp' }).waitFor();
  await swipe(page);
  const session = await reown(page, 'WaitForSession', topic);
  assert.equal(session.error, null);
  assert.deepEqual(session.result.namespaces.xrpl.accounts, [`xrpl:1:${address}`]);
});
