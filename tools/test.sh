#!/usr/bin/env bash
# Builds the whole solution and runs every test: installs what is missing from Debian,
# starts Xvfb (and the servers the tests need), runs `dotnet test`, then stops what it started.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)

need=()
command -v mono >/dev/null || need+=(mono-devel)
command -v csharp >/dev/null || need+=(mono-csharp-shell)
command -v Xvfb >/dev/null || need+=(xvfb)
ldconfig -p | grep -q libXtst.so.6 || need+=(libxtst6)
[ -x /usr/sbin/sshd ] || need+=(openssh-server)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

work=$(mktemp -d)
pids=()
cleanup() {
  for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
  rm -rf "$work"
}
trap cleanup EXIT

# A display of its own for the WinForms tests.
display=$(( 90 + RANDOM % 400 ))
Xvfb ":$display" -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
pids+=($!)
export DISPLAY=":$display"

# An SFTP server of its own on loopback, with a test user and password (SFTP_* variables).
source tools/sftp-server.sh "$work"
pids+=("$SFTP_SERVER_PID")

# Mono: backslash paths, and a private registry store.
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="$work/registry"

dotnet test "$root/Privaro.sln" --blame-hang-timeout 10m "$@"
