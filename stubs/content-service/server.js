// Local stand-in for the wallet's content service (the token catalogue of 012/013) on 127.0.0.1 (port 5080,
// or the port given as the first argument or in CONTENT_PORT). It serves the three GETs the client calls,
// from catalogue.json beside this file, in camelCase JSON with bare base64 images, open to any origin:
//   /api/coin-icons/get-by-names?Names=rA-USD&Names=rB-EUR (or Names=rA-USD,rB-EUR)  -> [{name, base64}]
//   /api/trustlines?Query=&Skip=&Take=                                                 -> {data, total}
//   /api/trustlines/get-by-full-name?FullName=rIssuer-CUR                              -> the entry, or 404
// The catalogue's issuers are the addresses of fixed seeds that the browser tests hold (tests/e2e/helpers.mjs).
// Start: node stubs/content-service/server.js [port]
'use strict';
const http = require('http');
const path = require('path');
const catalogue = require(path.join(__dirname, 'catalogue.json'));

const port = Number(process.argv[2] ?? process.env.CONTENT_PORT ?? 5080);
const fullName = (x) => `${x.issuer}-${x.token}`;
const int = (value, fallback) => (value === null || value === '' || isNaN(Number(value)) ? fallback : Number(value));

function answer(url) {
  const q = url.searchParams;
  switch (url.pathname.replace(/\/+$/, '').toLowerCase()) {
    case '/api/coin-icons/get-by-names': {
      const names = new Set(q.getAll('Names').flatMap((x) => x.split(',')).filter(Boolean));
      return [200, catalogue.filter((x) => x.image && names.has(fullName(x))).map((x) => ({ name: fullName(x), base64: x.image }))];
    }
    case '/api/trustlines': {
      const query = (q.get('Query') ?? '').toLowerCase();
      const found = catalogue.filter((x) => [x.name, x.token, x.issuer].some((v) => (v ?? '').toLowerCase().includes(query)));
      const skip = Math.max(0, int(q.get('Skip'), 0));
      const take = Math.max(0, int(q.get('Take'), 20));
      return [200, { data: found.slice(skip, skip + take), total: found.length }];
    }
    case '/api/trustlines/get-by-full-name': {
      const item = catalogue.find((x) => fullName(x) === q.get('FullName'));
      return item ? [200, item] : [404, null];
    }
    default:
      return [404, null];
  }
}

http.createServer((req, res) => {
  const [status, body] = req.method === 'GET' ? answer(new URL(req.url, 'http://127.0.0.1')) : [405, null];
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8', 'Access-Control-Allow-Origin': '*' });
  res.end(body === null ? '' : JSON.stringify(body));
}).listen(port, '127.0.0.1', () => console.log(`content service on http://127.0.0.1:${port}/`));
