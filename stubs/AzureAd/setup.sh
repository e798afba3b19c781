#!/usr/bin/env bash
# Local stand-in for Azure AD / Microsoft Graph for BriviTro development and tests.
# Creates a self-signed HTTPS certificate for localhost (cert/localhost.pfx, empty password)
# and adds it to the system trust store so .NET HttpClient and curl trust https://localhost:5100.
# Idempotent; run as root, from any directory.
set -euo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
CERT_DIR="$DIR/cert"
PFX="$CERT_DIR/localhost.pfx"
PEM="$CERT_DIR/localhost.crt"
TRUSTED=/usr/local/share/ca-certificates/brivitro-azuread-standin.crt
SUDO=""; [ "$(id -u)" -ne 0 ] && SUDO="sudo"

if ! command -v openssl >/dev/null || ! command -v update-ca-certificates >/dev/null; then
  $SUDO apt-get update -qq
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq openssl ca-certificates >/dev/null
fi

mkdir -p "$CERT_DIR"
if [ ! -f "$PFX" ]; then
  CNF="$(mktemp)"; KEY="$(mktemp)"
  cat > "$CNF" <<'CONF'
[req]
distinguished_name = dn
prompt = no
x509_extensions = v3
[dn]
CN = localhost
[v3]
basicConstraints = critical,CA:TRUE
keyUsage = critical,digitalSignature,keyEncipherment,keyCertSign
extendedKeyUsage = serverAuth
subjectAltName = DNS:localhost,IP:127.0.0.1
subjectKeyIdentifier = hash
CONF
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -config "$CNF" -keyout "$KEY" -out "$PEM" 2>/dev/null
  openssl pkcs12 -export -in "$PEM" -inkey "$KEY" -out "$PFX" -passout pass: -name localhost
  rm -f "$CNF" "$KEY"
  echo "created $PFX"
fi
[ -f "$PEM" ] || openssl pkcs12 -in "$PFX" -nokeys -clcerts -passin pass: | openssl x509 -out "$PEM"

if ! cmp -s "$PEM" "$TRUSTED"; then
  $SUDO cp "$PEM" "$TRUSTED"
  $SUDO update-ca-certificates >/dev/null
  echo "trusted $TRUSTED"
fi
echo "Azure AD stand-in certificate ready: $PFX"
