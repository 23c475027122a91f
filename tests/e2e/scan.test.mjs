import assert from 'node:assert/strict';
import fs from 'node:fs';
import os from 'node:os';
import path from 'node:path';
import { test } from 'node:test';
import { chromium } from 'playwright-core';
import xrpl from 'xrpl';
import { GENESIS, createWallet, dropdown, firstStart, go, importSeed, newPage, setup } from './helpers.mjs';
import { pasteCode } from './dapp.mjs';

setup();

const W = 640, H = 480;
// A wallet whose request QR code the scanner's decoder (ZXing, in html5-qrcode) reads: it misses the finder
// patterns of about one code in fifteen, whatever their size in the frame, so a generated address would fail at random.
const MAIN = { seed: 'ssv7BoySF7EybpgX1QhJyowKidMJX', address: 'r4Twd4MDHgep5qhRavuD2ukfzD1mQRP3VC' };

// The request popup's QR code, drawn in the middle of a white camera frame; the frame's luma.
async function qrFrame(page) {
  await page.getByRole('link', { name: 'Request' }).click();
  const img = page.locator('.popup:visible img[src^="data:image/png;base64,"]');
  await img.waitFor();
  const luma = await img.evaluate((el, [w, h]) => {
    const canvas = Object.assign(document.createElement('canvas'), { width: w, height: h });
    const g = canvas.getContext('2d');
    g.fillStyle = '#fff';
    g.fillRect(0, 0, w, h);
    g.imageSmoothingEnabled = false;
    g.drawImage(el, (w - 360) / 2, (h - 360) / 2, 360, 360);
    const rgba = g.getImageData(0, 0, w, h).data;
    return Array.from({ length: w * h }, (_, i) => Math.round(0.299 * rgba[4 * i] + 0.587 * rgba[4 * i + 1] + 0.114 * rgba[4 * i + 2]));
  }, [W, H]);
  await page.locator('.popup:visible .icon-close').click();
  return Buffer.from(luma);
}

// A y4m video of that frame (grey: chroma at 128), which Chromium's fake camera plays in a loop.
function y4m(luma) {
  const file = path.join(fs.mkdtempSync(path.join(os.tmpdir(), 'wallet-camera-')), 'qr.y4m');
  const chroma = Buffer.alloc(W * H / 2, 128);
  fs.writeFileSync(file, Buffer.concat([Buffer.from(`YUV4MPEG2 W${W} H${H} F10:1 Ip A1:1 C420jpeg\nFRAME\n`), luma, chroma]));
  return file;
}

test('scan: a pasted address opens Send with it, and a code scanned for Send goes back to it; a QR code before the camera is read', { timeout: 300000 }, async (t) => {
  const page = await newPage(t);
  await firstStart(page);
  await importSeed(page, MAIN.seed, 'Main');
  const video = y4m(await qrFrame(page));

  await go(page, '/scan');
  await pasteCode(page, GENESIS.address);
  await page.waitForURL(`**/wallets/send?qr=${GENESIS.address}`);
  await page.getByText(GENESIS.address).first().waitFor();

  // Scanned from Send's destination box (its address already has a qr) or for a relative callback: the code,
  // an X-address with a tag, replaces the qr as it is, and nothing navigates after.
  const tagged = xrpl.classicAddressToXAddress(GENESIS.address, 7, false);
  const handedBack = (u) => u.pathname === '/wallets/send' && u.searchParams.get('qr') === tagged;
  await dropdown(page, 'To').locator('.btn-dropdown').click();
  await page.locator('.popup:visible .input-group-text:has(.icon-scan-24)').click();
  await page.waitForURL('**/scan?callback=**');
  await pasteCode(page, tagged);
  await page.waitForURL(handedBack);
  await page.getByText(tagged).first().waitFor();
  await go(page, `/scan?callback=${encodeURIComponent(`/wallets/send?qr=${GENESIS.address}`)}`);
  await pasteCode(page, tagged);
  await page.waitForURL(handedBack);
  await page.waitForTimeout(2000);
  assert.ok(handedBack(new URL(page.url())), page.url());

  const camera = await chromium.launch({
    executablePath: process.env.CHROMIUM ?? '/usr/bin/chromium',
    args: ['--no-sandbox', '--disable-gpu', '--use-fake-device-for-media-stream', '--use-fake-ui-for-media-stream',
      `--use-file-for-fake-video-capture=${video}`, '--host-resolver-rules=MAP * ~NOTFOUND, EXCLUDE 127.0.0.1'],
  });
  t.after(() => camera.close());
  const other = await (await camera.newContext({ permissions: ['camera'] })).newPage();
  other.setDefaultTimeout(30000);
  await firstStart(other);
  await createWallet(other, 'Second');
  await go(other, '/scan');
  await other.waitForURL(`**/wallets/send?qr=${MAIN.address}`);
  assert.ok(other.url().endsWith(MAIN.address));
});
