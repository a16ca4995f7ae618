#!/usr/bin/env bash
# Starts Pocket.ERP on this display, with the server stand-in on 127.0.0.1:8080 (started first when nothing
# listens there, and stopped again with the program). Builds first when the build is missing.
cd "$(dirname "$0")"
PORT=8080
EXE=004_pocketerp/bin/Debug/net48/PocketERP.exe
SRV=stubs/Server/bin/Debug/net48/PocketServer.exe
listening() { (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; }
if [ ! -f "$EXE" ] || [ ! -f "$SRV" ]; then
	dotnet build -v q 004_pocketerp/PocketERP.csproj && dotnet build -v q stubs/Server/PocketServer.csproj || exit 1
fi
if ! listening; then
	mono "$SRV" $PORT &
	SRVPID=$!
	trap 'kill $SRVPID 2>/dev/null' EXIT
	for i in $(seq 50); do listening && break; sleep 0.2; done
fi
mono "$EXE"
