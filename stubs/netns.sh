#!/bin/sh
# Stand-in network for discovery: creates, once, the project's own network namespace (lo up, a
# veth pair up, e000::1/128 on one end, so that Mono counts an adapter as multicast-ready) and
# runs the given command inside it. All traffic inside stays on the namespace's loopback.
set -e
NS=rmp8
if ! ip netns list | grep -qw "^$NS"; then
    ip netns add $NS
    ip -n $NS link set lo up
    ip -n $NS link add v0 type veth peer name v1
    ip -n $NS link set v0 up
    ip -n $NS link set v1 up
    ip -n $NS addr add e000::1/128 dev v0 nodad
fi
exec ip netns exec $NS "$@"
