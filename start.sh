#!/bin/bash
# Starts the site as it is deployed here: MariaDB with the stand-in A+ database loaded,
# then fastcgi-mono-server4 behind nginx, serving SITE_DIR (default src/) on 127.0.0.1:PORT (default 8080; PORT+1 for FastCGI).
# Usage: ./start.sh [PORT [SITE_DIR]]; build first (dotnet build src). Ctrl-C stops it.
set -e
root=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
site=$(cd "${2:-$root/src}" && pwd)
service mariadb start >/dev/null
mariadb < "$root/stubs/aplus.sql"
[ -f "$site/App_Data/aspnetdb.sqlite" ] || sqlite3 "$site/App_Data/aspnetdb.sqlite" < "$site/App_Data/aspnetdb.sql"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$port;
    location / {
      root $site;
      fastcgi_pass 127.0.0.1:$((port + 1));
      include /etc/nginx/fastcgi_params;
      fastcgi_index Default.aspx;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
exec nginx -c "$run/nginx.conf" -g 'daemon off;'
