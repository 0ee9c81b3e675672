#!/bin/bash
# Stand-in for the update server www.frostylantern.example (MainMenu's update check and download).
# It serves the folder www/ with Python's http.server on port 80 of this machine; an /etc/hosts line
# points the host name at 127.0.0.1. Needs root (port 80, /etc/hosts), mcs and python3.
#
#   serve.sh start         builds www/apps/icy_words/setup.exe and starts the server
#   serve.sh stop          stops it
#   serve.sh with CMD...   starts it, runs CMD, stops it and exits with CMD's status
set -u
here=$(cd "$(dirname "$0")" && pwd)
host=www.frostylantern.example
pidfile="$here/server.pid"

start() {
    mcs -nologo -out:"$here/www/apps/icy_words/setup.exe" "$here/Setup.cs" || return 1
    grep -q "[[:space:]]$host\$" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
    stop
    python3 -m http.server 80 --bind 127.0.0.1 --directory "$here/www" > "$here/server.log" 2>&1 &
    echo $! > "$pidfile"
    for _ in $(seq 50); do
        python3 -c "import urllib.request; urllib.request.urlopen('http://$host/apps/icy_words/version.txt', timeout=1)" 2>/dev/null && return 0
        sleep 0.2
    done
    echo "the update server stand-in did not start, see $here/server.log" >&2
    return 1
}

stop() {
    [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null
    rm -f "$pidfile"
    return 0
}

export no_proxy="$host${no_proxy:+,$no_proxy}"
case "${1:-}" in
    start) start ;;
    stop) stop ;;
    with)
        shift
        start || exit 1
        "$@"
        status=$?
        stop
        exit $status
        ;;
    *) echo "usage: $0 start | stop | with COMMAND..." >&2; exit 2 ;;
esac
