#!/usr/bin/env bash
# Starts BriviTro on this machine with its stand-ins: PostgreSQL for SQL Server (stubs/postgres) and the
# Azure AD / Microsoft Graph stand-in (stubs/AzureAd). Then open https://localhost:7001 and pick a user.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)

bash "$root/stubs/postgres/setup.sh"
bash "$root/stubs/AzureAd/setup.sh"

if ! curl -sf https://localhost:5100/brivitro-local/v2.0/.well-known/openid-configuration >/dev/null; then
    (cd "$root" && nohup dotnet run --project stubs/AzureAd > /tmp/brivitro-azuread.log 2>&1 &)
    for i in $(seq 1 60); do
        curl -sf https://localhost:5100/brivitro-local/v2.0/.well-known/openid-configuration >/dev/null && break
        sleep 1
    done
fi

cd "$root/src"
export ASPNETCORE_URLS=https://localhost:7001
export ASPNETCORE_ENVIRONMENT=Development
export ASPNETCORE_Kestrel__Certificates__Default__Path="$root/stubs/AzureAd/cert/localhost.pfx"
export ASPNETCORE_Kestrel__Certificates__Default__Password=""
exec dotnet run --no-launch-profile
