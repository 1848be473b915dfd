#!/usr/bin/env bash
# Builds everything and runs the tests under mono, installing what is missing first; the last line
# reads "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."

missing=""
for package in mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb xauth; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
  $sudo apt-get update -qq && DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq $missing >/dev/null || exit 1
fi

dotnet build LCAutoInvestor.sln -c Release -nologo -v q || exit 1

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
console=$(find "$packages/nunit.consolerunner/3.16.3" -name nunit3-console.exe | head -n 1)

# The tests write settings, credentials, the registry and mail under a home of their own; the
# main window is shown under Xvfb.
work=$(mktemp -d)
HOME="$work" XDG_CONFIG_HOME="$work/.config" LC_MAIL_DIR="$work/mail" TZDIR="$PWD/stubs/zoneinfo" \
  xvfb-run -a mono "$console" tests/LCAutoInvestor.Tests/bin/Release/net48/LCAutoInvestor.Tests.dll --inprocess --noresult \
  | tee "$work/output.txt"
status=${PIPESTATUS[0]}
sed -n 's/.*Test Count: [0-9]*, Passed: \([0-9]*\), Failed: \([0-9]*\).*/\1 passed, \2 failed/p' "$work/output.txt"
rm -rf "$work"
exit "$status"
