#!/usr/bin/env bash
# Makes the Xamarin-style Resource class from src/Resources: Debian's aapt writes R.java, and sed
# turns it into C# (const int fields, so that `case Resource.Id.x:` compiles).
# Usage: resource-class.sh PROJECT_DIR OUTPUT_FILE
set -euo pipefail
project=$1
out=$2
framework=/usr/share/android-framework-res/framework-res.apk
gen=$(mktemp -d)
trap 'rm -rf "$gen"' EXIT
# Resource file names may hold capitals (Xamarin allows them, e.g. AppItemViewStartView.xml, and keeps
# their case in Resource); aapt takes only [a-z0-9_.], so it reads lower-cased copies and the fields get
# their original names back.
res="$gen/res"
cp -r "$project/Resources" "$res"
renames="$gen/renames"
: > "$renames"
find "$res" -type f -name '*[A-Z]*' | while IFS= read -r f; do
  base=$(basename "$f")
  lower=$(printf '%s' "$base" | tr 'A-Z' 'a-z')
  mv "$f" "$(dirname "$f")/$lower"
  echo "$(basename "$(dirname "$f")" | cut -d- -f1) ${lower%%.*} ${base%%.*}" >> "$renames"
done
aapt package -f -m -J "$gen" -M "$project/Properties/AndroidManifest.xml" -S "$res" -I "$framework"
mkdir -p "$(dirname "$out")"
awk -v renames="$renames" '
  BEGIN { while ((getline line < renames) > 0) { split(line, p, " "); orig[p[1] " " p[2]] = p[3] } }
  match($0, /static final class [a-z]+/) { type = substr($0, RSTART + 19, RLENGTH - 19) }
  match($0, /public static final int [A-Za-z0-9_]+=/) {
    name = substr($0, RSTART + 24, RLENGTH - 25)
    if ((type " " name) in orig) sub("int " name "=", "int " orig[type " " name] "=")
  }
  { print }' "$(find "$gen" -name R.java)" |
sed -E \
  -e 's/^package ([a-z0-9_.]+);/namespace Com.TalmeRex.Launcher.Windows10 {/' \
  -e 's/public final class R \{/public partial class Resource {/' \
  -e 's/static final class attr \{/partial class Attribute {/' \
  -e 's/static final class id \{/partial class Id {/' \
  -e 's/static final class layout \{/partial class Layout {/' \
  -e 's/static final class string \{/partial class String {/' \
  -e 's/static final class color \{/partial class Color {/' \
  -e 's/static final class dimen \{/partial class Dimension {/' \
  -e 's/static final class integer \{/partial class Integer {/' \
  -e 's/static final class xml \{/partial class Xml {/' \
  -e 's/static final class drawable \{/partial class Drawable {/' \
  -e 's/static final class anim \{/partial class Animation {/' \
  -e 's/static final class menu \{/partial class Menu {/' \
  -e 's/static final class styleable \{/partial class Styleable {/' \
  -e 's/static final class style \{/partial class Style {/' \
  -e 's/static final class array \{/partial class Array {/' \
  -e 's/static final class bool \{/partial class Boolean {/' \
  -e 's/public static final int ([A-Za-z0-9_]+) ?= ?(-?[0-9a-fx]+);/public const int \1 = \2;/' \
  -e 's/public static final int\[\] ([A-Za-z0-9_]+) = \{/public static int[] \1 = new int[] {/' \
  > "$out"
echo '}' >> "$out"
