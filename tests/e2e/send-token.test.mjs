import assert from 'node:assert/strict';
import { test } from 'node:test';
import { ISSUERS, dropdown, go, newPage, setup, type } from './helpers.mjs';
import { account, confirm, issue, line, openWallet, pay } from './trade.mjs';

setup();

test('send a token: the issuer pays the holder, the holder sends some to another holder (a wallet without the line refused); balances as the ledger says', async (t) => {
  const { sunrise } = ISSUERS;
  const holder = await account();
  const other = await account();
  const stranger = await account();
  await issue(sunrise, 'EUR', [holder, other]);
  assert.equal(await pay(sunrise, holder.address, 'EUR', sunrise.address, '100'), 'tesSUCCESS');
  const page = await newPage(t);
  await openWallet(page, holder);

  // Opened for a scanned address, then another wallet picked: the trust line checked is the picked one's.
  const to = async (address) => {
    await dropdown(page, 'To').locator('.btn-dropdown').click();
    await type(page.locator('.popup:visible input[type=text]'), address);
    await page.locator('.popup:visible .dropdown-list-item').first().click();
  };
  await go(page, `/wallets/send?qr=${other.address}`);
  await page.locator('.btn-dropdown', { hasText: 'Available:' }).click();
  await page.locator('.popup:visible .dropdown-list-item', { hasText: 'EUR' }).click();
  await page.locator('.btn-dropdown', { hasText: 'Available: 100' }).waitFor();
  await to(stranger.address);
  const noLine = page.getByText('Destination does not have a TrustLine');
  await noLine.waitFor();
  await to(other.address);
  await noLine.waitFor({ state: 'detached' });
  await page.locator('input.amount-input').fill('30');
  await page.getByRole('button', { name: 'Next' }).click();
  assert.equal(await confirm(page), 'tesSUCCESS');

  assert.equal((await line(holder.address, sunrise.address, 'EUR')).balance, '70');
  assert.equal((await line(other.address, sunrise.address, 'EUR')).balance, '30');
  await page.getByRole('link', { name: 'Portfolio' }).click();
  await page.locator('a[href$="-EUR"]', { hasText: /70$/ }).waitFor();
});
