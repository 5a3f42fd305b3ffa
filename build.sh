#!/bin/bash
# Builds every project of the solution (net48, run under Mono).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build All.sln -nologo -v:m "$@"
