#!/usr/bin/env python3
# Stand-in for the web services that Movied asks (AppSettings.OMDb_Info, KP_Ratings, the poster's address):
# OMDb's film data (JSON, by title and year or by IMDb ID), Kinopoisk's ratings (XML, by Kinopoisk ID) and the
# poster image, answered on 127.0.0.1 from a data file of films. Nothing here calls outside.
#   python3 webdata.py FILMS [PORT]   prints the port it listens on (PORT 0 or none: a free one), then serves.
# FILMS: one block of "Key: value" lines a film, blocks parted by an empty line. Keys are OMDb's (Title, Year,
# imdbID, Genre, Country, Director, Actors, Production, Plot, Website, imdbRating, imdbVotes, tomatoRating,
# tomatoReviews, Poster) and Kinopoisk, kpRating, kpVotes for the Kinopoisk answer. Poster is a file name such as
# heat_SX300.png, answered as this server's /posters/ address; the digits before the extension give the width.
import json, re, struct, sys, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

def read_films(path):
    films, film = [], {}
    for line in open(path, encoding="utf-8").read().splitlines() + [""]:
        if not line.strip():
            if film: films.append(film)
            film = {}
        elif ":" in line:
            key, value = line.split(":", 1)
            film[key.strip()] = value.strip()
    return films

def png(width, height):
    # A plain grey image of the given size.
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    rows = b"".join(b"\0" + b"\x80" * width for _ in range(height))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 0, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))

class Handler(BaseHTTPRequestHandler):
    def answer(self, code, kind, body):
        self.send_response(code)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlsplit(self.path)
        path = unquote(url.path)
        if path == "/":
            return self.omdb(parse_qs(url.query))
        match = re.fullmatch(r"/(\w+)\.xml", path)
        if match:
            return self.kinopoisk(match.group(1))
        match = re.fullmatch(r"/posters/(.+?)(\d*)(\.\w+)", path)
        if match:
            return self.poster(*match.groups())
        self.answer(404, "text/plain", b"Not found")

    def omdb(self, query):
        # By IMDb ID when one is given, else by title (any case) and the year when one is given.
        one = lambda key: query.get(key, [""])[0].strip()
        imdb_id, title, year = one("i"), one("t").lower(), one("y")
        found = [f for f in self.server.films if
                 (f.get("imdbID") == imdb_id if imdb_id else
                  title and f.get("Title", "").lower() == title and (not year or f.get("Year", "").startswith(year)))]
        if not found:
            data = {"Response": "False", "Error": "Movie not found!"}
        else:
            data = {k: v for k, v in found[0].items() if k not in ("Kinopoisk", "kpRating", "kpVotes")
                    and (one("tomatoes") == "true" or not k.startswith("tomato"))}
            if "Poster" in data:
                data["Poster"] = "http://127.0.0.1:%d/posters/%s" % (self.server.server_port, data["Poster"])
            data["Response"] = "True"
        self.answer(200, "application/json; charset=utf-8",
                    json.dumps(data, ensure_ascii=False, separators=(",", ":")).encode("utf-8"))

    def kinopoisk(self, kino_id):
        found = [f for f in self.server.films if f.get("Kinopoisk") == kino_id]
        if not found:
            return self.answer(404, "text/plain", b"Not found")
        f = found[0]
        text = ('<?xml version="1.0" encoding="utf-8"?>\n<rating><kp_rating num_vote="%s">%s</kp_rating>'
                '<imdb_rating num_vote="%s">%s</imdb_rating></rating>' %
                (f.get("kpVotes", "0"), f.get("kpRating", "0"),
                 f.get("imdbVotes", "0").replace(",", ""), f.get("imdbRating", "0")))
        self.answer(200, "text/xml; charset=utf-8", text.encode("utf-8"))

    def poster(self, name, digits, extension):
        # The program may ask another width than the data file's: only the name and extension must match.
        if not any(re.fullmatch(re.escape(name) + r"\d*" + re.escape(extension), f.get("Poster", ""))
                   for f in self.server.films):
            return self.answer(404, "text/plain", b"Not found")
        width = int(digits) if digits else 300
        self.answer(200, "image/png", png(width, width * 3 // 2))

    def log_message(self, format, *args):
        pass

if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 0), Handler)
    server.films = read_films(sys.argv[1])
    print(server.server_port, flush=True)
    server.serve_forever()
