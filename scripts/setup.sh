#!/usr/bin/env bash
# Installs what a new machine lacks (Mono, Xvfb, libgdiplus, a CJK font) and builds the kernel32
# stand-in that Mono maps kernel32.dll to.
set -e
cd "$(dirname "$0")/.."
missing=""
for p in mono-complete xvfb xauth libgdiplus fonts-wqy-zenhei gcc; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
gcc -shared -fPIC -o stubs/kernel32/libkernel32.so stubs/kernel32/kernel32.c
