import assert from 'node:assert/strict';
import crypto from 'node:crypto';
import { test } from 'node:test';
import xrpl from 'xrpl';
import { GENESIS, createInWizard, enterSeed, field, firstStart, fund, newPage, setup, toAddWallet, type, useLocalServer } from './helpers.mjs';

setup();

const MNEMONIC = 'abandon abandon abandon abandon abandon abandon abandon abandon abandon abandon abandon about';

// Eight rows of secret numbers for 16 bytes: five digits of two bytes, then the row's check digit.
function secretNumbers(entropy) {
  return [...Array(8).keys()].map((i) => {
    const value = entropy.readUInt16BE(i * 2);
    return String(value).padStart(5, '0') + ((value * (i * 2 + 1)) % 9);
  });
}

test('import wallets: family seed (a bad one refused), secret numbers (after a look at the mnemonic step), mnemonic (default and alternative path), read-only address', async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await useLocalServer(page);

  await enterSeed(page, 'sNotAValidSeed');
  await page.locator('.snackbar-item', { hasText: 'Something went wrong' }).waitFor();
  await type(page.getByPlaceholder('sXXX1234XXXX'), GENESIS.seed);
  await page.getByRole('button', { name: 'Next' }).click();
  await page.waitForURL('**/settings/wallets/wizard?**');
  assert.equal(await field(page, 'Wallet number').inputValue(), GENESIS.address);
  await createInWizard(page, 'Genesis');

  const rows = secretNumbers(crypto.randomBytes(16));
  await toAddWallet(page);
  await page.getByRole('link', { name: 'Import account' }).click();
  await page.locator('label[for=mnemonic]').click();
  await page.getByRole('button', { name: 'Next' }).click();
  await page.getByRole('button', { name: 'Back' }).first().click();
  await page.locator('label[for=secret-number]').click();
  await page.getByRole('button', { name: 'Next' }).click();
  await page.waitForFunction(() => document.querySelectorAll('.code-input').length === 8);
  const boxes = page.locator('.code-input input');
  for (const [i, digit] of [...rows.join('')].entries()) await boxes.nth(i).fill(digit);
  await page.getByRole('button', { name: 'Next' }).click();
  await page.waitForURL('**/settings/wallets/wizard?**');
  assert.equal(await field(page, 'Wallet number').inputValue(), xrpl.walletFromSecretNumbers(rows).address);
  await createInWizard(page, 'Numbers');

  await toAddWallet(page);
  await page.getByRole('link', { name: 'Import account' }).click();
  await page.locator('label[for=mnemonic]').click();
  await page.getByRole('button', { name: 'Next' }).click();
  const words = page.locator('.input-group input');
  for (const [i, word] of MNEMONIC.split(' ').entries()) await type(words.nth(i), word);
  await page.getByRole('button', { name: 'Next' }).click();
  await page.waitForURL('**/settings/wallets/wizard?**');
  assert.equal(await field(page, 'Wallet number').inputValue(), xrpl.Wallet.fromMnemonic(MNEMONIC, { mnemonicEncoding: 'bip39' }).address);
  await createInWizard(page, 'Words');

  await toAddWallet(page);
  await page.getByRole('link', { name: 'Import account' }).click();
  await page.locator('label[for=mnemonic]').click();
  await page.getByRole('button', { name: 'Next' }).click();
  for (const [i, word] of MNEMONIC.split(' ').entries()) await type(words.nth(i), word);
  await page.locator('label', { hasText: 'Alternative derivation path' }).locator('input').check();
  await type(page.getByPlaceholder('Mnemonic passphrase'), "0'/0/1");
  await page.getByRole('button', { name: 'Next' }).click();
  await page.waitForURL('**/settings/wallets/wizard?**');
  const path = "m/44'/144'/0'/0/1";
  assert.equal(await field(page, 'Wallet number').inputValue(), xrpl.Wallet.fromMnemonic(MNEMONIC, { mnemonicEncoding: 'bip39', derivationPath: path }).address);
  await createInWizard(page, 'Words on a path');

  const watched = xrpl.Wallet.generate().address;
  await fund(watched, '50');
  await toAddWallet(page);
  await page.getByRole('link', { name: 'Read only account' }).click();
  await type(field(page, 'Wallet number'), watched);
  await createInWizard(page, 'Watched');
  await page.getByText('read only').waitFor();
  await page.locator('h1 sup', { hasText: '(5)' }).waitFor();
});
