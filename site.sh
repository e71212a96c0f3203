#!/usr/bin/env bash
# Runs the Test Method page on this machine: MariaDB, fastcgi-mono-server4 and nginx on loopback.
#   ./site.sh start   starts it all and prints the sign-in page's address; Ctrl-C stops it
#   ./site.sh test    starts it all, runs the tests, then stops what it started
set -euo pipefail
cd "$(dirname "$0")"
run=/tmp/testmethod-site
url=http://localhost:${PORT:-8080}
mkdir -p "$run"
stop=""
if ! service mariadb status >/dev/null; then
  service mariadb start >/dev/null
  stop="service mariadb stop >/dev/null"
fi
trap 'eval "$stop"' EXIT
mariadb < src/App_Data/schema.sql
dotnet build src -nologo -v q
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
stop="kill $!; $stop"
cat >"$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path $run; proxy_temp_path $run; fastcgi_temp_path $run; uwsgi_temp_path $run; scgi_temp_path $run;
  server {
    listen 127.0.0.1:${PORT:-8080};
    root $PWD/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
nginx -c "$run/nginx.conf" &
stop="kill $!; $stop"
timeout 120 bash -c "until curl -sf -o /dev/null $url/frmLogin.aspx; do sleep 1; done"
echo "Sign in at $url/frmLogin.aspx"
if [ "${1:-}" = test ]; then SITE_URL=$url dotnet test tests; else wait; fi
