#!/bin/bash
# Builds the library and its tests, runs the tests under Mono inside a virtual X display,
# and ends with one line: "N passed, N failed". Exits non-zero when the build or a test fails.
# usage: bash tests/run.sh [BUILD_DIR]   (BUILD_DIR: put bin/ and obj/ there instead of beside the projects)
set -u
cd "$(dirname "$0")/.."
build_args=()
if [ $# -ge 1 ]; then
    build_args=(-p:UseArtifactsOutput=true "-p:ArtifactsPath=$(realpath -m "$1")")
fi

dotnet build tests/C1.Win.FlexGrid.Tests/C1.Win.FlexGrid.Tests.csproj -nologo -v:q "${build_args[@]}" || { echo "build failed" >&2; exit 1; }

if [ $# -ge 1 ]; then
    dll=$(realpath -m "$1")/bin/C1.Win.FlexGrid.Tests/debug/C1.Win.FlexGrid.Tests.dll
else
    dll=tests/C1.Win.FlexGrid.Tests/bin/Debug/net48/C1.Win.FlexGrid.Tests.dll
fi
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
xml=$(mktemp --suffix=.xml)
trap 'rm -f "$xml"' EXIT

xvfb-run -a mono "$runner" "$dll" -noshadow -xml "$xml"
rc=$?

if [ ! -s "$xml" ]; then
    echo "the test runner ended (exit code $rc) without writing its results" >&2
    exit 1
fi
counts=$(python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
passed = failed = 0
for a in ET.parse(sys.argv[1]).getroot().iter("assembly"):
    passed += int(a.get("passed", 0))
    failed += int(a.get("failed", 0)) + int(a.get("errors", 0))
print(passed, failed)
PY
) || exit 1
read -r passed failed <<< "$counts"
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
