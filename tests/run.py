# Drives the built EvdeNia.exe as a user would: under its own Xvfb, against the shop stand-in,
# answering the InputBox with xdotool. Run from anywhere after `dotnet build src`.
import os, shutil, socket, subprocess, sys, tempfile, time

os.chdir(os.path.dirname(os.path.dirname(os.path.abspath(__file__))))
tmp = tempfile.mkdtemp()
r, w = os.pipe()
procs = [subprocess.Popen(["Xvfb", "-displayfd", str(w), "-screen", "0", "1024x768x24"], pass_fds=[w], stderr=subprocess.DEVNULL)]
os.environ.update(DISPLAY=":" + os.read(r, 16).decode().strip(), LANG="C.UTF-8")


def xdo(*args):
    return subprocess.run(["xdotool", *args], capture_output=True, text=True).stdout


def shop(key):
    s = socket.socket()
    s.bind(("127.0.0.1", 0))
    port = s.getsockname()[1]
    s.close()
    record = os.path.join(tmp, key)
    procs.append(subprocess.Popen([sys.executable, "stubs/shop.py", str(port), record, key], stderr=subprocess.DEVNULL))
    return f"http://127.0.0.1:{port}/index.php", record


# Waits (bounded) for a shown window with one of these titles; None once the program has ended.
def window(prog, titles):
    for _ in range(60):
        for w in xdo("search", "--onlyvisible", "--name", ".").split():
            name = xdo("getwindowname", w).strip()
            if name in titles:
                return w, name
        if prog.poll() is not None:
            return None, None
        time.sleep(0.5)
    raise TimeoutError(titles)


# Answers the InputBox with text (if any) and a key; returns the title of the box that follows
# (dismissed) and what the shop recorded.
def run(data, shop, text, key):
    url, record = shop
    prog = subprocess.Popen(["mono", "src/bin/Debug/net48/EvdeNia.exe"], env=dict(os.environ, WMI_DATA=data, SHOP_URL=url))
    try:
        w, _ = window(prog, ["새솔상사 사양 전송"])
        xdo("windowfocus", "--sync", w)
        if text:
            xdo("type", text)
        xdo("key", key)
        w, title = window(prog, ["전송 완료", "오류 안내"])
        if w:
            xdo("windowfocus", "--sync", w)
            xdo("key", "Return")
        prog.wait(20)
    finally:
        prog.kill()
    got = open(record, encoding="utf-8").read() if os.path.exists(record) else ""
    if got:
        os.remove(record)
    return title, got


accepting, refusing = shop("YOUR_AUTH_KEY"), shop("OTHER_KEY")
sent = "user_name: 프로그램신청\nphone: 010-1234-5678\n"
cases = [
    ("laptop sheet is sent", ("stubs/pc.wmi", accepting, "010-1234-5678", "Return"), ("전송 완료", sent +
        "[모델] LENOVO LNVNB161216\n[OS] Microsoft Windows 11 Pro (64비트)\n"
        "[Display] Generic PnP Monitor / LG ULTRAGEAR(DisplayPort) (2560 x 1440 x 4294967296 colors)\n"
        "[CPU] 12th Gen Intel(R) Core(TM) i7-12700H\n[RAM] 16GB (8G 8G / 4800MHz / 2개 / 제조사: Samsung / SK Hynix)\n"
        "[VGA] Intel(R) Iris(R) Xe Graphics (1GB) / NVIDIA GeForce RTX 3060 Laptop GPU (4GB)\n"
        "[Drive] SAMSUNG MZVL2512HCJQ-00BL7 (476GB) [상태:정상] / \n[Battery] 42000 / 50000 (84%)\n\n")),
    ("desktop fallbacks", ("tests/desktop.wmi", accepting, "010-1234-5678", "Return"), ("전송 완료", sent +
        "[모델] Dell Inc. OptiPlex 7010\n[OS] Microsoft Windows 10 Home (64비트)\n"
        "[Display] Dell Monitor P2422H (1920 x 1080 x 4294967296 colors)\n[CPU] Intel(R) Core(TM) i5-13500\n"
        "[RAM] 16GB (16G / 3200MHz / 1개 / 제조사: Micron)\n[VGA] 확인 불가\n"
        "[Drive] WDC WD10EZEX-08WN4A0 (931GB) [상태:주의] / \n[Battery] 데스크탑 (배터리 없음)\n\n")),
    ("untouched 010- sends nothing", ("stubs/pc.wmi", accepting, "", "Return"), (None, "")),
    ("cancel sends nothing", ("stubs/pc.wmi", accepting, "", "Escape"), (None, "")),
    ("refused key shows the error box", ("stubs/pc.wmi", refusing, "010-1234-5678", "Return"), ("오류 안내", "")),
]
passed = failed = 0
for name, args, want in cases:
    try:
        got = run(*args)
    except Exception as e:
        got = e
    ok = got == want
    print(("ok   " if ok else "FAIL ") + name + ("" if ok else f"\n  got:  {got!r}\n  want: {want!r}"))
    passed, failed = passed + ok, failed + (not ok)
for p in procs:
    p.kill()
shutil.rmtree(tmp)
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
