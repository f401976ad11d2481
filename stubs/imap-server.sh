#!/usr/bin/env bash
# Stand-in for Gmail's IMAP server: Debian's dovecot on 127.0.0.1, one user from a passwd file,
# hierarchy separator "/", maildir with LAYOUT=fs, plaintext login (no TLS).
# Usage: stubs/imap-server.sh [port] [user] [password] [folder]   (defaults match src/App.config)
# Stop it with: kill "$(cat <folder>/run/master.pid)"
set -euo pipefail
port=${1:-10143}
user=${2:-archive@gmail.example}
password=${3:-imap-secret}
dir=${4:-/tmp/brabevio-imap}
mkdir -p "$dir/run" "$dir/home"
# dovecot refuses to run mail processes as uid 0, so the mail belongs to nobody.
chown nobody:nogroup "$dir/home"
echo "$user:{PLAIN}$password:$(id -u nobody):$(id -g nobody)::$dir/home/$user" > "$dir/passwd"
cat > "$dir/dovecot.conf" <<CONF
protocols = imap
listen = 127.0.0.1
base_dir = $dir/run
log_path = $dir/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
mail_location = maildir:~/Maildir:LAYOUT=fs
namespace inbox {
  inbox = yes
  separator = /
}
passdb {
  driver = passwd-file
  args = $dir/passwd
}
userdb {
  driver = passwd-file
  args = $dir/passwd
}
service imap-login {
  inet_listener imap {
    address = 127.0.0.1
    port = $port
  }
  inet_listener imaps {
    port = 0
  }
}
CONF
if [ -f "$dir/run/master.pid" ] && kill -0 "$(cat "$dir/run/master.pid")" 2>/dev/null; then
  pid=$(cat "$dir/run/master.pid")
  kill "$pid"
  while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
fi
dovecot -c "$dir/dovecot.conf" </dev/null >>"$dir/dovecot.log" 2>&1
for _ in $(seq 50); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0
  sleep 0.2
done
echo "dovecot did not start; see $dir/dovecot.log" >&2
exit 1
