#!/usr/bin/env bash
# Builds and starts the program with its stand-ins (SQL Server, update service, notepad.exe).
set -e
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build -v q -nologo src/ReadExcel.CSharp.csproj
. scripts/standins.sh
export PATH="$PWD/stubs/notepad:$PATH" MONO_IOMAP=all
mono src/bin/Debug/net48/ReadExcel.CSharp.exe
