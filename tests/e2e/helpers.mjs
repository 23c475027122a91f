// Browser-test harness: starts the local ledger (stubs/ledger), the content service (stubs/content-service)
// and the app at APP_URL (default http://127.0.0.1:5000; `dotnet run --no-build`, or the published output
// in APP_DIR served from here), each unless something already listens on its port, launches Debian's
// chromium through playwright-core, and works the app's common screens. Call setup() at the top of a test
// file; each test takes a fresh page (fresh localStorage) from newPage(t).
import { spawn } from 'node:child_process';
import fs from 'node:fs';
import http from 'node:http';
import net from 'node:net';
import path from 'node:path';
import { after, before } from 'node:test';
import { chromium } from 'playwright-core';
import xrpl from 'xrpl';

const root = path.resolve(import.meta.dirname, '../..');
const artifacts = path.join(import.meta.dirname, 'artifacts');
export const APP = process.env.APP_URL ?? 'http://127.0.0.1:5000';
const appPort = Number(new URL(APP).port);
export const LEDGER = 'ws://127.0.0.1:6006';
export const GENESIS = xrpl.Wallet.fromSeed('snoPBrXtMeMyMHUVTgbuqAfg1SUTb');
// The issuers of stubs/content-service/catalogue.json (USD..NZD, BTC..ETC, MOON..ZEN).
export const ISSUERS = {
  sunrise: xrpl.Wallet.fromSeed('spAaHjQXUPXEHAFndUcFg4MDXuv25'),
  coinhold: xrpl.Wallet.fromSeed('sswt3z6Bpb9KmLqFn6eB7QPsfNpKH'),
  moon: xrpl.Wallet.fromSeed('ssQCzEyFi8mQNj1YYUCYGSQ1t9UnJ'),
};
export const PASSCODE = '135790';
// The app's start (loading and initialising in the browser) takes a while.
export const BOOT = { timeout: 90000 };

const children = [];
let browser;
let published;

const sleep = (ms) => new Promise((r) => setTimeout(r, ms));
const listening = (port) => new Promise((resolve) => {
  const socket = net.connect(port, '127.0.0.1');
  socket.once('connect', () => { socket.end(); resolve(true); });
  socket.once('error', () => resolve(false));
});

async function serve(port, command, args) {
  if (await listening(port)) return;
  const child = spawn(command, args, { cwd: root, stdio: ['ignore', 'ignore', 'inherit'], detached: true });
  children.push(child);
  for (let i = 0; !(await listening(port)); i++) {
    if (child.exitCode !== null || i > 1200) throw new Error(`${command} ${args.join(' ')} did not listen on ${port}`);
    await sleep(100);
  }
}

// The published app (APP_DIR/wwwroot) as static files; addresses of pages (no extension) get index.html.
const TYPES = { '.html': 'text/html', '.js': 'text/javascript', '.mjs': 'text/javascript', '.css': 'text/css',
  '.json': 'application/json', '.wasm': 'application/wasm', '.png': 'image/png', '.svg': 'image/svg+xml' };
async function servePublished(dir) {
  if (await listening(appPort)) return;
  published = http.createServer((req, res) => {
    const address = decodeURIComponent(new URL(req.url, APP).pathname);
    const file = path.join(dir, 'wwwroot', path.extname(address) ? address : 'index.html');
    if (!fs.existsSync(file)) return res.writeHead(404).end();
    res.writeHead(200, { 'Content-Type': TYPES[path.extname(file)] ?? 'application/octet-stream' });
    fs.createReadStream(file).pipe(res);
  });
  await new Promise((resolve) => published.listen(appPort, '127.0.0.1', resolve));
}

function stopChildren() {
  for (const child of children.splice(0)) {
    try { process.kill(-child.pid, 'SIGTERM'); } catch { /* already gone */ }
  }
}

