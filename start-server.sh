#!/usr/bin/env bash
# Starts the Web API: Mono's FastCGI server behind nginx on 127.0.0.1 (IIS's replacement).
# Builds the app when it has not been built, and makes the SQLite database from the schema when it
# is missing. PORT (default 8080) is nginx's port, FCGI_PORT (default 9000) the FastCGI server's.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
app="$root/002_RenraLix"
port=${PORT:-8080}
fcgi=${FCGI_PORT:-9000}
[ -f "$app/bin/RenraLix.dll" ] || dotnet build "$app/RenraLix.csproj"
mkdir -p "$app/App_Data"
[ -f "$app/App_Data/erp.db" ] || sqlite3 "$app/App_Data/erp.db" < "$root/001_ErpEntityLibrary/src/Model/Erp.sqlite.sql"
run="$root/.run"
mkdir -p "$run/tmp"
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/tmp;
  fastcgi_temp_path $run/tmp;
  proxy_temp_path $run/tmp;
  uwsgi_temp_path $run/tmp;
  scgi_temp_path $run/tmp;
  server {
    listen 127.0.0.1:$port;
    location / { fastcgi_pass 127.0.0.1:$fcgi; include /etc/nginx/fastcgi.conf; }
  }
}
CONF
export MONO_IOMAP=all
# The code logs to C:\ErpRestLog.txt; with MONO_IOMAP that is C:/ErpRestLog.txt under the working folder.
mkdir -p "$run/C:"
cd "$run"
fastcgi-mono-server4 --applications=/:"$app" --socket=tcp:127.0.0.1:$fcgi > "$run/fastcgi.log" 2>&1 &
fcgi_pid=$!
# The price-notification service that FiyatBildirimProxy forwards to (stand-in, stubs/).
python3 "$root/stubs/fiyat_bildirim_servisi.py" 5001 > "$run/fiyat-bildirim.log" 2>&1 &
stub_pid=$!
# The e-invoice integrator (stand-in, stubs/), at the address Web.config's serviceModel client names.
python3 "$root/stubs/entegrator_servisi.py" 5002 > "$run/entegrator.log" 2>&1 &
integrator_pid=$!
trap 'kill $fcgi_pid $stub_pid $integrator_pid 2>/dev/null' EXIT
nginx -c "$run/nginx.conf"
