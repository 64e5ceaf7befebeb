#!/usr/bin/env bash
# Stand-in for a serial scale: a pseudo-terminal (socat) whose other end is linked at PORT, the
# PortName of the scale's settings, and that keeps receiving the chosen model's reading, as the
# scale streams it by itself. Usage: tehtnica.sh MODEL WEIGHT stabilno|nestabilno PORT
# MODEL: LibelaELSI, MettlerToledo or MettlerToledoViperSW3; WEIGHT as the scale sends it, e.g. 1.250
set -eu
if [ "$1" = pisi ]; then
    while printf '%s\r\n' "$OKVIR"; do sleep 0.05; done
    exit
fi
case "$1:$3" in
    LibelaELSI:stabilno | MettlerToledo:stabilno) OKVIR="S S     $2 g" ;;
    LibelaELSI:nestabilno | MettlerToledo:nestabilno) OKVIR="S D     $2 g" ;;
    MettlerToledoViperSW3:stabilno) OKVIR="?S AAAA?  $2" ;;
    MettlerToledoViperSW3:nestabilno) OKVIR="?S @AAA?  $2" ;;
    *) echo "uporaba: tehtnica.sh LibelaELSI|MettlerToledo|MettlerToledoViperSW3 TEZA stabilno|nestabilno VRATA" >&2; exit 2 ;;
esac
export OKVIR
exec socat "PTY,link=$4,raw,echo=0" "EXEC:bash $0 pisi"
