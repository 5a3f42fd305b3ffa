#!/bin/bash
# Builds every project of the solution (net48, run under Mono), after fetching the web pages' script
# libraries from the npm registry into web/js/ (not tracked).
set -euo pipefail
cd "$(dirname "$0")"

# package@version, its file, the name the pages load it by: the versions whose API the pages call
# (jQuery 1.8, whose attr("checked") is the box's state; jQuery UI 1.10, whose dialog buttons hold
# .ui-button-text). CommonJS lines are dropped, so that each runs on the page's jQuery.
while read -r package file name; do
  [ -f "web/js/$name" ] && continue
  tmp=$(mktemp -d)
  (cd "$tmp" && npm pack -q "$package" >/dev/null && tar xzf ./*.tgz --strip-components=1)
  sed -e "/= require('jquery');\$/d" -e '/^module\.exports = /d' "$tmp/$file" > "web/js/$name"
  rm -rf "$tmp"
done <<'LIBS'
jquery@1.8.3 tmp/jquery.js jquery.js
jquery-validation@1.14.0 dist/jquery.validate.js jquery.validate.js
jquery-ui@1.10.5 jquery-ui.js jquery-ui.js
bootstrap@3.2.0 dist/js/bootstrap.js bootstrap.js
bootstrap-select@1.6.3 dist/js/bootstrap-select.js bootstrap-select.js
jquery-jeditable@1.8.0 src/jquery.jeditable.js jquery.jeditable.js
noty@2.4.1 js/noty/packaged/jquery.noty.packaged.js jquery.noty.packaged.js
jquery-i18n@1.0.1 index.js jquery.i18n.js
LIBS

dotnet build All.sln -nologo -v:m "$@"
