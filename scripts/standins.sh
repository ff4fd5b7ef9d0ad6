#!/usr/bin/env bash
# Sourced by test.sh and start.sh: builds and starts the SQL Server and update-service stand-ins on
# 127.0.0.1 (the ports of src/App.config), each stopped when the calling script exits.
SQL_PORT=14330
VERSION_PORT=18080
DATA_DIR="${DATA_DIR:-$PWD/data}"
dotnet build -v q -nologo stubs/SqlServerStandIn/SqlServerStandIn.csproj >/dev/null
dotnet build -v q -nologo stubs/VersionWebServiceStandIn/VersionWebServiceStandIn.csproj >/dev/null
dotnet stubs/SqlServerStandIn/bin/Debug/net10.0/SqlServerStandIn.dll "$SQL_PORT" "$DATA_DIR" &
SQL_PID=$!
dotnet stubs/VersionWebServiceStandIn/bin/Debug/net10.0/VersionWebServiceStandIn.dll "$VERSION_PORT" "$PWD/stubs/VersionWebServiceStandIn/versions.txt" &
VERSION_PID=$!
trap 'kill $SQL_PID $VERSION_PID 2>/dev/null' EXIT
for port in $SQL_PORT $VERSION_PORT; do
  for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
