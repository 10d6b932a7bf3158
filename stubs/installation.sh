#!/usr/bin/env bash
# Stands for a HulaPOS server installation made earlier on this machine, for the uninstall to remove:
# lays it out by hand in the run folder RUN of start.sh (run as "HAND_INSTALLATION=1 ./start.sh"),
# with the PostgreSQL stand-in on port PGPORT running:
#   stubs/installation.sh RUN PGPORT
# - in the HulaPOS and HulaData folders (C:\HULAROOT.ini, C:\HULADATA.ini), the program files under
#   the names the uninstall looks for, which Mono spells with the backslashes inside the file name
#   (connector\client32.exe is a stand-in program that adds its call to commands.log), the connector's
#   package where the uninstall hands it to MSIEXEC.exe /x, and plain program and data folders;
# - shortcuts on the desktop (home/Desktop) and in the startup and all-users folders, which Mono gives
#   as "" (the working folder);
# - the installer's registry values (its own RegAccess, in Mono's registry of home), with the
#   licences of the server (id9) and of its station (id1);
# - in the stand-ins' state: the users HULAPOS and postgres (winnt-accounts.txt), the shares HulaPOS$
#   and HulaData$ and the service postgresql-9.1 (wmi-state.txt), firewall rules (firewall.txt);
# - in PostgreSQL: the user posdb and its database posdb with the table e0.
set -euo pipefail
run=$1
repo=$(cd "$(dirname "$0")/.." && pwd)
cd "$run"
app=$(head -1 'C:\HULAROOT.ini') data=$(head -1 'C:\HULADATA.ini')
mkdir -p "$app" "$data" home/Desktop

# program files: the names the uninstall checks, and plain folders
# Mono runs a program named with backslashes from the folders they name (connector/client32.exe),
# while the uninstall's check reads the name as it is: one file under both names (a hard link)
mkdir -p "$app/connector"
cat > "$app/connector/client32.exe" <<EOF
#!/bin/sh
# Stand-in for the connector's client32.exe: adds its call to commands.log.
printf '%s\n' 'connector\client32.exe '"\$*" >> '$run/commands.log'
EOF
chmod +x "$app/connector/client32.exe"
ln -f "$app/connector/client32.exe" "$app/connector\\client32.exe"
for f in 'connector\BralaVel.exe' 'HulaPOSServer\HulaPOSServer.exe' 'PrintServer\PrintServer.exe' 'Desktop\desktop.exe'; do
  echo "placeholder" > "$app/$f"
done
unzipped="$app/install\\5_0_0_0\\unzipped\\connector"
mkdir -p "$unzipped"
cp "$repo/stubs/repository/tree/repos/hula/5.0/install/exes/bralaVelSetup.zip/BralaVelSetup.msi" "$unzipped\\BralaVelSetup.msi"
mkdir -p "$app/HulaPOSGui" "$app/install" "$app/TEMP" "$data/screen" "$data/icons" "$data/db"
for f in HulaPOSGui/WPOS.exe TEMP/TermInstall.log; do echo "placeholder" > "$app/$f"; done
for f in screen/main.scr icons/pos.ico db/placeholder.txt; do echo "placeholder" > "$data/$f"; done

# shortcuts
for f in POS.lnk PrintServer.lnk 'Hula Docs.url'; do printf '[InternetShortcut]\nURL=file:///C:/HulaPOS\n' > "home/Desktop/$f"; done
for f in Connector.lnk Desktop.lnk Server.lnk; do printf '[InternetShortcut]\nURL=file:///C:/HulaPOS\n' > "$f"; done

# registry values, written by the program's own RegAccess; the user is the one the program sees
HOME="$run/home" MONO_PATH="$run" csharp -r:ServTermInstall.exe -e '
  IxraNor.RegAccess.Put("InstallUser", TalroLor.UserInfo.GetLogonName());
  IxraNor.RegAccess.Put("AltId", "1001"); IxraNor.RegAccess.Put("ApiKey", "T1APIKEY0001");
  IxraNor.RegAccess.Put("LocnId", "1"); IxraNor.RegAccess.Put("LocNam", "Store 1");
  IxraNor.RegAccess.PutTermData("1", "id9", "id9,man=0,res=1,chk=0,tag=HULA100000009,hid=");
  IxraNor.RegAccess.PutTermData("1", "id1", "id1,man=0,res=1,chk=0,tag=HULA100000001,hid=");' >/dev/null

# the stand-ins' state
machine=$(hostname)
printf 'user\tAdministrator\nuser\tGuest\ngroup\tAdministrators\ngroup\tUsers\tMember=WinNT://WORKGROUP/%s/HULAPOS\nuser\tHULAPOS\tPassword=password\tDescription=HulaPOS user\nuser\tpostgres\tPassword=pgadmin00\n' "$machine" > winnt-accounts.txt
grep -sv '^Share\.\|^Service\.' wmi-state.txt > wmi-state.tmp || true
printf 'Share.HulaPOS$=%s|HulaPOS Share\nShare.HulaData$=%s|HulaData Share\nService.postgresql-9.1=Running\n' "$app" "$data" >> wmi-state.tmp
mv wmi-state.tmp wmi-state.txt
printf 'HulaConnector|%s\\Connector\\BralaVel.exe\nHulaServer|%s\\HulaPOSServer\\HulaPOSServer.exe\n' "$app" "$app" > firewall.txt

# PostgreSQL: the POS database and its user, with the table the uninstall's check reads
export PGPASSWORD=pgadmin00 PGHOST=127.0.0.1 PGPORT=$2 PGOPTIONS='-c client_min_messages=warning'
psql -q -U postgres -d postgres -c 'drop database if exists posdb' -c 'drop user if exists posdb' \
  -c "create user posdb with password 'posdb'" -c 'create database posdb owner posdb'
psql -q -U postgres -d posdb -c 'create table e0 (id int)' -c 'insert into e0 values (1)'
echo "installation laid out in $run"
