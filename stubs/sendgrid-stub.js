// Stand-in for SendGrid's mail API (POST /v3/mail/send), for local runs and tests only.
// It refuses a request without a bearer key, writes every message it is given, one file per
// recipient, into the mailbox folder (MAILBOX_DIR, default stubs/mailbox), then answers 202.
const http = require('http');
const fs = require('fs');
const path = require('path');

const port = Number(process.env.SENDGRID_STUB_PORT || 3025);
const mailbox = process.env.MAILBOX_DIR || path.join(__dirname, 'mailbox');
fs.mkdirSync(mailbox, { recursive: true });
let sequence = 0;

function applySubstitutions(text, substitutions) {
  let result = text || '';
  for (const [key, value] of Object.entries(substitutions || {})) {
    result = result.split(key).join(value);
  }
  return result;
}

function answer(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(body ? JSON.stringify(body) : '');
}

http.createServer((req, res) => {
  if (req.method !== 'POST' || req.url !== '/v3/mail/send') {
    return answer(res, 404, { errors: [{ message: 'Not found' }] });
  }
  if (!/^Bearer \S+/.test(req.headers.authorization || '')) {
    return answer(res, 401, { errors: [{ message: 'The provided authorization grant is invalid, expired, or revoked' }] });
  }
  let raw = '';
  req.on('data', chunk => { raw += chunk; });
  req.on('end', () => {
    let message;
    try {
      message = JSON.parse(raw);
    } catch (e) {
      return answer(res, 400, { errors: [{ message: 'Invalid JSON' }] });
    }
    const personalizations = message.personalizations || [];
    if (!message.from || !personalizations.length) {
      return answer(res, 400, { errors: [{ message: 'from and personalizations are required' }] });
    }
    const content = (message.content || []).map(c => c.value);
    for (const p of personalizations) {
      for (const to of p.to || []) {
        const mail = {
          from: message.from.email,
          to: to.email,
          subject: applySubstitutions(p.subject || message.subject, p.substitutions),
          body: applySubstitutions(content[content.length - 1], p.substitutions),
          templateId: message.template_id || null,
          templateData: p.dynamic_template_data || null,
          sentAt: new Date().toISOString()
        };
        const file = `${Date.now()}-${process.pid}-${++sequence}.json`;
        fs.writeFileSync(path.join(mailbox, file), JSON.stringify(mail, null, 2));
      }
    }
    answer(res, 202);
  });
}).listen(port, '127.0.0.1', () => console.log(`SendGrid stand-in on http://127.0.0.1:${port}, mailbox ${mailbox}`));
