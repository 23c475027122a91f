import assert from 'node:assert/strict';
import { test } from 'node:test';
import { field, go, newPage, request, setup, type } from './helpers.mjs';
import { account, confirm, openWallet } from './trade.mjs';

setup();

const tickets = async (address) =>
  (await request({ command: 'account_objects', account: address, type: 'ticket' })).account_objects.map((o) => o.TicketSequence);

test('tickets: three created, listed, one removed', async (t) => {
  const holder = await account();
  const page = await newPage(t);
  await openWallet(page, holder);

  await go(page, '/tickets');
  await page.getByText('No tickets').waitFor();
  await page.getByRole('button', { name: 'Create tickets' }).click();
  const popup = page.locator('.popup:visible');
  await type(field(popup, 'Count'), '3');
  await popup.getByRole('button', { name: 'Create' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  const created = await tickets(holder.address);
  assert.equal(created.length, 3);

  await go(page, '/tickets');
  const rows = page.locator('.box', { hasText: 'Ticket sequence' });
  for (const n of created) await rows.filter({ hasText: String(n) }).waitFor();
  await rows.filter({ hasText: String(created[0]) }).getByRole('button', { name: 'Remove' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');
  assert.deepEqual((await tickets(holder.address)).sort(), created.slice(1).sort());
  await go(page, '/tickets');
  await rows.nth(1).waitFor();
  assert.equal(await rows.count(), 2);
  assert.equal(await rows.filter({ hasText: String(created[0]) }).count(), 0);
});
