#!/bin/sh
# social-seed.sh ANN_DIR BOB_DIR: two debug-build data folders with saved progress (plain XML), for the social runs.
# ann: levels 1-3 as a guest; her account at gate 10002 (levels 1-5 won). bob: at level 5, as a guest and in his account.
progress() { # DIR ACCOUNT NODE...: those nodes unlocked, every level but the last won
  dir=$1; account=$2; shift 2; last=""; for n in "$@"; do last=$n; done
  mkdir -p $dir/$account
  { echo '<?xml version="1.0" encoding="utf-16"?>'
    echo '<PlayerProgress xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema"><Levels>'
    for n in "$@"; do if [ $n -lt 10000 ]; then
      if [ $n = $last ]; then echo "<UserLevel><NodeId>$n</NodeId><HighScore>0</HighScore><Star>0</Star><PlayCount>0</PlayCount></UserLevel>"
      else echo "<UserLevel><NodeId>$n</NodeId><HighScore>5000</HighScore><Star>3</Star><PlayCount>1</PlayCount></UserLevel>"; fi; fi; done
    echo '</Levels><Gates>'
    for n in "$@"; do if [ $n -ge 10000 ]; then echo "<UserGate><NodeId>$n</NodeId><BoughtMapPieces>0</BoughtMapPieces></UserGate>"; fi; done
    echo '</Gates><Lotto><Status>None</Status><EndTime>0001-01-01T00:00:00</EndTime><Result>false</Result></Lotto><PermanentBoosters /></PlayerProgress>'
  } > $dir/$account/playerProgress.xml
  printf '\357\273\277APP_VERSION_STRING\ts1.53.02\n' > $dir/PlayerPrefs.txt
}
rm -rf $1 $2
progress $1 NoId 1 2 3
progress $1 ann 1 2 3 10001 4 5 10002
progress $2 NoId 1 2 3 10001 4 5
progress $2 bob 1 2 3 10001 4 5