export function setup() {
  before(async () => {
    process.once('exit', stopChildren);
    // A run stopped by a signal (e.g. a timeout) leaves no stand-in or app behind for the next run to reuse.
    for (const signal of ['SIGINT', 'SIGTERM']) process.once(signal, () => process.exit(1));
    await Promise.all([
      serve(6006, 'node', ['stubs/ledger/server.js']),
      serve(5080, 'node', ['stubs/content-service/server.js']),
      process.env.APP_DIR ? servePublished(process.env.APP_DIR)
        : serve(appPort, 'dotnet', ['run', '--project', 'Wallet.Web', '--no-build', '--urls', APP]),
    ]);
    browser = await chromium.launch({
      executablePath: process.env.CHROMIUM ?? '/usr/bin/chromium',
      headless: true,
      // No name but 127.0.0.1 and localhost resolves (the first-run servers are public ones).
      args: ['--no-sandbox', '--disable-gpu', '--disable-background-networking', '--disable-component-update',
        '--disable-sync', '--host-resolver-rules=MAP * ~NOTFOUND, EXCLUDE 127.0.0.1, EXCLUDE localhost'],
    });
  });
  after(async () => {
    await browser?.close();
    published?.closeAllConnections();
    published?.close();
    stopChildren();
  });
}

// A fresh context per test (confirm dialogs accepted unless the test listens for them); its screenshot and
// console go to tests/e2e/artifacts/.
export async function newPage(t) {
  const context = await browser.newContext({ viewport: { width: 430, height: 900 }, permissions: ['clipboard-read', 'clipboard-write'] });
  const page = await context.newPage();
  page.setDefaultTimeout(30000);
  const log = [];
  page.on('console', (m) => log.push(`${m.type()}: ${m.text()}`));
  page.on('pageerror', (e) => log.push(`pageerror: ${e.message}`));
  page.on('response', (r) => r.status() >= 400 && log.push(`http ${r.status()}: ${r.url()}`));
  page.on('dialog', (d) => page.listenerCount('dialog') === 1 && d.accept());
  t.after(async () => {
    const name = t.name.replace(/\W+/g, '-').slice(0, 60);
    fs.mkdirSync(artifacts, { recursive: true });
    fs.writeFileSync(path.join(artifacts, `${name}.log`), log.join('\n'));
    await page.screenshot({ path: path.join(artifacts, `${name}.png`), fullPage: true }).catch(() => {});
    await context.close();
  });
  return page;
}

// In-app navigation, as a link to the address would do (no reload).
export async function go(page, address) {
  await page.evaluate((a) => window.Blazor.navigateTo(a), address);
  await page.waitForURL((u) => u.pathname === address.split('?')[0]);
}

// The input (or textarea) under a label, and a value typed into it (committed on leaving the field).
export const field = (page, label) => page.locator('label.form-label', { hasText: label }).locator('xpath=following-sibling::div[1]//*[self::input or self::textarea]');
export async function type(input, value) {
  await input.fill(value);
  await input.blur();
}

// A DropDown opened by its label and an item picked from its list.
export const dropdown = (page, label) => page.locator('.dropdown', { has: page.locator('label.form-label', { hasText: new RegExp(`^\\s*${label}\\s*$`) }) });
export async function choose(page, label, item) {
  await dropdown(page, label).locator('.btn-dropdown').click();
  await page.locator('.dropdown-list-item:visible', { hasText: item }).click();
}

export async function enterPasscode(page, code) {
  const frame = page.locator('.passcode-frame:visible');
  for (const digit of code) await frame.getByRole('button', { name: digit, exact: true }).click();
}

export async function acceptRules(page) {
  await page.locator('#checkboxagreeTerms').check();
  await page.locator('#checkboxLastRuleUnderstend').check();
  await page.getByRole('button', { name: 'Next' }).click();
  for (const button of ['Next', 'Next', 'Start']) {
    await page.locator('#checkboxRuleUnderstend:not(:checked)').check();
    await page.getByRole('button', { name: button }).click();
  }
}

// First start: rules accepted, the passcode set twice; ends on the page that offers to add a wallet.
export async function firstStart(page, code = PASSCODE) {
  await page.goto(APP);
  await page.waitForURL('**/rules', BOOT);
  await acceptRules(page);
  await page.waitForURL('**/init/set-password');
  await enterPasscode(page, code);
  await page.getByText('Please confirm your passcode').waitFor();
  await enterPasscode(page, code);
  await page.waitForURL('**/settings/wallets/new');
}

