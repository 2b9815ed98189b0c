#!/bin/sh
# Makes the C# Resource class (SyvoLio.Droid.Resource) from the app's resources as Xamarin.Android's build does:
# Debian's aapt gives the ids (R.java); aapt takes only lower-case file names, the C# names keep the files' case.
# Usage: aapt-resource.sh <Resources dir> <AndroidManifest.xml> <output .cs>
set -e
src=$1; manifest=$2; out=$3; work=$(dirname "$out")/aapt
rm -rf "$work"; mkdir -p "$work/res" "$work/gen"
renames=""
for f in "$src"/*/*; do
  dir=$(basename "$(dirname "$f")"); name=$(basename "$f"); lower=$(echo "$name" | tr 'A-Z' 'a-z')
  mkdir -p "$work/res/$dir"; cp "$f" "$work/res/$dir/$lower"
  if [ "$name" != "$lower" ]; then renames="$renames -e s/int_${lower%%.*}=/int_${name%%.*}=/"; fi
done
aapt package -f -m -J "$work/gen" -M "$manifest" -S "$work/res" -I /usr/share/android-framework-res/framework-res.apk
sed -E -e 's/public static final int /int_/' $renames \
    -e 's/^ *int_([A-Za-z0-9_]+)=(0x[0-9a-f]+);/            public const int \1 = \2;/' \
    -e 's/^package .*;/namespace SyvoLio.Droid\n{/' \
    -e 's/^public final class R \{/    public partial class Resource\n    {/' \
    -e 's/^    public static final class (.)(.*) \{/        public partial class \U\1\E\2\n        {/' \
    -e 's/^    \}/        }/' -e 's/^\}/    }\n}/' \
    "$(find "$work/gen" -name R.java)" > "$out"
