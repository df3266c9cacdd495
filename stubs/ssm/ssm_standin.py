# Stands in for the SSM server's web API (a server that manages other machines; it cannot be had
# here). HTTPS on each SSM address of the data file, state kept in that JSON file. Its certificate
# (ssm_standin.pem beside the data file, made at the first start for the addresses served, key in
# ssm_standin.key; delete both to serve other addresses) is validated normally: trust it once with
# `cert-sync --user <data folder>/ssm_standin.pem`.
# Settings: SSM_STANDIN_DATA (data file, default data.json beside this script), SSM_STANDIN_PORT
# (default 8443), SSM_STANDIN_ADDRESSES (comma list of loopback addresses to listen on, default the
# data file's 127.x keys), SSM_STANDIN_TASK_POLLS (RUNNING answers before a task is done, default 1).
import base64, ipaddress, json, os, re, secrets, signal, ssl, subprocess, sys
import threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

DATA = os.environ.get("SSM_STANDIN_DATA") or os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json")
PORT = int(os.environ.get("SSM_STANDIN_PORT") or 8443)
POLLS = int(os.environ.get("SSM_STANDIN_TASK_POLLS") or 1)
TOKEN_LIFE = 3600
HOST_FIELDS = ["HostOID", "HostName", "Address", "Type", "Status", "StateType", "StatusInformation", "LastCheck"]
SERVICE_FIELDS = ["ServiceOID", "ServiceName", "Status", "StateType", "StatusInformation", "LastCheck"]
EXPORTS = ["AssetInfo", "SysUtil", "BmcCfg", "DmiInfo", "BiosCfg", "BmcLog"]

lock = threading.RLock()
state = {"data": {}, "mtime": None}
tokens = {}  # token -> (SSM address, expiry)
tasks = {}   # task id -> {url, polls, status, message, result}


def load():
    """Reads the data file again when it changed on disk (a hand edit shows on the next request)."""
    mtime = os.stat(DATA).st_mtime_ns
    if mtime != state["mtime"]:
        with open(DATA, encoding="utf-8") as f:
            state["data"] = json.load(f)
        state["mtime"] = mtime


def save():
    with open(DATA + ".tmp", "w", encoding="utf-8") as f:
        json.dump(state["data"], f, indent=1)
    os.replace(DATA + ".tmp", DATA)
    state["mtime"] = os.stat(DATA).st_mtime_ns


def text(raw):
    try:
        return raw.decode("utf-8-sig")
    except UnicodeDecodeError:
        return raw.decode("latin-1")


def form(content_type, body):
    """multipart/form-data -> {name: (value bytes, filename or None)}."""
    m = re.search(r'boundary="?([^";]+)', content_type or "")
    fields = {}
    if m:
        for part in (b"\r\n" + body).split(b"\r\n--" + m.group(1).encode())[1:]:
            if part.startswith(b"--"):
                break
            head, _, value = part.partition(b"\r\n\r\n")
            name, filename = re.search(rb'name="([^"]*)"', head), re.search(rb'filename="([^"]*)"', head)
            if name:
                fields[text(name.group(1))] = (value, text(filename.group(1)) if filename else None)
    return fields


