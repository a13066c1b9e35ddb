# Stand-in for OpenAI's chat completion endpoint (a language model, which nothing served here can
# replace). POST /v1/chat/completions answers one assistant message: a JSON object with exactly the
# fields that the system message's FORMAT EXAMPLE names, filled only from `name=value` pairs in the
# user's message ("" for absent text, null for absent numbers). Python standard library only.
import json
import re
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def extract(system, user):
    example = system.split("FORMAT EXAMPLE:", 1)[-1].split("}", 1)[0]
    fields = re.findall(r'"(\w+)":\s*.*?\s+or\s+(""|null)', example)
    pairs = {name.lower(): value.strip() for name, value in re.findall(r"(\w+)\s*=\s*([^,;\n]+)", user)}
    answer = {}
    for name, absent in fields:
        value = pairs.get(name.lower())
        if absent == '""':
            answer[name] = value or ""
        else:
            try:
                answer[name] = float(value)
            except (TypeError, ValueError):
                answer[name] = None
    return answer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path.rstrip("/") != "/v1/chat/completions":
            self.send_error(404)
            return
        request = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        messages = request.get("messages", [])
        system = "".join(m["content"] for m in messages if m["role"] == "system")
        user = "".join(m["content"] for m in messages if m["role"] == "user")
        content = json.dumps(extract(system, user), ensure_ascii=False)
        body = json.dumps({
            "id": "chatcmpl-standin",
            "object": "chat.completion",
            "created": int(time.time()),
            "model": request.get("model", ""),
            "choices": [{"index": 0, "finish_reason": "stop",
                         "message": {"role": "assistant", "content": content}}],
        }).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", 9100), Handler).serve_forever()
