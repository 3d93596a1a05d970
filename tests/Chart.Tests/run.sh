#!/usr/bin/env bash
# Builds the chart tests (net48) and runs them with the xunit console runner under Mono and Xvfb,
# installing Mono and Xvfb from Debian first when they are missing (this needs root).
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth
fi
dotnet build Chart.Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/Debug/net48/Chart.Tests.dll
