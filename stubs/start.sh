#!/usr/bin/env bash
# Starts BriviTro on this machine with its stand-ins (stubs/services.sh). Then open https://localhost:7001 and pick a user.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)

bash "$root/stubs/services.sh"

cd "$root/src"
export ASPNETCORE_URLS=https://localhost:7001
export ASPNETCORE_ENVIRONMENT=Development
export ASPNETCORE_Kestrel__Certificates__Default__Path="$root/stubs/AzureAd/cert/localhost.pfx"
export ASPNETCORE_Kestrel__Certificates__Default__Password=""
exec dotnet run --no-launch-profile
