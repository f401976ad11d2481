#!/usr/bin/env bash
# Installs what is missing, builds, starts the local IMAP server and runs every test under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
missing=""
for package in mono-complete xvfb dovecot-imapd; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
dotnet build tests/tests.csproj
stubs/imap-server.sh
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/tests.dll
