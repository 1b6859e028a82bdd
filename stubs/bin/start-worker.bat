#!/usr/bin/env python3
# Stand-in for the worker's start script <install>/bin/start-worker.bat (worker protocol 1), which
# belongs to the worker node's install, outside this repository. Arguments as 009's Worker gives
# them: -c"<ServiceConfig.xml>" -pN [-g<guid>] starts the worker-node stand-in on port N (HTTPS when
# the file sets the TLS certificate and key), and -t stops it; see start-worker-node.bat beside it.
import importlib.machinery, os, sys

HERE = os.path.dirname(os.path.abspath(__file__))
scripts = importlib.machinery.SourceFileLoader("start_worker_node", os.path.join(HERE, "start-worker-node.bat")).load_module()

if __name__ == "__main__":
    args = sys.argv[1:]
    config = next(a[2:].strip('"') for a in args if a.startswith("-c"))
    port = next(int(a[2:]) for a in args if a.startswith("-p"))
    sys.exit(scripts.run(config, "stop" if "-t" in args else "start", port))
