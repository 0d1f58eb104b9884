#!/usr/bin/env bash
# Serves the GetFile page of a migrated site: copies src/GetFile.aspx, its code file and the stand-in
# assembly (build it first: dotnet build src) into the target folder, then runs nginx on 127.0.0.1:PORT
# in front of fastcgi-mono-server4 until stopped (Ctrl+C).
# Usage: bash serve-page.sh <migrated target folder> [port, 8080] [fastcgi port, 9000]
set -euo pipefail
repo=$(cd "$(dirname "$0")" && pwd)
site=$(cd "$1" && pwd)
port=${2:-8080}
fcgi=${3:-9000}
cp "$repo/src/GetFile.aspx" "$repo/src/GetFile.aspx.cs" "$site/"
mkdir -p "$site/bin"
cp "$repo/stubs/bin/Debug/net48/CMS.Stubs.dll" "$site/bin/"

run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off; master_process off; pid $run/nginx.pid;
events { }
http {
  access_log off;
  client_body_temp_path $run; fastcgi_temp_path $run; proxy_temp_path $run; uwsgi_temp_path $run; scgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF

MONO_IOMAP=all mono /usr/lib/mono/4.5/fastcgi-mono-server4.exe /applications=/:"$site" /socket=tcp:127.0.0.1:"$fcgi" &
server=$!
trap 'kill $server 2>/dev/null; rm -rf "$run"' EXIT
nginx -e "$run/error.log" -c "$run/nginx.conf"
