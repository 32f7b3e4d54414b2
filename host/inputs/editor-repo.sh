#!/bin/sh
# Makes the level editor's local Subversion repository DIR/repo, seeded from the shipped data with the structure the
# editor checks out (Levels/<n>.txt, RoadMasks/<n>.png, Configs/Buildings.txt), and prints its URL for SVN_LEVELS_URL.
# Usage: host/inputs/editor-repo.sh DIR
set -e
data=$(cd "$(dirname "$0")/../../Resources/Platform/Common" && pwd)
dir=$(mkdir -p "$1" && cd "$1" && pwd)
rm -rf "$dir/repo" "$dir/seed"
mkdir -p "$dir/seed/Levels" "$dir/seed/RoadMasks" "$dir/seed/Configs"
cp "$data/Configs/Buildings.txt" "$data/Configs/Global.txt" "$data/Configs/Menu.txt" "$dir/seed/Configs/"
: > "$dir/seed/RoadMasks/no-road.png"
for f in "$data"/Levels/*.txt; do
	cp "$f" "$dir/seed/Levels/"
	cp "$dir/seed/RoadMasks/no-road.png" "$dir/seed/RoadMasks/$(basename "$f" .txt).png"
done
svnadmin create "$dir/repo"
svn import -q -m "Level editor structure" "$dir/seed" "file://$dir/repo"
rm -rf "$dir/seed"
echo "file://$dir/repo"
