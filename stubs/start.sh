#!/bin/sh
# Starts the program under Xvfb with the stand-ins: the tournament server and ValneTix Live
# (stubs/TournamentServer, on port 80 so "This computer" in the start dialog reaches it, Live key
# ABC123) and the notepad stand-in (stubs/bin). Build first (see README.md).
cd "$(dirname "$0")/.."
prefs=/usr/share/ValneTix/DorsaRen/Preferences.ini
mkdir -p "$(dirname "$prefs")"
if [ -f "$prefs" ]; then
    sed -i 's#^FTLiveURL=.*#FTLiveURL=http://127.0.0.1#' "$prefs"
else
    printf '[LiveScores]\nFTLiveURL=http://127.0.0.1\n' > "$prefs"
fi
(cd stubs/TournamentServer/bin/Debug/net48 && exec mono TournamentServer.exe --port 80 --token ABC123) &
server=$!
PATH="$PWD/stubs/bin:$PATH" xvfb-run -a -s "-screen 0 1600x1000x24" mono DorsaRen/bin/Debug/net48/DorsaRen.exe
kill $server
