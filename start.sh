#!/usr/bin/env bash
# Builds the solution and starts the host stand-in with the plug-in: ./start.sh PROJECT [ARGS…]
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$root/GitIntegration.sln" -v quiet -nologo >/dev/null
exe="$root/stubs/HostProgram/bin/Debug/net48/ElreViaHost.exe"
# Paths written with backslashes (e.g. the core's long-path probe) are mapped to folders under Mono.
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a mono "$exe" "$@"
fi
exec mono "$exe" "$@"
