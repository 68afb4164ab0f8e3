#!/usr/bin/env bash
# Build and test: installs what is missing from Debian's packages, builds the solution,
# runs the xunit tests under Mono (and Xvfb) and ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v mono-service >/dev/null || need+=(mono-4.0-service)
command -v xvfb-run >/dev/null || need+=(xvfb)
command -v socat >/dev/null || need+=(socat)
command -v gcc >/dev/null || need+=(gcc)
command -v pdftoppm >/dev/null || need+=(poppler-utils)
command -v msiinfo >/dev/null || need+=(msitools)
[ -f /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || need+=(fonts-dejavu-core)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
export MONO_IOMAP=all
# Native stand-in for the Win32 DLLs (stubs/Win32); each part that calls them copies it beside its output.
w32=stubs/Win32
[ "$w32/bin/libAlbenoWin32.so" -nt "$w32/AlbenoWin32.c" ] ||
  { mkdir -p "$w32/bin" && gcc -shared -fPIC -O2 -o "$w32/bin/libAlbenoWin32.so" "$w32/AlbenoWin32.c"; }
# Mono opens a socat pty as a serial port only with this shim preloaded (stubs/Devices/ptyioctl.c).
[ "stubs/Devices/bin/libptyioctl.so" -nt "stubs/Devices/ptyioctl.c" ] ||
  { mkdir -p stubs/Devices/bin && gcc -shared -fPIC -O2 -o stubs/Devices/bin/libptyioctl.so stubs/Devices/ptyioctl.c -ldl; }
# The F-Link program's stand-in (stubs/Devices/flink.c): FpFLINKbhrs looks for a process named flink.
[ "stubs/Devices/bin/flink" -nt "stubs/Devices/flink.c" ] ||
  { mkdir -p stubs/Devices/bin && gcc -O2 -o stubs/Devices/bin/flink stubs/Devices/flink.c -lm; }
dotnet build EnterpriseApplications.sln -nologo -v q -clp:NoSummary\;ErrorsOnly
out=tests/Albeno.Tests/bin/Debug
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
set +e
rm -f "$out/results.xml" "$out/run.log"
# Mono may hang unloading the tests' domain after the last test (a timer thread spinning under the unload's abort),
# so the results file is never written: 60 s after the run has finished the runner is ended, and the counts come
# from its per-test lines (-verbose) instead.
( until grep -qs '^  Finished:' "$out/run.log"; do sleep 5; done; sleep 60; pkill -f "xunit.console.exe $PWD/$out/Albeno.Tests.dll" ) &
watchdog=$!
xvfb-run -a env LD_PRELOAD="$PWD/stubs/Devices/bin/libptyioctl.so" mono "$runner" "$PWD/$out/Albeno.Tests.dll" -xml "$out/results.xml" -noshadow -verbose "$@" > >(tee "$out/run.log") 2>&1
rc=$?
kill $watchdog 2>/dev/null
set -e
python3 - "$out/results.xml" "$out/run.log" <<'PY'
import os, sys, xml.etree.ElementTree as ET
log = open(sys.argv[2], errors="replace").read().splitlines() if os.path.exists(sys.argv[2]) else []
if os.path.exists(sys.argv[1]):
    r = ET.parse(sys.argv[1]).getroot()
    p = sum(int(a.get("passed", 0)) for a in r.iter("assembly"))
    f = sum(int(a.get("failed", 0)) + int(a.get("errors", 0) or 0) for a in r.iter("assembly"))
    s = sum(int(a.get("skipped", 0)) for a in r.iter("assembly"))
else:
    f = sum("[FAIL]" in l for l in log) + (0 if any(l.startswith("  Finished:") for l in log) else 1)
    s = sum("[SKIP]" in l for l in log)
    p = sum("[FINISHED]" in l for l in log) - f - s
print(f"{max(p, 0)} passed, {f} failed" + (f", {s} skipped" if s else ""))
# The failed tests again, each with the first lines of its message, so that the end of the output names them.
for i, l in enumerate(log):
    if "[FAIL]" in l:
        print("\n".join(log[i:i + 6]))
sys.exit(1 if f else 0)
PY
