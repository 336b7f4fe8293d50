#!/bin/bash
# The stand-in LAN (shared/design.md): the tool in one network namespace, two stand-in gateways in another.
cd "$(dirname "$0")/.." && dotnet build src -v q || exit 1
ip netns add gwtool && ip netns add gwlan || exit 1
trap 'kill $(jobs -p); wait; ip netns del gwtool; ip netns del gwlan' EXIT
ip link add veth-tool netns gwtool type veth peer name veth-lan netns gwlan
ip -n gwtool addr add 10.9.0.1/24 dev veth-tool
ip -n gwlan addr add 10.9.0.2/24 dev veth-lan
ip -n gwtool link set lo up; ip -n gwtool link set veth-tool up
ip -n gwlan link set lo up; ip -n gwlan link set veth-lan up
ip netns exec gwlan python3 stubs/gateway.py 00:11:22:33:44:01 192.168.1.10 255.255.255.0 192.168.1.1 &
ip netns exec gwlan python3 stubs/gateway.py 00:11:22:33:44:02 172.16.0.20 255.255.0.0 172.16.0.1 &
ip netns exec gwtool dotnet src/bin/Debug/net10.0/GatewayIPTool.dll
