#!/bin/bash
# Builds the four programs, their stand-ins in stubs/ and the tests, then runs the tests under Mono and Xvfb.
# Each test class runs in a process of its own, with a home folder of its own: the programs keep their state in
# static fields and open forms, and their settings and Mono's registry under the home folder.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
make -C stubs
dotnet build tests/Tests.csproj -nologo -v q
set +e
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
classes=$(awk '/public class [A-Za-z0-9_]+/ { match($0, /public class [A-Za-z0-9_]+/); name = substr($0, RSTART + 13, RLENGTH - 13) }
               /\[(Fact|Theory)/ && name != "" { print name; name = "" }' tests/*/*.cs | sort -u)
total=0; failed=0; skipped=0; rc=0
out=$(mktemp)
for class in $classes; do
    # A class that gives no result (Mono's X11 layer now and then stops a start) is run once more.
    for try in 1 2; do
        home=$(mktemp -d)
        HOME=$home timeout 240 xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow -class "$class" "$@" >"$out" 2>&1
        code=$?
        rm -rf "$home"
        line=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$out" | tail -1)
        if [ -n "$line" ]; then break; fi
        echo "$class: no result (exit $code), run again"
    done
    if [ $code -ne 0 ] || [ -z "$line" ]; then cat "$out"; rc=1; fi
    if [ -z "$line" ]; then echo "$class: no result (exit $code)"; failed=$((failed + 1)); continue; fi
    t=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
    e=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
    f=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
    s=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
    echo "$class: $t tests, $f failed"
    total=$((total + t)); failed=$((failed + f + e)); skipped=$((skipped + s))
done
rm -f "$out"
echo "$((total - failed - skipped)) passed, $failed failed"
exit $rc
