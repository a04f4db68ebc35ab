#!/usr/bin/env bash
# Serves the site (default src/) at http://127.0.0.1:$PORT/ (default 8080): fastcgi-mono-server4 on $PORT+1 behind
# nginx, both on 127.0.0.1. Makes the database from the shipped schema when it is missing. Ctrl-C stops both.
set -eu
site=$(realpath "${1:-src}")
port=${PORT:-8080}
db=$site/App_Data/pos.db
[ -f "$db" ] || sqlite3 "$db" < "$site/App_Data/schema.sql"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap exit INT TERM
fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:$((port + 1)) &
nginx -p "$run" -e "$run/error.log" -c "$run/nginx.conf" &
echo "serving $site at http://127.0.0.1:$port/"
wait -n
