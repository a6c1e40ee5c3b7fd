#!/usr/bin/env bash
# Builds the whole solution, then runs every test under Mono with the xunit console runner.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build Zenvizo.sln -nologo -v quiet
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
# Windows paths with backslashes in the code and its settings are mapped by Mono.
export MONO_IOMAP=all
set +e
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/Zenvizo.Tests/bin/Debug/net48/Zenvizo.Tests.dll -noshadow -parallel none "$@" | tee /tmp/zenvizo-tests.log
status=${PIPESTATUS[0]}
set -e
# The runner's totals as a closing line of their own.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/zenvizo-tests.log |
  awk '{ print $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
exit $status
