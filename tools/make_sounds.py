# Makes the blank placeholder sounds in src/Assets: Resources/piano/<song>/<i>.wav and the two
# common sound bundles (a zip of WAV files, XOR-encrypted as AndroidUnityInteraction.packXor does).
import io, os, struct, zipfile

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Assets")
KEY = b"sytatra"  # the tag of the boot scene's AndroidUnityInteraction.go

def wav(seconds, rate=8000):  # 8-bit mono silence
    data = b"\x80" * int(rate * seconds)
    return (b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt " +
            struct.pack("<IHHIIHH", 16, 1, 1, rate, rate, 1, 8) + b"data" + struct.pack("<I", len(data)) + data)

def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)

for song, count in enumerate([25, 62, 28, 24, 48], 1):
    for i in range(1, count + 1):
        write(os.path.join(ROOT, "Resources", "piano", str(song), "%d.wav" % i), wav(0.1))

def bundle(voice2):
    clips = {"1": 6.0, "2": voice2, "back": 1.0, "normal": 1.0, "eraser": 1.0}
    clips.update(("canvas%d" % i, 1.5) for i in range(1, 13))
    clips.update(("haha%d" % i, 0.8 + 0.2 * i) for i in range(1, 7))
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as z:
        for name, seconds in clips.items():
            z.writestr(zipfile.ZipInfo(name + ".wav", (2020, 1, 1, 0, 0, 0)), wav(seconds), zipfile.ZIP_DEFLATED)
    return bytes(b ^ KEY[i % len(KEY)] for i, b in enumerate(buf.getvalue()))

write(os.path.join(ROOT, "StreamingAssets", "sytatraFiles", "soundCommonB.sytatra"), bundle(3.0))
write(os.path.join(ROOT, "StreamingAssets", "sytatraFiles", "soundCommonENB.sytatra"), bundle(2.5))
