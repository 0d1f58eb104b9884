#!/bin/bash
# Makes a fresh CMS 3.0 target (the stand-in's blank project) in the given folder: copies
# stubs/target into it, builds App_Data/CMS.db from stubs/install.sql with sqlite3
# and writes the database file's absolute path into the folder's web.config.
# Usage: bash stubs/new-target.sh <folder>
set -e
if [ -z "$1" ]; then
  echo "Usage: $0 <folder>" >&2
  exit 1
fi
stubs="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$1"
target="$(cd "$1" && pwd)"
cp -R "$stubs/target/." "$target/"
mkdir -p "$target/App_Data"
db="$target/App_Data/CMS.db"
rm -f "$db"
sqlite3 -bail "$db" < "$stubs/install.sql"
escaped="$(printf '%s' "$db" | sed -e 's/&/\&amp;/g' -e 's/"/\&quot;/g' -e 's/</\&lt;/g' -e 's/[\\&|]/\\&/g')"
sed -i "s|connectionString=\"[^\"]*\"|connectionString=\"Data Source=$escaped\"|" "$target/web.config"
echo "Fresh target made in $target"
