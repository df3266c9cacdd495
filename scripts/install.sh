#!/usr/bin/env bash
# Lays out what the product's installer would leave, under the folder given (built programs first:
# `dotnet build`). Usage: scripts/install.sh <install-dir> [version]
# Writes <install-dir>/env.sh with the settings every program and stand-in reads; source it first.
set -euo pipefail
dir=$(mkdir -p "$1" && cd "$1" && pwd)
version=${2:-1.0.0}
src=$(cd "$(dirname "$0")/.." && pwd)

mkdir -p "$dir"/{logs,exports,MPs,bin,MeldaTro/jre/bin,scom}
for p in 001_com 002_Eldeto 004_com 007_com stubs/System.Management.Automation/host stubs/OperationsConsole; do
    cp -r "$src/$p/bin/Debug/." "$dir/bin/"
done
for mp in Core SSM IPMI; do
    cp "$src/MPs/Eldeto.$mp.xml" "$dir/MPs/Eldeto_SCOM_${mp}_ManagementPack_$version.mpb"
done
cp "$src/stubs/MeldaTro/bin/Debug/MeldaTro.jar" "$dir/MeldaTro/"
[ -f "$dir/MeldaTro/devices.txt" ] || cp "$src/stubs/MeldaTro/bin/Debug/devices.txt" "$dir/MeldaTro/"
ln -sf "$(readlink -f "$(command -v java)")" "$dir/MeldaTro/jre/bin/java.exe"
[ -f "$dir/SSCS.ini" ] || printf '[Config]\r\nIPMIInterval=120\r\nSSMInterval=120\r\n' > "$dir/SSCS.ini"

cat > "$dir/env.sh" <<ENV
export MONO_IOMAP=all
export SCOM_STANDIN_DIR="$dir/scom"
export EVENTLOG_STANDIN_FILE="$dir/logs/events.log"
${MONO_REGISTRY_PATH:+export MONO_REGISTRY_PATH="$MONO_REGISTRY_PATH"}
ENV

# The registry values under HKLM\Software\Eldeto\SCOM_Management_Plugin (Mono keeps HKLM in
# /etc/mono/registry, or in MONO_REGISTRY_PATH when set).
csharp -e "var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\\Eldeto\\SCOM_Management_Plugin\");
k.SetValue(\"Install_Dir\", \"$dir\"); k.SetValue(\"Version\", \"$version\");
k.SetValue(\"DebugModule\", \"all\"); k.SetValue(\"errLevel\", \"3\"); k.Close();"
echo "Installed in $dir"