// After a reload: the sign-in page takes the passcode and goes back to the page asked for.
export async function signIn(page, code = PASSCODE) {
  await page.waitForURL(/\/sign-in/, BOOT);
  await enterPasscode(page, code);
  await page.waitForURL((u) => !u.pathname.startsWith('/sign-in'));
}

// Settings > Servers: the local ledger added and chosen; the app reports the connection.
export async function useLocalServer(page) {
  await go(page, '/settings/servers');
  await page.getByRole('link', { name: 'Add new server' }).click();
  await type(field(page, 'Server'), LEDGER);
  await page.getByRole('button', { name: 'Save and add server' }).click();
  await page.locator('label', { hasText: LEDGER }).click();
  await page.getByRole('button', { name: 'Back' }).click();
  await page.locator('.snackbar-item', { hasText: 'Connected to server' }).waitFor();
}

// From the add-wallet page: a new account generated and named; returns its address.
export async function createWallet(page, name) {
  await page.getByRole('link', { name: 'Create an account' }).click();
  await page.getByRole('button', { name: 'Next' }).click();
  await page.waitForURL('**/settings/wallets/wizard?**');
  const address = await field(page, 'Wallet number').inputValue();
  await createInWizard(page, name);
  return address;
}

// The confirm page's swipe handle dragged to the end, again while the page stays (its script binds to the
// handle some time after the page shows; a bound handle ignores drags while it submits).
export async function swipe(page) {
  const handle = page.locator('.swipe-btn-touch-element');
  const start = page.url();
  await handle.waitFor();
  for (let i = 0; i < 10 && page.url() === start; i++) {
    await sleep(300);
    const track = await page.locator('.swipe-btn').boundingBox({ timeout: 1000 }).catch(() => null);
    const box = await handle.boundingBox({ timeout: 1000 }).catch(() => null);
    if (!track || !box) break;
    const y = box.y + box.height / 2;
    await page.mouse.move(box.x + box.width / 2, y);
    await page.mouse.down();
    await page.mouse.move(track.x + track.width, y, { steps: 10 });
    await page.mouse.up();
    await page.waitForURL((u) => u.href !== start, { timeout: 3000 }).catch(() => {});
  }
}

// Home > wallets > Add new wallet.
export async function toAddWallet(page) {
  await page.locator('a[href="wallets/all"]').click();
  await page.getByRole('link', { name: 'Add new wallet' }).click();
  await page.waitForURL('**/settings/wallets/new');
}

// The wizard's last step: the wallet named and created; ends on the home page showing it.
export async function createInWizard(page, name) {
  await page.waitForURL('**/settings/wallets/wizard?**');
  await type(field(page, 'short info'), name);
  await page.getByRole('button', { name: 'Create' }).click();
  await page.waitForURL(`${APP}/`);
  await page.locator('h3', { hasText: name }).waitFor();
}

// From the add-wallet page: Import account > Seed, the seed entered; ends on the wizard.
export async function enterSeed(page, seed) {
  await page.getByRole('link', { name: 'Import account' }).click();
  await page.locator('label[for=family-seed]').click();
  await page.getByRole('button', { name: 'Next' }).click();
  await type(page.getByPlaceholder('sXXX1234XXXX'), seed);
  await page.getByRole('button', { name: 'Next' }).click();
}

export async function importSeed(page, seed, name) {
  await enterSeed(page, seed);
  await createInWizard(page, name);
}

async function withClient(work) {
  const client = new xrpl.Client(LEDGER);
  await client.connect();
  try {
    return await work(client);
  } finally {
    await client.disconnect();
  }
}

// A request to the local ledger through xrpl.js; returns its result.
export const request = (req) => withClient(async (client) => (await client.request(req)).result);

// Signs and submits a transaction on the local ledger through xrpl.js; returns its result code.
export const submit = (wallet, tx) => withClient(async (client) =>
  (await client.submitAndWait({ Account: wallet.address, ...tx }, { wallet })).result.meta.TransactionResult);

export const xrpBalance = (address) => withClient((client) => client.getXrpBalance(address));

export async function fund(address, xrp = '1000') {
  return submit(GENESIS, { TransactionType: 'Payment', Destination: address, Amount: xrpl.xrpToDrops(xrp) });
}
