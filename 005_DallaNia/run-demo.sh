#!/usr/bin/env bash
# Starts DallaNia (build first: ./build.sh) as the till starts it for a full update (gjno=0), with
# the stand-ins it needs: the SQL Server stand-in on 127.0.0.1 (port SQLPORT, default 1433; stopped
# when DallaNia ends) and stubs/Bin first on the PATH (msiexec, regedit). It makes the source folder
# (a prepared update package: the package's installer EPInstall.exe from stubs/Bin, its config,
# the copy helpers and install\Pos\Install.msi, install\Sql) and the destination folder under DEMO
# (default /tmp/dallania). Afterwards: DEMO/pos/EPInstall (the copy), stubs/Bin/msiexec.log,
# DEMO/sql.live.json (the log rows) and 005_DallaNia/bin/Debug/logDallaNia.log.
set -e
cd "$(dirname "$0")/.."
root=$PWD bin=$PWD/005_DallaNia/bin/Debug demo=${DEMO:-/tmp/dallania} port=${SQLPORT:-1433}
rm -rf "$demo" && mkdir -p "$demo/update/install/Pos" "$demo/update/install/Sql" "$demo/pos" "$demo/till"
cp stubs/Bin/EPInstall.exe "$bin/MreznoKopiranjeFajlova.dll" "$bin/OpstiPribor.dll" "$demo/update/"
touch "$demo/update/config.xml" "$demo/update/Interop.IWshRuntimeLibrary.dll" "$demo/update/Interop.NetFwTypeLib.dll" \
      "$demo/update/install/Pos/Install.msi" "$demo/update/install/Sql/update.sql"
mono stubs/SqlServer/bin/Debug/StandIns.SqlServer.exe -port "$port" -nobrowser -live "$demo/sql.live.json" & sql=$!
trap 'kill $sql' EXIT
sleep 2
cd "$bin"
MONO_IOMAP=all PATH="$root/stubs/Bin:$PATH" xvfb-run -a mono DallaNia.exe DallaNia sourceFolder="$demo/update" \
  destinationFolder="$demo/pos" destinationComputerName=127.0.0.1 instance="127.0.0.1,$port" sa=posnet password=posnet \
  language=SerbianLatin starterType=PosStandard starterOrder="12|6" restart=6 installPath="$demo/till" startMode=CUI \
  posVersion=10.9.7.1 instancebo="127.0.0.1,$port" oj=1 kasa=1 gjno=0 abdejtujeSeBaza=0
