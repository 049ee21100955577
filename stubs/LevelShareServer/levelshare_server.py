#!/usr/bin/env python3
# Stand-in for the level-share server (http://levelshare.example/cshare) that the game talks to.
"""Answers cshare.php requests 0 (zone list), 4 (download notification) and 5 (report concern)
and serves the zone pack files, from the zone descriptions in a store folder.

The game reaches it through HTTP_PROXY=http://127.0.0.1:PORT, so request targets arrive in
absolute form (http://levelshare.example/cshare/...); origin form (/cshare/...) works as well.
Every other request gets an HTTP error.

Each store/*.json file describes one zone. The pack files are built from it at start:
level<i>.dat in the layout dcLevelEditor.Save writes, iphone<i>.png a plain 192x128 preview,
score<i>.dat the level's A+ score as a 4-byte big-endian uint.
Download counts and reports are kept in the state folder (downloads.json, reports.jsonl).
"""

import argparse
import json
import os
import random
import struct
import sys
import tempfile
import threading
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

# eLS_ReturnCode (Levels_ReturnCodes.cs)
LS_RET_UNKNOWN_ERROR = -1
LS_RET_INVALID_ZONE = -10
LS_RET_OK = 0
LS_RET_ZONE_LIST = 1

# eLS_RequestType values answered here
LS_REQ_GET_ZONE_LIST = 0
LS_REQ_DOWNLOAD_NOTIFICATION = 4
LS_REQ_REPORT_CONCERN = 5

# eLS category values (dcBrowseZoneView): 2 NEW, 3 TOP_RATED, 4 POPULAR, 5 RANDOM; 0 and 1 list as NEW
CATEGORY_TOP_RATED = 3
CATEGORY_POPULAR = 4
CATEGORY_RANDOM = 5

MAX_RESULTS = 25

# dcAiBomb.eBombType, dcLeFrame.eEdges, dcLeFrame.eMaterial
BOMB_TYPES = {"NONE": -1, "NORMAL": 0, "BLAST": 1, "DIR_UP": 2, "DIR_DOWN": 3, "DIR_LEFT": 4,
              "DIR_RIGHT": 5, "DELAY_1": 6, "DELAY_3": 7, "DELAY_5": 8, "BLACKHOLE": 9}
EDGES = {"NORMAL": 0, "SPIKE": 1, "WEDGE": 2}
MATERIALS = {"CONCRETE": 0, "STEEL": 1}
SAVE_CUSTOM_LEVEL_VERSION = 1
PREVIEW_WIDTH, PREVIEW_HEIGHT = 192, 128


def hash_value(text):
    """elvevioHash.hashValue: the template is stored as the hash of its file name."""
    h = 0
    for c in text:
        h = (h ^ (h << 6) ^ ord(c)) & 0xFFFFFFFF
    return h


def level_file(level):
    """A level in the layout of dcLevelEditor.Save: ints big-endian (FileIO.writeInt), floats in
    BitConverter order (little-endian), frames as dcLeFrame.Save."""
    bomb1_type, bomb1_count = level["bomb1"]
    bomb2_type, bomb2_count = level["bomb2"]
    data = struct.pack(">HIIiIi", SAVE_CUSTOM_LEVEL_VERSION, hash_value(level["template"]),
                       bomb1_count, BOMB_TYPES[bomb1_type], bomb2_count, BOMB_TYPES[bomb2_type])
    data += struct.pack("<f", level["passHeight"])
    data += struct.pack(">I", len(level["frames"]))
    for frame in level["frames"]:
        # eMiddle runs MIDDLE_SIX .. MIDDLE_TWENTY in steps of two
        data += struct.pack("BBBB", EDGES[frame["left"]], (frame["middle"] - 6) // 2,
                            EDGES[frame["right"]], MATERIALS[frame["material"]])
        data += struct.pack(">I", frame["variant"])
        data += struct.pack("<fff", frame["x"], frame["y"], frame["angle"])
    return data


def preview_png(sky, ground):
    """A 192x128 RGB PNG: sky colour above, ground colour on the lowest quarter."""
    def chunk(kind, body):
        return struct.pack(">I", len(body)) + kind + body + struct.pack(">I", zlib.crc32(kind + body))
    rows = b"".join(b"\x00" + bytes(sky if y < PREVIEW_HEIGHT * 3 // 4 else ground) * PREVIEW_WIDTH
                    for y in range(PREVIEW_HEIGHT))
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", PREVIEW_WIDTH, PREVIEW_HEIGHT, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows))
            + chunk(b"IEND", b""))


def load_store(store_dir):
    """Reads every zone description and builds its pack files, keyed by lower-case file name."""
    zones = []
    for name in sorted(os.listdir(store_dir)):
        if not name.endswith(".json"):
            continue
        with open(os.path.join(store_dir, name), encoding="utf-8") as f:
            zone = json.load(f)
        zone["files"] = {}
        for i, level in enumerate(zone["levels"], 1):
            zone["files"]["level%d.dat" % i] = level_file(level)
            zone["files"]["iphone%d.png" % i] = preview_png(level["sky"], level["ground"])
            zone["files"]["score%d.dat" % i] = struct.pack(">I", level["aPlusScore"])
        zones.append(zone)
    return zones


def zone_key(creator, name):
    return (creator.lower(), name.lower())


