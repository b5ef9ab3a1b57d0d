#!/usr/bin/env python3
# Stand-in for the V.Dream update server, which cannot be had here. It lays out a folder of
# release files from its arguments and serves it over HTTP with python3's http.server:
#   check-version/vdream-latest                                     the version text
#   downloads/vdream/releases/vX.Y/vdream-vX.Y-win-installer.exe    an installer of the given size
# Use: python3 stubs/servidor_actualizaciones.py VERSION INSTALLER_BYTES [PORT]  (0 picks a free port)
# It prints the address to give the updater as VDREAM_UPDATE_HOST, then serves until stopped.
import functools
import http.server
import os
import sys
import tempfile

version, tamano = sys.argv[1], int(sys.argv[2])
puerto = int(sys.argv[3]) if len(sys.argv) > 3 else 0
carpeta = tempfile.mkdtemp(prefix="vdream-actualizaciones-")
os.makedirs(os.path.join(carpeta, "check-version"))
with open(os.path.join(carpeta, "check-version", "vdream-latest"), "w") as f:
    f.write(version)

# The release folder is named after the version's first two numbers, as the updater asks for it.
partes = version.strip().split(".")
if len(partes) >= 2 and partes[0].isdigit() and partes[1].isdigit():
    ruta = f"v{int(partes[0])}.{int(partes[1])}"
    releases = os.path.join(carpeta, "downloads", "vdream", "releases", ruta)
    os.makedirs(releases)
    with open(os.path.join(releases, f"vdream-{ruta}-win-installer.exe"), "wb") as f:
        f.write(os.urandom(tamano))

manejador = functools.partial(http.server.SimpleHTTPRequestHandler, directory=carpeta)
servidor = http.server.ThreadingHTTPServer(("127.0.0.1", puerto), manejador)
print(f"http://127.0.0.1:{servidor.server_address[1]}", flush=True)
servidor.serve_forever()
