#!/bin/bash
# Builds the four programs, their stand-ins in stubs/ and the tests, then runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
if [ -f stubs/Makefile ]; then make -C stubs; fi
dotnet build tests/Tests.csproj -nologo -v q
set +e
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
    tests/bin/Debug/net48/Tests.dll -parallel none -noshadow "$@" 2>&1 | tee /tmp/test-output.txt
rc=${PIPESTATUS[0]}
line=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" /tmp/test-output.txt | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
if [ -n "$line" ]; then
    echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
fi
exit $rc
