#!/usr/bin/env bash
# Serves a net48 ASP.NET application folder (the server agent TalleRex.Server, the portal TalleRex.Portal.Modules) under Mono:
# fastcgi-mono-server4 behind nginx, on 127.0.0.1:PORT. Build the application first. Mono's file watcher is off (it
# would take every inotify instance of the user): a rebuilt bin, an edited web.config or page is taken only after
# stop and start. Needs mono-fastcgi-server4 and nginx-light (apt-get install).
# Usage: tools/serve-aspnet.sh APP_FOLDER PORT      (stop: tools/serve-aspnet.sh stop PORT)
set -euo pipefail
run=/tmp/tallerex-serve-$2
if [ "$1" = stop ]; then
  [ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop || true
  [ -f "$run/fcgi.pid" ] && kill "$(cat "$run/fcgi.pid")" 2>/dev/null || true
  exit 0
fi
app=$(cd "$1" && pwd); port=$2; fcgi=$((port + 1000))
mkdir -p "$run/logs"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/logs/error.log;
events { worker_connections 64; }
http {
  access_log $run/logs/access.log;
  client_body_temp_path $run/body; fastcgi_temp_path $run/fcgi; proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $app;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      # Mono compiles the site on its first request (over a minute): nginx waits for it.
      fastcgi_read_timeout 600s;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
MONO_IOMAP=all MONO_MANAGED_WATCHER=disabled nohup fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:$fcgi > "$run/logs/fcgi.log" 2>&1 &
echo $! > "$run/fcgi.pid"
nginx -c "$run/nginx.conf"
echo "serving $app on http://127.0.0.1:$port/ (logs in $run/logs)"
