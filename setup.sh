#!/bin/sh
# Installs (as root) the Debian packages that the build, the tests and the start need. Safe to run again.
set -e
export DEBIAN_FRONTEND=noninteractive
PACKAGES="mono-complete libgdiplus fonts-dejavu-core python3-pyftpdlib libsqlite3-0 chromium chromium-driver dovecot-imapd dovecot-pop3d openssl"
missing=""
for p in $PACKAGES; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    apt-get install -y -qq --no-install-recommends $missing
fi
