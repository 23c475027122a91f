// Helpers of the WalletConnect, scan and deep-link tests: the dApp side of stubs/Reown driven from the
// page (DotNet.invokeMethodAsync('Reown', ...)), a code pasted on Scan, and a dApp connected through it.
import { go, swipe } from './helpers.mjs';

export const XRPL = { xrpl: { chains: ['xrpl:1'], methods: ['xrpl_signTransaction'], events: [] } };
export const METADATA = { name: 'Local dApp', description: 'A dApp on this machine', url: 'http://127.0.0.1/', icons: [] };

// Reown's page calls; a Task's outcome comes back as { result, error }.
export const reown = (page, method, ...args) =>
  page.evaluate(([m, a]) => window.DotNet.invokeMethodAsync('Reown', m, ...a), [method, args]);

// A dApp's pairing { topic, uri } with the xrpl namespace required (or the given namespaces).
export const createPairing = (page, required = XRPL, name = METADATA.name) =>
  reown(page, 'CreatePairing', required, {}, { ...METADATA, name });

// A request started in the page; its outcome is read later with outcome(page, key).
export async function startSign(page, key, topic, txJson) {
  await page.evaluate(([k, t, tx]) => {
    window[k] = window.DotNet.invokeMethodAsync('Reown', 'SignTransaction', t, tx);
  }, [key, topic, txJson]);
}
export const outcome = (page, key) => page.evaluate((k) => window[k], key);

// Scan's "Paste code" with this text on the clipboard.
export async function pasteCode(page, text) {
  await page.evaluate((t) => navigator.clipboard.writeText(t), text);
  await page.getByRole('button', { name: 'Paste code' }).click();
}

// Scan > Paste code with a new dApp's URI; the proposal reviewed on confirm and approved by the swipe.
export async function connect(page, name) {
  const pairing = await createPairing(page, undefined, name);
  await go(page, '/scan');
  await pasteCode(page, pairing.uri);
  await page.waitForURL('**/transaction/confirm');
  await page.locator('.confirm-page--service-header-name', { hasText: name }).waitFor();
  await page.getByText('Auth', { exact: true }).waitFor();
  await swipe(page);
  return pairing;
}
