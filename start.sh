#!/usr/bin/env bash
# Starts GaldaLia here: MariaDB with db/ loaded, the SQL Server stand-in, fastcgi-mono-server4 and nginx.
# ./start.sh         builds, (re)starts everything with a fresh database, prints the base URL
# ./start.sh stop    stops what an earlier start left running
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
# GALDALIA_PORT_OFFSET moves every port (to run a second copy beside this one)
RUN="$ROOT/run"
OFF=${GALDALIA_PORT_OFFSET:-0}
MYSQL_PORT=$((3307+OFF)) TDS_PORT=$((14330+OFF)) FCGI_PORT=$((9000+OFF)) HTTP_PORT=$((8080+OFF))

stop() {
  local pids=""
  for p in nginx fastcgi tds mariadb; do
    if [ -f "$RUN/$p.pid" ]; then pids="$pids $(cat "$RUN/$p.pid")"; kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true; rm -f "$RUN/$p.pid"; fi
  done
  for pid in $pids; do
    for _ in $(seq 1 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  done
}

wait_port() {
  for _ in $(seq 1 120); do (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.5; done
  echo "nothing answers on port $1 (see $RUN/*.log)" >&2; exit 1
}

stop
[ "${1:-}" = stop ] && exit 0
mkdir -p "$RUN/tmp"

dotnet build -v q -nologo "$ROOT/GaldaLia.csproj" >/dev/null
dotnet build -v q -nologo -c Release "$ROOT/stubs/SqlServer/SqlServerStandIn.csproj" >/dev/null

# MariaDB, a private instance under run/, with a fresh database from db/
if [ ! -d "$RUN/mysql/mysql" ]; then
  mariadb-install-db --no-defaults --datadir="$RUN/mysql" --user=root --auth-root-authentication-method=normal >"$RUN/mariadb-install.log" 2>&1
fi
mariadbd --no-defaults --datadir="$RUN/mysql" --socket="$RUN/mysql.sock" --port=$MYSQL_PORT --bind-address=127.0.0.1 \
  --user=root --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.log" --character-set-server=utf8mb4 >>"$RUN/mariadb.log" 2>&1 &
wait_port $MYSQL_PORT
SQL="mariadb --no-defaults -uroot --socket=$RUN/mysql.sock"
$SQL -e "DROP DATABASE IF EXISTS galdalia; CREATE DATABASE galdalia CHARACTER SET utf8mb4;"
for f in "$ROOT"/db/*.sql; do $SQL galdalia < "$f"; done

# the SQL Server stand-in (TDS on 127.0.0.1, handing on to MariaDB)
nohup dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll" --port $TDS_PORT \
  --mysql "Server=127.0.0.1;Port=$MYSQL_PORT;User ID=root;Password=" >"$RUN/tds.log" 2>&1 &
echo $! > "$RUN/tds.pid"
wait_port $TDS_PORT

# the ASP.NET host: fastcgi-mono-server4 (working folder run/, where the document store writes; UK culture) behind nginx
WEB="$ROOT/web"
if [ "$OFF" != 0 ]; then
  WEB="$RUN/web"; rm -rf "$WEB"; cp -r "$ROOT/web" "$WEB"
  sed -i "s/127.0.0.1,14330/127.0.0.1,$TDS_PORT/" "$WEB/Web.config"
fi
cd "$RUN"
LANG=en_GB.UTF-8 nohup fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT >"$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
wait_port $FCGI_PORT
sed "s/127.0.0.1:8080/127.0.0.1:$HTTP_PORT/; s/127.0.0.1:9000/127.0.0.1:$FCGI_PORT/" "$ROOT/conf/nginx.conf" > "$RUN/nginx.conf"
nginx -p "$RUN/" -c "$RUN/nginx.conf" -e "$RUN/nginx-error.log"
wait_port $HTTP_PORT
echo "GaldaLia is running at http://127.0.0.1:$HTTP_PORT/"