def ranges(search_range):
    """'192.0.2.20-192.0.2.30,192.0.2.40-45,192.0.2.50' -> [(low, high), ...]; ValueError if bad."""
    out = []
    for item in search_range.split(","):
        low, _, high = item.strip().partition("-")
        low = ipaddress.ip_address(low.strip())
        high = high.strip() or str(low)
        if "." not in high:
            high = str(low).rsplit(".", 1)[0] + "." + high
        out.append((low, ipaddress.ip_address(high)))
    return out


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, code, obj=None, body=None):
        data = (json.dumps(obj) if body is None else body).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/json" if body is None else "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        if self.headers.get("Transfer-Encoding", "").lower() != "chunked":
            return self.rfile.read(int(self.headers.get("Content-Length") or 0))
        out = b""
        while True:
            size = int(self.rfile.readline().split(b";")[0], 16)
            if size == 0:
                while self.rfile.readline() not in (b"\r\n", b"\n", b""):
                    pass
                return out
            out += self.rfile.read(size)
            self.rfile.readline()

    def do_GET(self):
        self.serve("GET")

    def do_POST(self):
        self.serve(self.headers.get("X-HTTP-Method-Override", "POST").upper())

    def do_PUT(self):
        self.serve("PUT")

    def do_DELETE(self):
        self.serve("DELETE")

    def serve(self, method):
        body = self.body()
        address, port = self.server.server_address[:2]
        url = urlsplit(self.path)
        path = url.path.rstrip("/").split("/")
        if path[:3] != ["", "SSMWeb", "api"]:
            return self.reply(404, {"error": "not found"})
        with lock:
            load()
            server = state["data"].get(address)
            if path[3:] == ["oauth", "token"] and method == "POST":
                return self.token(server, address)
            auth = self.headers.get("Authorization", "")
            token = tokens.get(auth[7:]) if auth.startswith("Bearer ") else None
            if server is None or token is None or token[0] != address or token[1] < time.time():
                return self.reply(401, {"error": "invalid_token"})
            self.route(method, path[3:], parse_qs(url.query), body, server, "https://%s:%d/SSMWeb/api/Tasks/" % (address, port))

    def token(self, server, address):
        # Only the Basic header counts; the form body (grant_type, username, password) is ignored.
        auth = self.headers.get("Authorization", "")
        user, pw = "", None
        if auth.startswith("Basic "):
            try:
                user, _, pw = text(base64.b64decode(auth[6:])).partition(":")
            except ValueError:
                pass
        if server is None or pw is None or server.get("Users", {}).get(user) != pw:
            return self.reply(401, {"error": "invalid_client"})
        token = secrets.token_hex(16)
        tokens[token] = (address, time.time() + TOKEN_LIFE)
        self.reply(200, {"access_token": token, "token_type": "bearer", "expires_in": TOKEN_LIFE, "scope": "read write"})

    def task(self, tasks_url, ok, message, result=None):
        """Starts an asynchronous task: 202 with its status URL (and result URL for exports)."""
        tid = secrets.token_hex(8)
        tasks[tid] = {"url": tasks_url, "polls": 0, "status": "FINISHED" if ok else "FAILED",
                      "message": message, "result": result or ""}
        data = {"location": tasks_url + tid}
        if result is not None:
            data["resultURL"] = [tasks_url + tid + "/Result"]
        self.reply(202, {"data": data})

    def route(self, method, p, query, body, server, tasks_url):
        hosts = server.setdefault("Hosts", [])
        fields = query.get("fields", [""])[0].split(",") if "fields" in query else None
        size = int(query.get("size", ["2000"])[0])
        if p == ["Version"] and method == "GET":
            return self.reply(200, {"data": {"Version": server.get("Version", "")}})
        if p[:1] == ["Tasks"] and len(p) in (2, 3) and method == "GET":
            t = tasks.get(p[1])
            if t is None or t["url"] != tasks_url:
                return self.reply(404, {"error": "no such task"})
            if len(p) == 3:
                return self.reply(200, body=t["result"])
            if t["polls"] < POLLS:
                t["polls"] += 1
                return self.reply(200, {"data": {"status": "RUNNING", "message": "Task is running"}})
            return self.reply(200, {"data": {"status": t["status"], "message": t["message"]}})
        if p == ["Hosts"] and method == "GET":
            return self.reply(200, {"data": [{k: h.get(k, "") for k in fields or HOST_FIELDS} for h in hosts[:size]]})
        if p[:2] == ["Hosts", "Discovery"] and len(p) == 3 and method == "POST":
            return self.discover(server, p[2], form(self.headers.get("Content-Type"), body), tasks_url)
        host = next((h for h in hosts if p[:1] == ["Hosts"] and len(p) > 1 and h["HostOID"] == p[1]), None)
        if host is None:
            return self.reply(404, {"error": "not found"})
        what = "/".join(p[2:])
        if method == "DELETE" and what == "":
            hosts.remove(host)
            server.setdefault("Undiscovered", []).append(host)
            save()
            return self.reply(200, {"data": {"HostOID": host["HostOID"], "message": "Host deleted"}})
        if method == "GET" and what == "Services":
            return self.reply(200, {"data": [{k: s.get(k, "") for k in fields or SERVICE_FIELDS} for s in host.get("Services", [])[:size]]})
        if method == "GET" and what in ("ProductKeys", "Events"):
            return self.reply(200, {"data": host.get(what, [])})
        if method == "GET" and what.startswith("SystemInfo/") and what[11:] in host.get("SystemInfo", {}):
            return self.reply(200, {"data": host["SystemInfo"][what[11:]]})
        if method == "GET" and what == "PowerConsumption":
            return self.reply(200, {"data": {"PowerConsumption": host.get("PowerConsumption", 0)}})
        if method == "GET" and what in EXPORTS:
            content = host.get(what, "")
            return self.task(tasks_url, True, what + " exported", "".join(l + "\n" for l in content) if what == "BmcLog" else content)
        if method in ("POST", "PUT") and what in ("BmcCfg", "DmiInfo", "BiosCfg", "BmcFw", "BiosImage"):
            value, filename = form(self.headers.get("Content-Type"), body).get("file", (b"", None))
            if not value:
                return self.task(tasks_url, False, "No file was sent")
            if what in ("BmcFw", "BiosImage"):
                host[what] = {"File": filename, "Size": len(value), "Time": time.strftime("%Y-%m-%d %H:%M:%S")}
            else:
                host[what] = text(value)
            save()
            return self.task(tasks_url, True, what + " updated from " + re.split(r"[\\/]", filename or "upload")[-1])
        if method == "DELETE" and what == "BmcLog":
            host["BmcLog"] = []
            save()
            return self.task(tasks_url, True, "BMC log cleared")
        if method == "POST" and what == "IsoImage":
            f = form(self.headers.get("Content-Type"), body)
            url = text(f.get("image_url", (b"",))[0]).strip()
            if not url:
                return self.task(tasks_url, False, "No image URL")
            host["VirtualMedia"] = {"Mounted": True, "ImageURL": url, "User": text(f.get("id", (b"",))[0])}
            save()
            return self.task(tasks_url, True, "Mounted " + url)
        if method == "DELETE" and what == "IsoImage":
            if not host.get("VirtualMedia", {}).get("Mounted"):
                return self.task(tasks_url, False, "No image is mounted")
            host["VirtualMedia"] = {"Mounted": False, "ImageURL": "", "User": ""}
            save()
            return self.task(tasks_url, True, "Image unmounted")
        self.reply(404, {"error": "not found"})

    def discover(self, server, kind, f, tasks_url):
        """Moves the undiscovered machines of this type in the search range into the host list."""
        if kind not in ("Agentless", "IPMI", "AgentManaged"):
            return self.reply(404, {"error": "not found"})
        value = lambda name: text(f.get(name, (b"",))[0])
        try:
            wanted = ranges(value("search_range"))
        except ValueError:
            return self.task(tasks_url, False, "Invalid search range")
        pool = server.setdefault("Undiscovered", [])
        found = [m for m in pool if m.get("Type") == kind
                 and any(lo <= ipaddress.ip_address(m["Address"]) <= hi for lo, hi in wanted)
                 and (kind != "IPMI" or "IPMIUser" not in m
                      or (m["IPMIUser"], m.get("IPMIPassword")) == (value("ipmi_id"), value("ipmi_password")))]
        for m in found:
            pool.remove(m)
            server["Hosts"].append(m)
        save()
        self.task(tasks_url, True, "%d host(s) discovered" % len(found))


