#!/usr/bin/env python3
# Stand-in for the worker node (the HTTP server on the other end of 004's HttpProxy), which is
# not in this repository. It answers the paths and JSON shapes that HttpProxy, its request classes,
# OutputFileResult, StaticInfo and StatusInfo use, from the requests it gets; it runs no job.
# Start: worker-node-standin.py <port> [--cert FILE --key FILE] [--service TYPE:ID[:CAD_VERSION]]...
import json, os, ssl, sys, uuid
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs

components = {}  # uuid -> {"info": EnqueueInfo as sent, "status": ...}


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, text):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def component(self, component_uuid):
        if component_uuid not in components:
            self.answer(404, "unknown component " + str(component_uuid))
            return None
        return components[component_uuid]

    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        path = url.path.strip("/")
        if path == "ping":
            self.answer(200, "true")
        elif path == "protocol_version":
            self.answer(200, "1")
        elif path == "queue_size":
            self.answer(200, str(sum(1 for c in components.values() if c["status"] == "queued")))
        elif path == "static_info":
            self.answer(200, json.dumps([{"label": LABEL, "service_list": SERVICES}]))
        elif path == "status":
            c = self.component(query.get("component_uuid"))
            if c:
                done = c["status"] == "finished"
                self.answer(200, json.dumps({"status": c["status"], "result_code": 0 if done else None,
                                             "progress": 100 if done else 0, "error": None, "message": ""}))
        elif path == "output_file_result":
            c = self.component(query.get("component_uuid"))
            if c:
                params = c["info"].get("parameter_set") or {}
                workdir = c["info"].get("workdir") or ""
                self.answer(200, json.dumps({
                    "mainfile": {k: v for k, v in params.items() if k in ("outputfile", "targetfile")},
                    "otherfiles": {},
                    "logfiles": {"log": os.path.join(workdir, "log.txt")}}))
        else:
            self.answer(404, "unknown path " + path)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        try:
            body = json.loads(self.rfile.read(length).decode("utf-8") or "{}")
        except ValueError:
            self.answer(400, "bad json")
            return
        path = urlparse(self.path).path.strip("/")
        if path == "enqueue":
            component_uuid = str(uuid.uuid4())
            components[component_uuid] = {"info": body, "status": "queued"}
            self.answer(200, component_uuid)
        elif path == "check_accessibility":
            self.answer(200, "true" if os.path.exists(body.get("file_path") or "") else "false")
        elif path == "terminate":
            for component_uuid in body.get("component_uuids") or []:
                if component_uuid in components:
                    components[component_uuid]["status"] = "terminated"
            self.answer(200, "")
        elif path == "fetch_work":
            c = self.component(body.get("component_uuid"))
            if c:
                c["status"] = "finished"
                self.answer(200, "")
        elif path == "delete_component":
            if self.component(body.get("component_uuid")):
                del components[body["component_uuid"]]
                self.answer(200, "")
        else:
            self.answer(404, "unknown path " + path)

    def log_message(self, fmt, *args):
        sys.stderr.write("worker-node-standin: " + (fmt % args) + "\n")


def option(name):
    return [sys.argv[i + 1] for i, a in enumerate(sys.argv[:-1]) if a == name]


if __name__ == "__main__":
    port = int(sys.argv[1])
    LABEL = "worker_node_%d" % port
    SERVICES = []
    for spec in option("--service"):
        parts = spec.split(":")
        SERVICES.append({"type": parts[0], "service_id": parts[1],
                         "cad_version": parts[2] if len(parts) > 2 else None})
    server = HTTPServer(("127.0.0.1", port), Handler)
    if option("--cert"):
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(option("--cert")[0], option("--key")[0])
        server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()
