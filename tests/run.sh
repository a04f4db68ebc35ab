#!/usr/bin/env bash
# HTTP tests of the 時段業績 page: a copy of the site on a database of its own, served by start.sh,
# driven with curl as a browser would (sign in, open the page, post the form).
set -u
cd "$(dirname "$0")/.."
export PORT=${TEST_PORT:-18080}
tmp=$(mktemp -d)
cp -r src "$tmp/site"
rm -f "$tmp/site/App_Data/pos.db"
today=$(date +%F)
sqlite3 "$tmp/site/App_Data/pos.db" < src/App_Data/schema.sql
sqlite3 "$tmp/site/App_Data/pos.db" "
insert into POS_storedat values ('0000', '總部'), ('0001', '台北店'), ('0002', '台中店');
insert into POS_user values ('hq', '', '0000'), ('s1', '0001', '0000');
insert into POS_receipt values ('0001', '01', '$today 10:05:00', 100), ('0001', '01', '$today 10:40:00', 250),
    ('0001', '02', '$today 11:10:00', 300), ('0002', '01', '$today 10:20:00', 500);"
bash start.sh "$tmp/site" > "$tmp/server.log" 2>&1 &
server=$!
trap 'kill $server; wait $server; rm -rf "$tmp"' EXIT
base=http://127.0.0.1:$PORT
for _ in $(seq 120); do
    curl -sf -o /dev/null "$base/signin.ashx" && break
    sleep 0.5
done

