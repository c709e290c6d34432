#!/usr/bin/env bash
# Builds the module into this example site and serves it with nginx and fastcgi-mono-server4 on
# 127.0.0.1:$PORT (8080 unless PORT is set; the FastCGI socket takes the next port), in the
# foreground until stopped with Ctrl+C. Mail lands in /tmp/zalrivel-example-mail, as Web.config says.
set -euo pipefail
site=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
run=$(mktemp -d)

dotnet build "$site/../src" -o "$site/bin" -v q -nologo
rm -rf "$site/Mvc" && mkdir -p "$site/Mvc" /tmp/zalrivel-example-mail && cp -r "$site/../src/Mvc/Views" "$site/Mvc/"

cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $run;
    fastcgi_temp_path $run;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:$((port + 1));
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

cd "$site"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
trap 'kill $! 2>/dev/null' EXIT
echo "Serving http://127.0.0.1:$port/"
nginx -c "$run/nginx.conf"
