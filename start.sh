#!/usr/bin/env bash
# Builds the page, prepares its MariaDB database and serves src/Caltalio on 127.0.0.1:$PORT (8080) until stopped.
set -e
cd "$(dirname "$0")"
port=${PORT:-8080}
root=$PWD/src/Caltalio
dotnet build src/Caltalio/Caltalio.csproj -nologo -v q
service mariadb status >/dev/null || service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS caltalio; CREATE USER IF NOT EXISTS caltalio@localhost IDENTIFIED BY 'caltalio';
    GRANT ALL ON caltalio.* TO caltalio@localhost"
[ -n "$(mysql -N caltalio -e 'SHOW TABLES')" ] || mysql caltalio < src/Caltalio/App_Data/schema.sql

run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $root;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$((port + 1)) &
mono=$!
nginx -c "$run/nginx.conf" -g 'daemon off;' &
web=$!
trap 'kill $mono $web; wait; rm -rf "$run"' EXIT
trap exit TERM INT
echo "Serving http://127.0.0.1:$port/Inventory/monthlystock_new.aspx?StaffID=1&StaffRoleID=1&LangID=2"
wait
