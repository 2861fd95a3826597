#!/usr/bin/env bash
# Installs (Debian packages, as root) and starts on loopback the hosts the tests and runs need:
# PostgreSQL, MariaDB, mosquitto, Redis, RabbitMQ, socat and pymodbus (device stand-ins), aiosmtpd (SMTP).
# Safe to run again: what is installed or running is left as it is.
set -euo pipefail

PKGS="postgresql mariadb-server mosquitto mosquitto-clients redis-server rabbitmq-server socat python3-pymodbus python3-serial python3-aiosmtpd"
missing=""
for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  if [ "$(id -u)" != "0" ]; then echo "hosts.sh: missing packages:$missing (run as root)"; exit 1; fi
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  # keep the packages' own service starts out of the way; this script starts what it needs below
  printf '#!/bin/sh\nexit 101\n' > /usr/sbin/policy-rc.d; chmod +x /usr/sbin/policy-rc.d
  apt-get install -y -qq $missing >/dev/null
  rm -f /usr/sbin/policy-rc.d
fi

up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_port() { for _ in $(seq 1 60); do up "$1" && return 0; sleep 1; done; echo "hosts.sh: port $1 did not open"; return 1; }

# PostgreSQL 15: user postgres / password postgres
if ! up 5432; then
  pg_ctlcluster 15 main start || true
  wait_port 5432
fi
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres';\"" >/dev/null

# MariaDB: user backend / password backend, may create databases
if ! up 3306; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  wait_port 3306
fi
mysql -uroot -e "CREATE USER IF NOT EXISTS 'backend'@'%' IDENTIFIED BY 'backend'; GRANT ALL ON *.* TO 'backend'@'%'; FLUSH PRIVILEGES;"

# mosquitto on 127.0.0.1:1883
if ! up 1883; then
  printf 'listener 1883 127.0.0.1\nallow_anonymous true\n' > /tmp/backend-mosquitto.conf
  mosquitto -d -c /tmp/backend-mosquitto.conf
  wait_port 1883
fi

# Redis on 127.0.0.1:6379
if ! up 6379; then
  redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save "" >/dev/null
  wait_port 6379
fi

# RabbitMQ on 127.0.0.1:5672 (guest/guest is allowed from loopback)
if ! up 5672; then
  export RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 ERL_EPMD_ADDRESS=127.0.0.1
  export RABBITMQ_SERVER_ADDITIONAL_ERL_ARGS="-kernel inet_dist_use_interface {127,0,0,1}"
  (HOME=/var/lib/rabbitmq rabbitmq-server >/dev/null 2>&1 &)
  wait_port 5672
fi
# Broker stand-ins, recording what they receive under /tmp/backend-standins/{kafka,servicebus}/<topic or queue>.jsonl:
# Kafka on 127.0.0.1:9092 (stubs/KafkaStandIn, librdkafka's mock cluster) and Azure Service Bus AMQP on
# 127.0.0.1:5673 (stubs/ServiceBusStandIn, rhea; development-emulator connection string).
SI=/tmp/backend-standins ROOT="$(cd "$(dirname "$0")/.." && pwd)"
mkdir -p $SI
if ! up 9092; then
  dotnet build "$ROOT/stubs/KafkaStandIn/KafkaStandIn.csproj" -c Release -o $SI/kafka-bin -nologo -v q >/dev/null
  (nohup dotnet $SI/kafka-bin/KafkaStandIn.dll --port 9092 --data $SI/kafka >$SI/kafka.log 2>&1 &)
  wait_port 9092
fi
if ! up 5673; then
  [ -d "$ROOT/stubs/ServiceBusStandIn/node_modules/rhea" ] || (cd "$ROOT/stubs/ServiceBusStandIn" && npm ci --no-audit --no-fund >/dev/null)
  (nohup node "$ROOT/stubs/ServiceBusStandIn/server.js" --port 5673 --data $SI/servicebus >$SI/servicebus.log 2>&1 &)
  wait_port 5673
fi
echo "hosts.sh: PostgreSQL 5432, MariaDB 3306, mosquitto 1883, Redis 6379, RabbitMQ 5672, Kafka 9092, Service Bus 5673 up"
