#!/usr/bin/env bash
# Hosts the portal: fastcgi-mono-server4 on the site, nginx in front, both on loopback.
#   ./host.sh [http-port] [fastcgi-port]     (8080 and 9000 by default; stop with Ctrl-C)
# The site's assemblies come from the build (dotnet build puts them in site/bin).
set -euo pipefail
site=$(cd "$(dirname "$0")/site" && pwd)
http_port=${1:-8080}
fastcgi_port=${2:-9000}
run=$(mktemp -d)
mkdir -p "$run/nginx-temp"
sed -e "s/127.0.0.1:8080/127.0.0.1:$http_port/" -e "s/127.0.0.1:9000/127.0.0.1:$fastcgi_port/" \
    -e "s|root \.;|root $site;|" "$site/nginx.conf" > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
cd "$site"
# Windows paths with backslashes in the portal's code are mapped by Mono.
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:$fastcgi_port &
nginx -p "$run" -c "$run/nginx.conf" &
echo "Portal: http://127.0.0.1:$http_port/library/aspx/Content.aspx?content=3f2504e0-4f89-41d3-9a0c-0305e82c3301"
wait
