#!/bin/sh
# Starts the FTP server for the saved records' exports (python3-pyftpdlib) on 127.0.0.1,
# user meddoc/meddoc, serving a fresh folder under /tmp; prints its pid. Idempotent.
FTP_PORT="${FTP_PORT:-2121}"
FTP_DIR="${FTP_DIR:-/tmp/meddoc-ftp}"
PID_FILE="$FTP_DIR.pid"

port_open() {
    /usr/bin/python3 -c "import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(('127.0.0.1', $FTP_PORT)))"
}

if [ -f "$PID_FILE" ] && kill -0 "$(cat "$PID_FILE")" 2>/dev/null && port_open; then
    cat "$PID_FILE"
    exit 0
fi
if port_open; then
    echo "port $FTP_PORT is taken by another program" >&2
    exit 1
fi

rm -rf "$FTP_DIR"
mkdir -p "$FTP_DIR"
nohup setsid /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$FTP_PORT" -u meddoc -P meddoc -d "$FTP_DIR" -w \
    >"$FTP_DIR.log" 2>&1 </dev/null &
echo $! >"$PID_FILE"

for i in $(seq 1 50); do
    if port_open; then
        cat "$PID_FILE"
        exit 0
    fi
    sleep 0.2
done
echo "FTP server did not start, see $FTP_DIR.log" >&2
exit 1
