#!/bin/bash
# Builds the uninstaller and drives Uninstall.exe with xdotool; run under an X display.
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/src" -nologo -v q || exit 1
export PATH="$root/stubs:$PATH" MONO_IOMAP=all
unset XDG_DATA_HOME
log=(MyApp '$APP$\a.txt' '$APP$\sub\b.txt' '$USER$\c.txt')

# start [LINE...]: a fresh application folder, with an install.log of these lines if any, and the uninstaller started in it
start() {
  local t=$(mktemp -d)
  export HOME=$t/home; app=$t/app; user="$HOME/.local/share/Example Software Group"
  mkdir -p "$app/sub" "$user"
  cp "$root/src/bin/Debug/net48/Uninstall.exe" "$app"
  touch "$app/a.txt" "$app/keep.txt" "$app/sub/b.txt" "$user/c.txt"
  [ $# = 0 ] || printf '%s\n' "$@" > "$app/install.log"
  mono "$app/Uninstall.exe" & pid=$!
}
# answer TITLE KEY...: waits for the box named TITLE and presses the keys (Return: Yes or OK, Tab Return: No)
answer() { timeout 20 xdotool search --sync --onlyvisible --name "^$1\$" > /dev/null && shift && xdotool key "$@" || kill $pid; }
intact() { [ -f "$app/a.txt" ] && [ -f "$app/sub/b.txt" ] && [ -f "$user/c.txt" ] && [ -f "$app/Uninstall.exe" ]; }
within() { for i in {1..50}; do "$@" && return; sleep 0.1; done; false; }
empty() { [ -z "$(ls -A "$app")" ]; }

test_log_answered_no_deletes_nothing() { start "${log[@]}"; answer Uninstall Tab Return; wait $pid && intact; }
test_no_log_answered_no_says_cancelled() { start; answer Error Tab Return; answer OK Return; wait $pid && intact; }
test_log_answered_yes_deletes_listed_files_and_itself() {
  start "${log[@]}"; answer Uninstall Return; wait $pid &&
    [ ! -e "$app/a.txt" ] && [ ! -e "$app/sub/b.txt" ] && [ ! -e "$user/c.txt" ] && [ -f "$app/keep.txt" ] &&
    within [ ! -e "$app/Uninstall.exe" ]
}
test_log_with_gone_folder_and_blank_line_still_deletes_all() {
  start MyApp '$APP$\gone\x.txt' '$APP$\a.txt' ''; answer Uninstall Return; wait $pid && [ ! -e "$app/a.txt" ] && within [ ! -e "$app/Uninstall.exe" ]
}
test_no_log_answered_yes_empties_folder() { start; answer Error Return; wait $pid && within empty; }

passed=0 failed=0
for t in $(compgen -A function test_); do
  if $t; then passed=$((passed + 1)); echo "ok $t"; else failed=$((failed + 1)); echo "FAILED $t"; fi
done
echo "$passed passed, $failed failed"
[ $failed = 0 ]
