# Source this: starts OpenSSH's sshd on 127.0.0.1 at a free port, serving SFTP (internal-sftp) to a
# test user with a password, its key and config in the folder given as $1; exports SFTP_HOST, SFTP_PORT,
# SFTP_USER, SFTP_PASSWORD and SFTP_SERVER_PID (kill it to stop the server). Needs root.
dir=$1
export SFTP_HOST=127.0.0.1 SFTP_USER=privarosftp SFTP_PASSWORD=privaro-sftp-test
export SFTP_PORT=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
id "$SFTP_USER" >/dev/null 2>&1 || useradd -m -s /bin/sh "$SFTP_USER"
echo "$SFTP_USER:$SFTP_PASSWORD" | chpasswd
mkdir -p /run/sshd
ssh-keygen -q -t ed25519 -N "" -f "$dir/ssh_host_key"
cat > "$dir/sshd_config" <<CONF
Port $SFTP_PORT
ListenAddress $SFTP_HOST
HostKey $dir/ssh_host_key
PidFile $dir/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
PermitRootLogin no
AllowUsers $SFTP_USER
Subsystem sftp internal-sftp
CONF
/usr/sbin/sshd -D -e -f "$dir/sshd_config" 2>"$dir/sshd.log" &
export SFTP_SERVER_PID=$!
for _ in $(seq 50); do (exec 3<>"/dev/tcp/$SFTP_HOST/$SFTP_PORT") 2>/dev/null && break; sleep 0.1; done
