#!/usr/bin/env bash
# bash build.sh test           install what is missing, build Solrilor.sln, run the tests
# bash build.sh run NAME [args] start bin/NAME.exe (or bin/Solrilor.NAME.exe) under Mono
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
# Stand-ins for the Windows programs that 049/052 call (cmd, regasm).
export PATH="$PWD/stubs/cmd:$PWD/stubs/regasm:$PATH"

install_missing() {
    local need=()
    for pkg in mono-complete xvfb xauth libgdiplus fonts-dejavu-core libhdf5-103-1 libmono-i18n4.0-all libmono-sqlite4.0-cil libsqlite3-0 libmono-zeroconf1.0-cil libhdf5-hl-100 libgtk-3-0 gcc libc6-dev lame python3 cups printer-driver-cups-pdf poppler-utils; do
        dpkg -s "$pkg" >/dev/null 2>&1 || need+=("$pkg")
    done
    if [ ${#need[@]} -gt 0 ]; then
        local sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
        $sudo apt-get update
        DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y "${need[@]}"
    fi
}

# Printing needs a queue: cupsd runs (a container has no init to start it) and the cups-pdf
# printer "PDF" (writes ~/PDF/*.pdf) is the default.
pdf_printer() {
    local sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
    lpstat -r 2>/dev/null | grep -q '^scheduler is running' || { $sudo cupsd; sleep 1; }
    lpstat -v PDF >/dev/null 2>&1 || $sudo lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
    lpstat -d 2>/dev/null | grep -q ': PDF$' || $sudo lpadmin -d PDF
}

build() {
    mkdir -p bin
    gcc -shared -fPIC -O2 -o bin/libTpcAccess.so stubs/TpcAccess/tpcaccess.c -lm -lpthread
    gcc -O2 -o bin/tpcaccess-responder stubs/TpcAccess/responder.c
    gcc -shared -fPIC -O2 -o bin/libnilibddc.so stubs/nilibddc/nilibddc.c
    dotnet build Solrilor.sln -nologo -v q -clp:ErrorsOnly
}

on_display() {
    if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a "$@"; fi
}

case "$1" in
test)
    install_missing
    pdf_printer
    build
    # The tests' settings and logs stay in bin/ (not the user's ~/.config).
    export XDG_CONFIG_HOME="$PWD/bin/test-config"
    rm -rf "$XDG_CONFIG_HOME"; mkdir -p "$XDG_CONFIG_HOME"
    runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
    set +e
    # The test domain is not unloaded after the last test: Mono finalizes all its objects then, and
    # freeing a font there has aborted in libgdiplus (a double free), once with Mono's crash
    # reporter hanging instead of ending the run.
    # The tests are built into tests/bin/ (the programs scan bin/ for plug-ins) and use the parts in bin/.
    MONO_PATH="$PWD/bin" MONO_NO_UNLOAD=1 on_display mono "$runner" tests/bin/Solrilor.Tests.dll -noshadow -parallel none -verbose | tee bin/xunit.log
    set -e
    # Counted from the per-test lines, in case Mono still fails after the last test and xunit
    # prints no summary.
    finished=$(grep -c '\[FINISHED\]' bin/xunit.log || true)
    failed=$(grep -c '\[FAIL\]' bin/xunit.log || true)
    echo "$((finished - failed)) passed, $failed failed"
    grep -q '^  Finished: ' bin/xunit.log && [ "$failed" = 0 ] && [ "$finished" -gt 0 ]
    ;;
run)
    name="$2"; shift 2
    exe="bin/$name.exe"; [ -f "$exe" ] || exe="bin/Solrilor.$name.exe"
    if [ ! -f "$exe" ]; then install_missing; build; fi
    pdf_printer
    on_display mono "$exe" "$@"
    ;;
*)
    sed -n 2,3p "$0"; exit 2
    ;;
esac
