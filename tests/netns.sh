#!/bin/sh
# Runs a command (the tests) in a network namespace of its own: loopback, and a veth pair
# (veth0 10.9.0.1, veth1 10.9.0.2) that the multicast route points at, so that the multicast a
# test sends to the library's fixed group stays inside it. Needs root (unshare -n, ip).
exec unshare -n sh -c 'ip link set lo up && ip link add veth0 type veth peer name veth1 &&
    ip addr add 10.9.0.1/24 dev veth0 && ip addr add 10.9.0.2/24 dev veth1 &&
    ip link set veth0 up && ip link set veth1 up && ip route add 224.0.0.0/4 dev veth0 &&
    exec "$@"' sh "$@"
