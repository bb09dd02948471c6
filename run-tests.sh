#!/usr/bin/env bash
# Builds the whole solution and runs the tests under Mono (WPF itself does not run on Linux).
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi

# Mono on Linux does not know the Windows zone id that CommonUtility.ToJstDateTime asks for.
zones="$(mktemp -d)"
trap 'rm -rf "$zones"' EXIT
ln -s /usr/share/zoneinfo/Asia/Tokyo "$zones/Tokyo Standard Time"
export TZDIR="$zones"
# Logger builds its paths with backslashes.
export MONO_IOMAP=all

dotnet test ScribeAssistEntitlementManagement.slnx "$@"
