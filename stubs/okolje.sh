#!/usr/bin/env bash
# Sets up this machine's stand-ins for what the post-office counter PC has and Linux lacks,
# then runs the command it is given in that environment (e.g. `bash stubs/okolje.sh dotnet test tests`):
# - installs what is missing (Mono, libgdiplus, Xvfb, socat, CUPS, gcc) with apt-get;
# - builds the Windows-spooler stand-in (winspool.c) and the pseudo-terminal serial glue (pty_ioctl.c);
# - starts an X display (Xvfb) for the windows;
# - starts CUPS with two raw queues, Datamax (thermal labels) and Pisarna (office printer), whose
#   "printers" are socat listeners on loopback that append what they receive to $TISKALNIKI/<queue>.
set -eu
koren=$(cd "$(dirname "$0")/.." && pwd)
bin="$koren/stubs/bin"
export TISKALNIKI="${TISKALNIKI:-/tmp/tiskalniki}"
export TEHTNICA="$koren/stubs/tehtnica.sh"

paketi="mono-devel libgdiplus xvfb socat cups cups-client gcc libc6-dev"
if ! dpkg -s $paketi >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $paketi >/dev/null
fi

mkdir -p "$bin" "$TISKALNIKI"
gcc -shared -fPIC -O2 -o "$bin/libwinspool.Drv.so" "$koren/stubs/winspool.c"
gcc -shared -fPIC -O2 -o "$bin/libpty_ioctl.so" "$koren/stubs/pty_ioctl.c" -ldl

# An X socket can outlive its server, so ask the display itself; if none answers, Xvfb takes a free one.
if [ -z "${DISPLAY:-}" ] || ! socat -u OPEN:/dev/null "UNIX-CONNECT:/tmp/.X11-unix/X${DISPLAY#:}" 2>/dev/null; then
    Xvfb -displayfd 3 -screen 0 1280x1024x24 3>"$bin/zaslon" >/dev/null 2>&1 &
    for i in $(seq 50); do [ -s "$bin/zaslon" ] && break; sleep 0.2; done
    export DISPLAY=":$(cat "$bin/zaslon")"
fi

lpstat -r | grep -qx "scheduler is running" || cupsd
for i in $(seq 50); do lpstat -r | grep -qx "scheduler is running" && break; sleep 0.2; done
vrata=9101
for tiskalnik in Datamax Pisarna; do
    if ! pgrep -f "TCP-LISTEN:$vrata," >/dev/null; then
        setsid socat "TCP-LISTEN:$vrata,bind=127.0.0.1,reuseaddr,fork" "OPEN:$TISKALNIKI/$tiskalnik,creat,append" </dev/null >/dev/null 2>&1 &
    fi
    lpadmin -p "$tiskalnik" -E -v "socket://127.0.0.1:$vrata" -m raw
    vrata=$((vrata + 1))
done

export LD_LIBRARY_PATH="$bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export LD_PRELOAD="$bin/libpty_ioctl.so"
exec "$@"
