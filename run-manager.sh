#!/usr/bin/env bash
# Starts the stand-in server (stubs/), then the DevAssist Extension Manager against it, with a sample
# MENDIX_INSTALL_ROOT in a temporary folder: 10.6.1 (two ranges match; DevAssist 1.1.0 installed),
# 9.24.5 (one range matches) and 11.2.0 (none matches). The stand-in stops when the manager closes.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Quaravex.DevAssist.slnx -v quiet -nologo

root=$(mktemp -d)
mkdir -p "$root/9.24.5.30000" "$root/11.2.0.60000" "$root/10.6.1.50000/modeler/extensions/DevAssist"
printf '1.1.0' > "$root/10.6.1.50000/modeler/extensions/DevAssist/version.txt"

dotnet stubs/bin/Debug/net10.0/Quaravex.DevAssist.Stubs.dll --Logging:LogLevel:Default=Warning &
stub=$!
trap 'kill $stub 2>/dev/null || true; rm -rf "$root"' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5180) 2>/dev/null; do sleep 0.5; done

echo "MENDIX_INSTALL_ROOT=$root"
MENDIX_INSTALL_ROOT="$root" QUARAVEX_API_URL=http://127.0.0.1:5180/devassist-extension-manager-api \
    dotnet Quaravex.DevAssist.Extension.Manager/bin/Debug/net10.0/Quaravex.DevAssist.Extension.Manager.dll
