#!/bin/bash
# Stand-in for Active Directory: OpenLDAP's slapd (Debian packages slapd, ldap-utils) on localhost,
# with the schema in ad.schema and the entries in seed.ldif, loaded fresh on every start.
# Usage: start.sh [stop]    Port: AD_STANDIN_PORT (3890), state folder: AD_STANDIN_DIR (/tmp/ExMixedFolders-ad)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${AD_STANDIN_PORT:-3890}"
dir="${AD_STANDIN_DIR:-/tmp/ExMixedFolders-ad}"
if [ -f "$dir/slapd.pid" ]; then
  pid="$(cat "$dir/slapd.pid")"
  kill "$pid" 2>/dev/null || true
  while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
fi
[ "${1:-}" = stop ] && exit 0
rm -rf "$dir" && mkdir -p "$dir/db"
cat > "$dir/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include $here/ad.schema
pidfile $dir/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
defaultsearchbase "dc=example,dc=com"
database mdb
suffix "dc=example,dc=com"
rootdn "cn=admin,dc=example,dc=com"
directory $dir/db
CONF
slapadd -q -f "$dir/slapd.conf" -l "$here/seed.ldif"
slapd -f "$dir/slapd.conf" -h "ldap://localhost:$port/"
for _ in $(seq 50); do
  ldapsearch -x -H "ldap://localhost:$port/" -b "dc=example,dc=com" -s base >/dev/null 2>&1 && exit 0
  sleep 0.2
done
echo "slapd did not answer on localhost:$port" >&2
exit 1
