import assert from 'node:assert/strict';
import { test } from 'node:test';
import { LEDGER, firstStart, go, newPage, setup, useLocalServer } from './helpers.mjs';

setup();

test('servers: the local ledger added, chosen and connected; a server edited', async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);

  await go(page, '/settings/servers');
  assert.ok(await page.locator('#ws1270016006').isChecked(), 'the local ledger is the current server');

  // The list links to no edit page; the wizard edits a server by its id.
  const servers = JSON.parse(await page.evaluate(() => localStorage.getItem('repo_Server')));
  const id = servers.find((s) => s.Host === LEDGER).Id;
  await go(page, `/settings/servers/wizard/${id}`);
  const host = page.locator('input.form-control');
  assert.equal(await host.inputValue(), LEDGER);
  await host.fill('ws://localhost:6006');
  await host.blur();
  await page.getByRole('button', { name: 'Back' }).click();
  await page.waitForURL('**/settings/servers');
  await page.locator('label', { hasText: 'ws://localhost:6006' }).waitFor();
  assert.equal(await page.locator('label', { hasText: LEDGER }).count(), 0);
});
