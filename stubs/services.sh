#!/usr/bin/env bash
# Sets up and starts what BriviTro needs on this machine in place of its production hosts:
# PostgreSQL for SQL Server (stubs/postgres), the Azure AD / Microsoft Graph stand-in (stubs/AzureAd), the PDF font, an SMTP receiver.
# Used by stubs/start.sh and .ci/run; idempotent.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)

# PDF exports draw XFont("Arial"): on Linux that is Liberation Sans (metric-compatible), see src/Services/PdfFontResolver.cs
if [ ! -d /usr/share/fonts/truetype/liberation ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq fonts-liberation >/dev/null
fi

bash "$root/stubs/postgres/setup.sh"
bash "$root/stubs/AzureAd/setup.sh"

discovery=https://localhost:5100/brivitro-local/v2.0/.well-known/openid-configuration
if ! curl -sf "$discovery" >/dev/null; then
    (cd "$root" && exec nohup dotnet run --project stubs/AzureAd) > /tmp/brivitro-azuread.log 2>&1 < /dev/null &
    for i in $(seq 1 90); do
        curl -sf "$discovery" >/dev/null && break
        sleep 1
    done
    curl -sf "$discovery" >/dev/null || { cat /tmp/brivitro-azuread.log; exit 1; }
fi
echo "Azure AD stand-in is up on https://localhost:5100"

# E-mail: Debian's aiosmtpd receives the program's SMTP mail on 127.0.0.1:2525 and prints it to /tmp/brivitro-smtp.log
if ! /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-aiosmtpd >/dev/null
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
    nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 > /tmp/brivitro-smtp.log 2>&1 < /dev/null &
fi
echo "SMTP receiver is up on 127.0.0.1:2525 (mail in /tmp/brivitro-smtp.log)"
