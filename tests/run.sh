#!/bin/bash
# Builds every part and runs all tests under mono.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build mivenia.sln -nologo -v q
# the test database, apart from the one the programs use
MIVENIA_DB_DIR=/tmp/mivenia-test-db MIVENIA_DB_PORT=3308 bash database/start.sh
export MONO_IOMAP=all
# the default encoding of mono follows the locale; the metadata tests write and read umlauts
export LC_ALL=C.UTF-8
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# a home of their own: registry, documents and logs of the tests stay apart from the user's
HOME="$(mktemp -d)" xvfb-run -a mono "$runner" tests/bin/Debug/net48/mivenia.tests.dll | tee /tmp/mivenia-tests.log
# the closing line in the plain form: N passed, N failed
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/mivenia-tests.log |
  awk '{ print "tests: " ($1 - $2 - $3 - $4) " passed, " ($2 + $3) " failed, " $4 " skipped" }'
