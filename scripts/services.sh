#!/usr/bin/env bash
# Starts what the control needs on this machine: an X display (Xvfb when none is set),
# PostgreSQL with a fresh schema and seed (db/setup.sh) and the FTP server (db/ftp.sh).
# Source it: `. scripts/services.sh`, so that DISPLAY and MONO_IOMAP stay set.
set -e
top="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :77 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
  export DISPLAY=:77
  sleep 1
fi
bash "$top/db/setup.sh"
bash "$top/db/ftp.sh"
set +e