passed=0 failed=0
page=
user=
# Signs a user in (the cookie jar keeps the session) and opens the page, with the query string given.
open() {
    user=$1
    curl -sS -c "$tmp/$user" -o /dev/null "$base/signin.ashx?user=$user"
    page=$(curl -sS -b "$tmp/$user" -c "$tmp/$user" "$base/e4/7sell_rpt5.aspx${2:-}")
}
hidden() {
    sed -n "s/.*id=\"$1\" value=\"\([^\"]*\)\".*/\1/p" <<< "$page"
}
# The value the browser sends for a field of the page.
field() {
    case $1 in
        cb*) sed -n "/name=\"$1\"/,/<\/select>/s/.*selected=\"selected\" value=\"\([^\"]*\)\".*/\1/p" <<< "$page" ;;
        de*) sed -n "s/.*value=\"\([^\"]*\)\" name=\"$1\".*/\1/p" <<< "$page" ;;
    esac
}
# Posts the form back as the browser does, to the event target: the page's fields, those given as NAME=VALUE changed.
post() {
    local name kv args=(--data-urlencode "__EVENTTARGET=$1" --data-urlencode "__EVENTARGUMENT="
        --data-urlencode "__VIEWSTATE=$(hidden __VIEWSTATE)" --data-urlencode "__EVENTVALIDATION=$(hidden __EVENTVALIDATION)")
    local -A fields
    for name in cbCOMNO cbKIND cbZoom deBEGDT deENDDT; do fields[$name]=$(field $name); done
    grep -q 'id="cbNO_STORE"[^>]*disabled' <<< "$page" || fields[cbNO_STORE]=$(field cbNO_STORE)
    grep -q 'name="cbShowLabels" checked' <<< "$page" && fields[cbShowLabels]=on
    for kv in "${@:2}"; do fields[${kv%%=*}]=${kv#*=}; done
    for name in "${!fields[@]}"; do [ -n "${fields[$name]}" ] && args+=(--data-urlencode "$name=${fields[$name]}"); done
    page=$(curl -sS -b "$tmp/$user" -c "$tmp/$user" "${args[@]}" "$base/e4/7sell_rpt5.aspx")
}
check() {
    if grep -qF -- "$2" <<< "$page"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1: no $2"; fi
}
check_not() {
    if grep -qF -- "$2" <<< "$page"; then failed=$((failed + 1)); echo "FAIL: $1: has $2"; else passed=$((passed + 1)); fi
}
series() { # NAME ARGUMENT VALUE ...: the series' points as the chart draws them
    local s="<caption>$1</caption>"
    shift
    while [ $# -gt 0 ]; do s+="<tr><th>$1</th><td>$2</td></tr>"; shift 2; done
    echo "$s</table>"
}
alert() { echo "alert('$1');"; }

# Open, as HQ: every store plus 98 and 99 (the last, so preselected), today's dates, the title, today's chart.
open hq
for store in "0000; 總部" "0001; 台北店" "0002; 台中店" "98; 全部門市依門市"; do check "open hq" "<option value=\"$store\">"; done
check "open hq" '<option selected="selected" value="99; 全部門市">'
check "open hq" 'id="cbNO_STORE" title="請從過濾條件來選取門市" class="aspNetDisabled" disabled="disabled"'
check "open hq" "value=\"$today\" name=\"deBEGDT\""
check "open hq" "value=\"$today\" name=\"deENDDT\""
check "open hq" "<h2>時段業績</h2>"
check "open hq" "$(series 所有門市彙總 10:00 850 11:00 300)"
check "open hq" "$(series 日均 10:00 575 11:00 575)"
check "open hq" 'style="height:650px;'
check "open hq" '<p class="crosshair">False</p><table class="series" data-view="SplineSeriesView" data-labels="True"'

# Open, as a store user: its own store only, and its registers' chart.
open s1
check "open store" '<option selected="selected" value="0001; 台北店">'
check_not "open store" '台中店'
check_not "open store" '全部門市'
check_not "open store" 'disabled'
check "open store" "$(series 01號收銀機 10:00 350)"
check "open store" "$(series 日均 11:00 325)"

# Open with ?COMNO=: that store is preselected and drawn.
open hq "?COMNO=0002"
check "open ?COMNO=" '<option selected="selected" value="0002; 台中店">'
check "open ?COMNO=" "$(series 01號收銀機 10:00 500)"

# Query: the two date alerts, then the chart of the chosen store over the dates.
open s1
post "" btnQUERY=查詢 deENDDT=$(date -d yesterday +%F)
check "query end before begin" "$(alert "查詢區間 日期迄天 不可小於 日期起天")"
post "" btnQUERY=查詢 deBEGDT=$(date -d "366 days ago" +%F) deENDDT=$today
check "query over 365 days" "$(alert "查詢區間 不可超過365天")"
post "" btnQUERY=查詢 deBEGDT=$(date -d "365 days ago" +%F) deENDDT=$today
check "query" "$(series 01號收銀機 10:00 350)"
check "query" "$(series 02號收銀機 11:00 300)"
check_not "query" "alert("
post "" btnQUERY=查詢 deBEGDT=2000-01-01 deENDDT=2000-01-02
check "query with no sales" "$(alert 無業績)"
# As HQ, the query leaves the HQ out of cbNO_STORE and draws the store chosen in cbCOMNO: 99 all stores, or one store.
open hq
post "" btnQUERY=查詢
check_not "query hq" 'value="0000">'
check "query hq" "$(series 所有門市彙總 10:00 850 11:00 300)"
post "" btnQUERY=查詢 "cbCOMNO=0002; 台中店"
check "query hq store" "$(series 01號收銀機 10:00 500)"
check_not "query hq store" "02號收銀機"

# Store: 98 draws one line per store by name, and the average over stores marked by circles, with axis titles.
open hq
post cbCOMNO "cbCOMNO=98; 全部門市依門市"
check "store 98" "$(series 台北店 10:00 350 11:00 300)"
check "store 98" "$(series 台中店 10:00 500)"
check "store 98" "data-marker=\"Circle\">$(series 時段平均金額 10:00 425 11:00 300)"
check "store 98" '<p class="axis-title">時段</p><p class="axis-title">金額(1150)</p>'
post cbCOMNO "cbCOMNO=0001; 台北店"
check "store" "$(series 01號收銀機 10:00 350)"
check "store" "$(series 02號收銀機 11:00 300)"

# Kind: 客數 and 客單 redraw with QTY and AVG and their axis titles.
post cbCOMNO "cbCOMNO=98; 全部門市依門市"
post cbKIND cbKIND=客數
check "kind 客數" "$(series 台北店 10:00 2 11:00 1)"
check "kind 客數" "$(series 時段平均客數 10:00 1 11:00 1)"
check "kind 客數" "<p class=\"axis-title\">客數(4)</p>"
post cbKIND cbKIND=客單
check "kind 客單" "$(series 台北店 10:00 175 11:00 300)"
check "kind 客單" "$(series 時段平均客單 10:00 337 11:00 300)"
check "kind 客單" "<p class=\"axis-title\">客單(287)</p>"

# Labels off: no series labels, the crosshair on; the title is kept.
post cbShowLabels cbShowLabels=
check "labels off" '<p class="crosshair">True</p><table class="series" data-view="LineSeriesView" data-labels="False"'
check_not "labels off" 'data-labels="True"'
check "labels off" "<h2>時段業績</h2>"

# Zoom: 140 and over draws 1000 high.
post cbZoom cbZoom=140
check "zoom" 'style="height:1000px;'

echo "$passed passed, $failed failed"
[ $failed -eq 0 ] || { tail -n 40 "$tmp/server.log"; exit 1; }
