#!/usr/bin/env bash
# Builds and starts GaldaLia (../start.sh), runs the HTTP tests against it, stops it, and prints "N passed, N failed".
set -uo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
"$ROOT/start.sh" || { echo "the program did not start"; exit 1; }
rm -rf "$ROOT/run/results"
dotnet test "$ROOT/tests/GaldaLia.Tests" --logger "trx;LogFileName=results.trx" --results-directory "$ROOT/run/results" \
  --logger "console;verbosity=normal"
rc=$?
"$ROOT/start.sh" stop
python3 - "$ROOT/run/results/results.trx" <<'PY'
import re, sys
try:
    t = open(sys.argv[1], encoding="utf-8").read()
    m = re.search(r'<Counters [^>]*', t)
    c = dict(re.findall(r'(\w+)="(\d+)"', m.group(0)))
    print(f"{c.get('passed', 0)} passed, {c.get('failed', 0)} failed")
except Exception as e:
    print("0 passed, 1 failed")
PY
exit $rc
