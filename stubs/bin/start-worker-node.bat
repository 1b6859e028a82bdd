#!/usr/bin/env python3
# Stand-in for the worker node's start script <install>/bin/start-worker-node.bat, which belongs to
# the worker node's install, outside this repository. It starts and stops the worker-node stand-in
# (worker-node-standin.py beside it) on a node's port:
#   start            every listen port of $ELY_CANVAS_CONFIG_DIR/ServiceConfig.xml
#   start N | N start   the node on port N        stop N | N stop   stop the node on port N
# A started node serves HTTPS when ServiceConfig.xml sets the TLS certificate and key; its output
# goes to $ELY_CANVAS_LOG_DIR/worker_node_<N>.log. The script lives as long as the nodes it started;
# started again for a running node, it stands for one more worker and lives as long as the node.
import os, signal, subprocess, sys, tempfile, time
import xml.etree.ElementTree as ElementTree

HERE = os.path.dirname(os.path.abspath(__file__))
STATE = os.path.join(tempfile.gettempdir(), "elysium-worker-nodes")


def pid_file(port):
    return os.path.join(STATE, "%d.pid" % port)


def read_config(path):
    root = ElementTree.parse(path).getroot()
    worker = root.find("./Property/WorkerConfiguration")
    tls = []
    if worker is not None and worker.get("tls_certificate_path") and worker.get("tls_private_key_path"):
        tls = ["--cert", worker.get("tls_certificate_path"), "--key", worker.get("tls_private_key_path")]
    ports = [int(g.get("listen_port")) for g in root.findall("./ServiceGroupList/ServiceGroup")]
    return ports, tls


def running(port):
    try:
        with open(pid_file(port)) as f:
            text = f.read()
        if not text:
            # Being started by another worker of the same node.
            return time.time() - os.path.getmtime(pid_file(port)) < 5
        os.kill(int(text), 0)
        return True
    except (OSError, ValueError):
        return False


def start(port, tls):
    """Starts the node on the port; None when the node runs already (the pid file is taken)."""
    os.makedirs(STATE, exist_ok=True)
    try:
        claim = os.open(pid_file(port), os.O_CREAT | os.O_EXCL | os.O_WRONLY)
    except FileExistsError:
        if running(port):
            return None
        os.remove(pid_file(port))
        return start(port, tls)
    log_dir = os.environ.get("ELY_CANVAS_LOG_DIR") or STATE
    os.makedirs(log_dir, exist_ok=True)
    log = open(os.path.join(log_dir, "worker_node_%d.log" % port), "a")
    node = subprocess.Popen([sys.executable, os.path.join(HERE, "worker-node-standin.py"), str(port)] + tls,
                            stdout=log, stderr=log, start_new_session=True)
    os.write(claim, str(node.pid).encode())
    os.close(claim)
    return node


def stop(port):
    try:
        with open(pid_file(port)) as f:
            pid = int(f.read())
        os.remove(pid_file(port))
        os.kill(pid, signal.SIGTERM)
    except (OSError, ValueError):
        return 1
    for _ in range(50):
        try:
            os.kill(pid, 0)
            time.sleep(0.1)
        except OSError:
            break
    return 0


def run(config_path, mode, port):
    ports, tls = read_config(config_path) if os.path.exists(config_path) else ([], [])
    if mode == "stop":
        return stop(port)
    # From here the script waits as long as its nodes: it lets go of its caller's output.
    quiet = os.open(os.devnull, os.O_RDWR)
    os.dup2(quiet, 1)
    os.dup2(quiet, 2)
    nodes = [start(p, tls) for p in ([port] if port is not None else ports)]
    for p, node in zip([port] if port is not None else ports, nodes):
        if node is None:
            # One more worker on a running node (WorkerNum > 1): it lives as long as the node.
            while running(p):
                time.sleep(0.5)
    for node in nodes:
        if node is not None:
            node.wait()
    return 0


if __name__ == "__main__":
    args = sys.argv[1:]
    mode = next(a for a in args if not a.isdigit())
    port = next((int(a) for a in args if a.isdigit()), None)
    sys.exit(run(os.path.join(os.environ.get("ELY_CANVAS_CONFIG_DIR", "."), "ServiceConfig.xml"), mode, port))
