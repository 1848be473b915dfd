#!/usr/bin/env bash
# Starts the stand-ins (stubs/) and the program against them, under xvfb-run when no display is
# set. Arguments go to the program, e.g. --autoConnect true.
set -u
cd "$(dirname "$0")"
dotnet build LCAutoInvestor.sln -c Release -nologo -v q || exit 1

port=${LC_PORT:-18080}
mono stubs/LendingCrowdServer/bin/Release/net48/LendingCrowdServer.exe "$port" stubs/LendingCrowdServer/data.json &
server=$!
trap 'kill $server' EXIT
sleep 1

# Windows always has the Run key; Mono's own registry starts without it.
mkdir -p "$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"

export LC_HOST_URL="http://127.0.0.1:$port/"
export LC_HOST_SETTINGS_URL="http://127.0.0.1:$port/files/hostsettings.json"
export LC_INSTRUMENTATION_URL="http://127.0.0.1:$port/api/"
export LC_MAIL_DIR="${LC_MAIL_DIR:-${TMPDIR:-/tmp}/lcautoinvestor-mail}"
# Mono formats money by LANG; unset, it shows no currency sign.
case "${LANG:-C}" in C|C.*|POSIX) export LANG=en_NZ.UTF-8 ;; esac
export TZDIR="$PWD/stubs/zoneinfo"
export PATH="$PWD/stubs:$PATH"
echo "Mail is delivered to $LC_MAIL_DIR"

if [ -n "${DISPLAY:-}" ]; then
  mono src/bin/Release/net48/LCAutoInvestor.exe "$@"
else
  xvfb-run -a mono src/bin/Release/net48/LCAutoInvestor.exe "$@"
fi
