# Replacement for the lookup service at http://localhost:9000/getDataFromChromaDB (a vector-database
# service outside this repository), doing its work in small: POST /getDataFromChromaDB takes the
# NLPData JSON and returns it with each non-empty text field replaced by the closest value of that
# column in ALKIS/ALKIS.csv, or left as sent when none is close. Numbers, radius and range pass
# unchanged. Python standard library only.
import csv
import difflib
import json
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

CSV = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "ALKIS", "ALKIS.csv")


def columns():
    with open(CSV, encoding="utf-8", newline="") as f:
        rows = list(csv.reader(f, delimiter=";"))
    return {name.lower(): sorted({row[i] for row in rows[1:] if len(row) > i and row[i]})
            for i, name in enumerate(rows[0])}


def refine(data):
    values = columns()
    for name, value in data.items():
        if isinstance(value, str) and value and name != "hausnummerRange":
            match = difflib.get_close_matches(value, values.get(name.lower(), []), n=1)
            if match:
                data[name] = match[0]
    return data


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path.rstrip("/") != "/getDataFromChromaDB":
            self.send_error(404)
            return
        data = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        body = json.dumps(refine(data), ensure_ascii=False).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", 9000), Handler).serve_forever()
