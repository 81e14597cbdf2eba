#!/usr/bin/env bash
# Builds the stand-ins, the library, the tests and the example, then runs the tests one at a time
# under Mono on an Xvfb display with a window manager (window states need one).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/FormsBridge.Tests.csproj
dotnet build example/FormsBridge.Example.csproj
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# Mono's X input method support is not safe with a form on each thread, so the tests turn it off.
export MONO_WINFORMS_XIM_STYLE=disabled
xvfb-run -a sh -c "openbox & mono '$runner' tests/bin/Debug/net48/FormsBridge.Tests.dll -noshadow -parallel none"
