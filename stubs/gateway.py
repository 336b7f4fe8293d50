# Stand-in for an LM gateway device (shared/design.md): answers search, gwset and reboot on UDP 9528.
import ipaddress, json, socket, sys

mac, ip, mask, gateway = sys.argv[1:5]
s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
s.bind(("", 9528))
while True:
    data, peer = s.recvfrom(65535)
    try:
        m = json.loads(data)
        topic = m["topic"]
    except (ValueError, KeyError, TypeError):
        continue
    if topic == "LMGateway/search":
        r = {"topic": "LMGateway/searchReply", "mac": mac, "ip": ip, "mask": mask, "gateway": gateway}
    elif topic in ("LMGateway/gwset", "LMGateway/reboot") and m.get("mac") == mac:
        r = {"topic": topic + "Reply", "mac": mac, "result": "ok"}
        if topic == "LMGateway/gwset":
            try:
                ip, mask, gateway = [str(ipaddress.IPv4Address(m[k])) for k in ("ip", "mask", "gateway")]
            except (ValueError, KeyError):
                r["result"] = "invalid address"
    else:
        continue
    s.sendto(json.dumps(r).encode(), peer)
