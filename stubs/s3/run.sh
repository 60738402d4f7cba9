#!/usr/bin/env bash
# Stand-in for Amazon S3: runs CMD... against a local s3rver (npm package s3rver 3.7.1) that holds
# the sample bucket "vrapp" (the files under stubs/s3/bucket/, at their relative paths).
#
#   usage: stubs/s3/run.sh CMD [ARGS...]      e.g. stubs/s3/run.sh dotnet test
#
# - installs s3rver into stubs/s3/node_modules (npm ci) when that folder is missing;
# - starts it on 127.0.0.1 on a free port (-p 0, port read from its start-up line) with a fresh
#   temporary data folder and the bucket vrapp created (--configure-bucket);
# - PUTs every file of stubs/s3/bucket/ with plain unsigned HTTP PUTs (curl);
# - exports S3_ENDPOINT=http://127.0.0.1:PORT (no trailing slash) and runs CMD with this script's
#   standard input, output and error;
# - stops the server it started (by its pid) and removes the data folder on exit, and exits with
#   CMD's exit code.
# s3rver's credentials are S3RVER / S3RVER; a request that carries a signature must be signed with
# them (otherwise SignatureDoesNotMatch). Its request log goes to $S3_LOG (inside the data folder's
# parent temp dir, removed at exit) rather than to the terminal.
set -euo pipefail

if [ "$#" -eq 0 ]; then
    echo "usage: $0 CMD [ARGS...]" >&2
    exit 2
fi

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
BUCKET_NAME="vrapp"
BUCKET_DIR="$HERE/bucket"

log() { echo "[s3] $*" >&2; }

for tool in node npm curl; do
    command -v "$tool" >/dev/null 2>&1 || { log "missing required tool: $tool"; exit 127; }
done

if [ ! -d "$HERE/node_modules" ]; then
    log "installing s3rver into $HERE/node_modules"
    if [ -f "$HERE/package-lock.json" ]; then
        (cd "$HERE" && npm ci --no-audit --no-fund --loglevel=error) >&2
    else
        (cd "$HERE" && npm install --no-audit --no-fund --loglevel=error) >&2
    fi
fi

WORK="$(mktemp -d "${TMPDIR:-/tmp}/vrapp-s3.XXXXXX")"
mkdir -p "$WORK/data"
S3_LOG="$WORK/s3rver.log"
SERVER_PID=""

cleanup() {
    if [ -n "$SERVER_PID" ] && kill -0 "$SERVER_PID" 2>/dev/null; then
        kill "$SERVER_PID" 2>/dev/null || true
        wait "$SERVER_PID" 2>/dev/null || true
    fi
    rm -rf "$WORK"
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM
trap 'exit 129' HUP

# -p 0: the system picks a free port; s3rver prints "S3rver listening on 127.0.0.1:PORT".
node "$HERE/node_modules/s3rver/bin/s3rver.js" \
    -d "$WORK/data" -a 127.0.0.1 -p 0 --configure-bucket "$BUCKET_NAME" \
    </dev/null >"$S3_LOG" 2>&1 &
SERVER_PID=$!

PORT=""
for _ in $(seq 1 200); do
    if ! kill -0 "$SERVER_PID" 2>/dev/null; then
        log "s3rver exited at start-up:"; cat "$S3_LOG" >&2; exit 1
    fi
    PORT="$(sed -n 's/.*S3rver listening on [0-9.]*:\([0-9][0-9]*\).*/\1/p' "$S3_LOG" | head -n 1)"
    [ -n "$PORT" ] && break
    sleep 0.1
done
if [ -z "$PORT" ]; then
    log "s3rver did not report its port:"; cat "$S3_LOG" >&2; exit 1
fi
ENDPOINT="http://127.0.0.1:$PORT"

# Wait until it answers HTTP (any status code counts).
ready=""
for _ in $(seq 1 100); do
    code="$(curl -s -o /dev/null -w '%{http_code}' "$ENDPOINT/" || true)"
    if [ -n "$code" ] && [ "$code" != "000" ]; then ready=1; break; fi
    sleep 0.1
done
if [ -z "$ready" ]; then
    log "s3rver at $ENDPOINT does not answer"; cat "$S3_LOG" >&2; exit 1
fi

content_type() {
    case "$1" in
        *.json) echo "application/json" ;;
        *.jpg|*.jpeg) echo "image/jpeg" ;;
        *.png) echo "image/png" ;;
        *.mp4) echo "video/mp4" ;;
        *.txt) echo "text/plain" ;;
        *) echo "application/octet-stream" ;;
    esac
}

count=0
if [ -d "$BUCKET_DIR" ]; then
    while IFS= read -r -d '' f; do
        rel="${f#"$BUCKET_DIR"/}"
        curl -fsS -o /dev/null -X PUT -H "Content-Type: $(content_type "$rel")" \
            --data-binary "@$f" "$ENDPOINT/$BUCKET_NAME/$rel" \
            || { log "PUT $rel failed"; exit 1; }
        count=$((count + 1))
    done < <(cd "$BUCKET_DIR" && find "$BUCKET_DIR" -type f -print0 | sort -z)
fi
log "s3rver on $ENDPOINT (pid $SERVER_PID), bucket $BUCKET_NAME holds $count files"

export S3_ENDPOINT="$ENDPOINT"

# CMD runs as a child of this script, in its process group (no job control), so it still reads
# the terminal or pipe given to this script: "<&0" keeps bash from giving a background command
# /dev/null, and "trap -" undoes bash's ignoring of INT/QUIT in background commands (so Ctrl-C
# still reaches it). It is waited for in the background so that a TERM/INT/HUP sent to this script
# alone is passed on at once and the server is still stopped afterwards.
set +e
( trap - INT QUIT TERM HUP; exec "$@" ) <&0 &
CMD_PID=$!
trap 'kill -TERM "$CMD_PID" 2>/dev/null' TERM
trap 'kill -INT "$CMD_PID" 2>/dev/null' INT
trap 'kill -HUP "$CMD_PID" 2>/dev/null' HUP
rc=0
while :; do
    wait "$CMD_PID"; rc=$?
    kill -0 "$CMD_PID" 2>/dev/null || break   # still running: wait was cut short by a signal
done
wait "$CMD_PID" 2>/dev/null; final=$?      # bash keeps the exit status of the reaped child
[ "$final" -ne 127 ] && rc=$final
set -e
exit "$rc"
