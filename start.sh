#!/usr/bin/env bash
# Starts the API stand-in (stubs/PicSharp.ApiStub) on http://localhost:5100 and the site on
# http://localhost:5000; Ctrl+C stops both.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/PicSharp.ApiStub
dotnet run --no-build --project stubs/PicSharp.ApiStub &
trap 'kill $!' EXIT
# Development makes dotnet run serve _framework/ and AntDesign's _content/ files.
ASPNETCORE_ENVIRONMENT=Development dotnet run --project src/PicSharp.Blazor --urls http://localhost:5000
