#!/bin/sh
# Makes the level editor's local Subversion repository DIR/repo with the structure the editor checks out, seeded from
# the shipped data: level 1 with its road mask, the blank no-road mask, and the configs read from SVN/Configs.
# Prints its URL, for SVN_LEVELS_URL.
# Usage: host/inputs/editor-repo.sh DIR
set -e
data=$(cd "$(dirname "$0")/../../Resources/Platform/Common" && pwd)
dir=$(mkdir -p "$1" && cd "$1" && pwd)
rm -rf "$dir/repo" "$dir/seed"
mkdir -p "$dir/seed/Levels" "$dir/seed/RoadMasks" "$dir/seed/Configs"
cp "$data/Configs/Buildings.txt" "$data/Configs/Global.txt" "$data/Configs/Menu.txt" "$dir/seed/Configs/"
: > "$dir/seed/RoadMasks/no-road.png"
cp "$data/Levels/1.txt" "$dir/seed/Levels/"
cp "$dir/seed/RoadMasks/no-road.png" "$dir/seed/RoadMasks/1.png"
svnadmin create "$dir/repo"
svn import -q -m "Level editor structure" "$dir/seed" "file://$dir/repo"
rm -rf "$dir/seed"
echo "file://$dir/repo"