def string_field(text):
    """One length byte, then one byte per char (LevelShare.getZoneData reads chars as bytes)."""
    data = text.encode("latin-1")
    return bytes([len(data)]) + data


class Store:
    def __init__(self, zones, state_dir):
        self.zones = {zone_key(z["creator"], z["name"]): z for z in zones}
        self.state_dir = state_dir
        self.lock = threading.Lock()
        self.downloads_path = os.path.join(state_dir, "downloads.json")
        self.reports_path = os.path.join(state_dir, "reports.jsonl")
        self.downloads = {}
        if os.path.exists(self.downloads_path):
            with open(self.downloads_path, encoding="utf-8") as f:
                self.downloads = json.load(f)

    def download_count(self, zone):
        return zone.get("downloads", 0) + self.downloads.get(zone["creator"].lower() + "/" + zone["name"].lower(), 0)

    def zone_list(self, filter_bits, search, category, offset, count):
        """Request 0: list body 01, more flag, count (BE16), then per zone creator, name,
        rating x2, difficulty, number of levels. A filter keeps zones sharing a bit with it;
        a search keeps zones whose name or creator holds it, ignoring case."""
        zones = list(self.zones.values())
        if filter_bits:
            zones = [z for z in zones if z.get("filter", 0) & filter_bits]
        if search:
            zones = [z for z in zones if search.lower() in z["name"].lower() or search.lower() in z["creator"].lower()]
        zones.sort(key=lambda z: z["created"], reverse=True)
        if category == CATEGORY_TOP_RATED:
            zones.sort(key=lambda z: z["rating"], reverse=True)
        elif category == CATEGORY_POPULAR:
            with self.lock:
                zones.sort(key=self.download_count, reverse=True)
        elif category == CATEGORY_RANDOM:
            random.shuffle(zones)
        page = zones[offset:offset + count]
        body = struct.pack(">BBH", LS_RET_ZONE_LIST, 1 if offset + count < len(zones) else 0, len(page))
        for z in page:
            body += string_field(z["creator"]) + string_field(z["name"])
            body += bytes([round(z["rating"] * 2), z["difficulty"], len(z["levels"])])
        return body

    def count_download(self, zonename, creator):
        """Request 4: counts one download of a known zone."""
        zone = self.zones.get(zone_key(creator, zonename))
        if zone is None:
            return LS_RET_INVALID_ZONE
        with self.lock:
            key = creator.lower() + "/" + zonename.lower()
            self.downloads[key] = self.downloads.get(key, 0) + 1
            with open(self.downloads_path, "w", encoding="utf-8") as f:
                json.dump(self.downloads, f)
        return LS_RET_OK

    def keep_report(self, params):
        """Request 5: appends the report (zonename, creator, udid, message, email) as one line."""
        report = {k: params.get(k, "") for k in ("zonename", "creator", "udid", "message", "email")}
        with self.lock:
            with open(self.reports_path, "a", encoding="utf-8") as f:
                f.write(json.dumps(report) + "\n")
        return LS_RET_OK

    def pack_file(self, creator, name, filename):
        zone = self.zones.get(zone_key(creator, name))
        return None if zone is None else zone["files"].get(filename)


class Handler(BaseHTTPRequestHandler):
    store = None

    def do_GET(self):
        url = urlsplit(self.path)
        parts = [unquote(p) for p in url.path.split("/")[1:]]
        if parts == ["cshare", "cshare.php"]:
            self.cshare(parse_qs(url.query, keep_blank_values=True))
        elif len(parts) == 5 and parts[0] == "cshare":
            # /cshare/<pack folder>/<creator>/<zone>/<file>, creator and zone lower-cased by the game
            data = self.store.pack_file(parts[2], parts[3], parts[4])
            if data is None:
                self.send_error(404)
            else:
                self.reply(data)
        else:
            self.send_error(404)

    def cshare(self, query):
        params = {k: v[0] for k, v in query.items()}
        try:
            request = int(params.get("request", ""))
            if request == LS_REQ_GET_ZONE_LIST:
                count = min(max(int(params.get("numresults", MAX_RESULTS)), 1), MAX_RESULTS)
                body = self.store.zone_list(int(params.get("filter", 0)), params.get("search", ""),
                                            int(params.get("category", 0)), int(params.get("offset", 0)), count)
                self.reply(body)
            elif request == LS_REQ_DOWNLOAD_NOTIFICATION:
                self.reply_code(self.store.count_download(params.get("zonename", ""), params.get("creator", "")))
            elif request == LS_REQ_REPORT_CONCERN:
                self.reply_code(self.store.keep_report(params))
            else:
                self.send_error(400, "request not served")
        except ValueError:
            self.reply_code(LS_RET_UNKNOWN_ERROR)

    def reply_code(self, code):
        """A one-byte reply: the return code as a signed byte."""
        self.reply(struct.pack("b", code))

    def reply(self, body):
        self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    parser = argparse.ArgumentParser(description="Stand-in level-share server on 127.0.0.1")
    parser.add_argument("--port", type=int, default=8099)
    parser.add_argument("--store", default=os.path.join(here, "store"))
    parser.add_argument("--state", default=os.path.join(tempfile.gettempdir(), "levelshare-state"))
    args = parser.parse_args()

    os.makedirs(args.state, exist_ok=True)
    Handler.store = Store(load_store(args.store), args.state)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("level-share stand-in on 127.0.0.1:%d, state in %s" % (server.server_address[1], args.state), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
