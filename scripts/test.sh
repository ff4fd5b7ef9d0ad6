#!/usr/bin/env bash
# Builds everything and runs all tests under Mono on a virtual display, with the stand-ins.
set -e
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build -v q -nologo tests/ReadExcel.CSharp.Tests.csproj
DATA_DIR=$(mktemp -d)
. scripts/standins.sh
export MONO_IOMAP=all
PACKAGES=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a -s "-screen 0 1280x800x24" \
  mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/ReadExcel.CSharp.Tests.dll -noshadow