def main():
    with lock:
        load()
    addresses = [a.strip() for a in (os.environ.get("SSM_STANDIN_ADDRESSES") or "").split(",") if a.strip()] \
        or [a for a in state["data"] if a.startswith("127.")]
    if not addresses or not all(ipaddress.ip_address(a).is_loopback for a in addresses):
        sys.exit("ssm stand-in: listens on loopback addresses only: %s" % addresses)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        # Mono matches an address against the DNS entries, other clients against the IP entries.
        cert, key = os.path.join(os.path.dirname(DATA), "ssm_standin.pem"), os.path.join(os.path.dirname(DATA), "ssm_standin.key")
        if not os.path.exists(cert):
            subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                            "-subj", "/CN=SSM stand-in", "-addext", "subjectAltName=" + ",".join("IP:%s,DNS:%s" % (a, a) for a in addresses),
                            "-keyout", key, "-out", cert], check=True, capture_output=True)
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(cert, key)
        for a in addresses:
            httpd = ThreadingHTTPServer((a, PORT), Handler)
            httpd.socket = context.wrap_socket(httpd.socket, server_side=True, do_handshake_on_connect=False)
            threading.Thread(target=httpd.serve_forever, daemon=True).start()
            print("SSM stand-in listening on https://%s:%d (data %s)" % (a, PORT, DATA), flush=True)
        threading.Event().wait()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
