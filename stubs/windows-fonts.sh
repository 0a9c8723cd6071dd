#!/usr/bin/env bash
# Stand-in for the Windows fonts that the PDFs open (Calibri, Times New Roman): Debian's Carlito
# and Liberation Serif (packages fonts-crosextra-carlito, fonts-liberation), linked under the
# Windows file names in the folder that Environment.SpecialFolder.Fonts gives on Linux (~/.fonts).
set -euo pipefail
fonts="$HOME/.fonts"
mkdir -p "$fonts"
carlito=/usr/share/fonts/truetype/crosextra
liberation=/usr/share/fonts/truetype/liberation
ln -sf "$carlito/Carlito-Regular.ttf" "$fonts/calibri.TTF"
ln -sf "$carlito/Carlito-Italic.ttf" "$fonts/calibrii.TTF"
ln -sf "$carlito/Carlito-Bold.ttf" "$fonts/calibrib.TTF"
ln -sf "$carlito/Carlito-BoldItalic.ttf" "$fonts/calibriz.TTF"
ln -sf "$liberation/LiberationSerif-Regular.ttf" "$fonts/times.TTF"
ln -sf "$liberation/LiberationSerif-Italic.ttf" "$fonts/timesi.TTF"
ln -sf "$liberation/LiberationSerif-Bold.ttf" "$fonts/timesbd.TTF"
ln -sf "$liberation/LiberationSerif-BoldItalic.ttf" "$fonts/timesbi.TTF"
