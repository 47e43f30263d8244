#!/usr/bin/env bash
# Installs (npm ci) and starts the local stand-ins in the background if they are not running:
# Azurite (Azure Blob Storage) on 127.0.0.1:10000 and the SendGrid stand-in on 127.0.0.1:3025.
set -e
cd "$(dirname "$0")"
[ -d node_modules/azurite ] || npm ci --no-audit --no-fund
up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
if ! up 10000; then
  mkdir -p .azurite
  nohup node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location .azurite \
    --skipApiVersionCheck --loose > .azurite/azurite.log 2>&1 &
fi
if ! up 3025; then
  nohup node sendgrid-stub.js > sendgrid-stub.log 2>&1 &
fi
for i in $(seq 1 50); do up 10000 && up 3025 && exit 0; sleep 0.2; done
echo "stand-ins did not start; see stubs/.azurite/azurite.log and stubs/sendgrid-stub.log" >&2
exit 1
