#!/bin/bash
# Starts the payroll application on 127.0.0.1 and prints its address; Ctrl-C stops it.
#   builds AlreRex if a source is newer than its bin/AlreRex.dll,
#   starts the SQL Server stand-in (stubs/SqlServer, port 14330, database from AlreRex/App_Data),
#   the stand-ins of the outside services (stubs/Services: bank, SMS, SMTP, attendance API; what they
#   receive goes to the logs folder printed below),
#   fastcgi-mono-server4 (Debian package mono-fastcgi-server4) serving AlreRex,
#   and nginx (nginx-light) in front of it.
# PORT (default 8080) and FCGI_PORT (default 9000) choose the ports.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
APP=$ROOT/AlreRex
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
SQL_PORT=14330
RUN=$(mktemp -d /tmp/alrerex.XXXXXX)
chmod 755 "$RUN"
PIDS=()

stop() {
    trap - INT TERM EXIT
    for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done
    wait 2>/dev/null || true
    echo "stopped (logs in $RUN)"
}
trap stop INT TERM EXIT

wait_port() {  # waits until 127.0.0.1:$1 accepts connections
    for _ in $(seq 1 120); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "nothing listens on 127.0.0.1:$1, see $2" >&2
    exit 1
}

if [ ! -f "$APP/bin/AlreRex.dll" ] || [ -n "$(find "$APP/Areas" "$APP/Models" "$APP/Global.asax.cs" "$APP/AlreRex.csproj" DaldeNix DraroTro PelriZa SylaTec \
        SpinePayCommon SpineDBHelper stubs/FarPoint stubs/OleDb stubs/SignalR stubs/SpineEssData -newer "$APP/bin/AlreRex.dll" -print -quit)" ]; then
    dotnet build "$APP/AlreRex.csproj"
fi

dotnet build stubs/SqlServer -c Release -o stubs/SqlServer/bin/start -v q -nologo
dotnet stubs/SqlServer/bin/start/SqlServerStandIn.dll --schema "$APP/App_Data/Schema.sql" --port "$SQL_PORT" \
    > "$RUN/sqlserver.log" 2>&1 &
PIDS+=($!)
wait_port "$SQL_PORT" "$RUN/sqlserver.log"

dotnet build stubs/Services -c Release -o stubs/Services/bin/start -v q -nologo
dotnet stubs/Services/bin/start/ServicesStandIn.dll --dir "$RUN/services" $([ "$(id -u)" = 0 ] || echo "--api1-port off") \
    > "$RUN/services.log" 2>&1 &
PIDS+=($!)
wait_port 2525 "$RUN/services.log"

MONO_IOMAP=all fastcgi-mono-server4 --applications="/:$APP" --socket="tcp:127.0.0.1:$FCGI_PORT" \
    > "$RUN/fastcgi.log" 2>&1 &
PIDS+=($!)
wait_port "$FCGI_PORT" "$RUN/fastcgi.log"

mkdir -m 777 "$RUN/tmp"
cat > "$RUN/nginx.conf" <<EOF
$([ "$(id -u)" = 0 ] && echo "user root;")
worker_processes 1;
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events { worker_connections 256; }
http {
    access_log off;
    client_max_body_size 100m;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $APP;
        location ~ ^/(obj|App_Data)/ { deny all; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF
nginx -c "$RUN/nginx.conf" &
PIDS+=($!)
wait_port "$PORT" "$RUN/nginx.log"

echo "AlreRex is at http://127.0.0.1:$PORT/ (sign in with company code SPINE, user admin, password admin123)."
echo "Logs in $RUN; Ctrl-C stops."
wait
