#!/usr/bin/env bash
# Starts Sellerex on http://127.0.0.1:$PORT/ (default 8080): nginx in front of Debian's mono-fastcgi-server4,
# with the stand-ins in stubs/ (Agile integration server, BizTalk service) beside it. Builds first if needed. Data folders are under data/ (see src/Web.config).
#   ./start.sh        start (stops an earlier start first)
#   ./start.sh stop   stop what it started
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
AGILE_PORT=${AGILE_PORT:-8091}      # must match AgileServer in src/Web.config; 0 leaves the stand-in off
BIZTALK_PORT=${BIZTALK_PORT:-8092}  # must match the BizTalk endpoint in src/Web.config; 0 leaves it off
RUN=$ROOT/data/run

stop() {
  for f in "$RUN"/*.pid; do
    [ -f "$f" ] || continue
    kill -- -"$(cat "$f")" 2>/dev/null || kill "$(cat "$f")" 2>/dev/null || true
    rm -f "$f"
  done
}
if [ "${1:-}" = stop ]; then stop; exit 0; fi
stop

if [ ! -f src/bin/Sellerex.dll ] || [ -n "$(find src -name '*.cs' -newer src/bin/Sellerex.dll)" ]; then
  dotnet build src/Sellerex.csproj -nologo -v q
fi
if [ ! -f stubs/bin/Debug/net10.0/Stubs.dll ] || [ -n "$(find stubs -name '*.cs' -newer stubs/bin/Debug/net10.0/Stubs.dll)" ]; then
  dotnet build stubs/Stubs.csproj -nologo -v q
fi

mkdir -p data/mfr-edit data/mfr-view data/template data/json data/pdf-service data/biztalk data/logs "$RUN/tmp"
cp src/App_Data/Template.xml data/template/
cp -n src/App_Data/Json/*.json data/json/

cat > "$RUN/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/tmp/body;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/src;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF

setsid dotnet stubs/bin/Debug/net10.0/Stubs.dll "$AGILE_PORT" "$BIZTALK_PORT" data > data/logs/stubs.log 2>&1 &
echo $! > "$RUN/stubs.pid"
setsid fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:$FCGI_PORT > data/logs/fastcgi.log 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf" -p "$RUN/" -e "$RUN/nginx-error.log"

for _ in $(seq 1 120); do
  if curl -sf "http://127.0.0.1:$PORT/KeepSession/Index" > /dev/null; then
    echo "Sellerex: http://127.0.0.1:$PORT/"
    exit 0
  fi
  sleep 1
done
echo "Sellerex did not answer on port $PORT; see data/logs/fastcgi.log" >&2
exit 1
