#!/usr/bin/env bash
# Builds the solution and starts the host stand-in with the plug-in: ./start.sh [PROJECT.project] [ARGS…]
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$root/GitIntegration.sln" -v quiet -nologo >/dev/null
exe="$root/stubs/HostProgram/bin/Debug/net48/ElreViaHost.exe"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a mono "$exe" "$@"
fi
exec mono "$exe" "$@"
