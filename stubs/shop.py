# Stand-in for the shop's index.php, which can't be had here: takes the program's url-encoded form
# on 127.0.0.1 and, where auth_key is the key it was started with, appends the submission to a file.
# Usage: python3 shop.py PORT RECORD_FILE [AUTH_KEY]
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

port, record = int(sys.argv[1]), sys.argv[2]
key = sys.argv[3] if len(sys.argv) > 3 else "YOUR_AUTH_KEY"


class Shop(BaseHTTPRequestHandler):
    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode(), keep_blank_values=True)
        ok = form.get("auth_key") == [key]
        if ok:
            with open(record, "a", encoding="utf-8") as f:
                f.write(f"user_name: {form['user_name'][0]}\nphone: {form['phone'][0]}\n{form['specs'][0]}\n\n")
        self.send_response(200 if ok else 403)
        self.end_headers()


HTTPServer(("127.0.0.1", port), Shop).serve_forever()
