#!/usr/bin/env bash
# Serves the page as start.sh does and checks each of its jobs with curl.
cd "$(dirname "$0")/.."
export LC_ALL=C PORT=8090
work=$(mktemp -d)
bash start.sh > "$work/server.log" 2>&1 &
server=$!
trap 'kill $server; wait $server; rm -rf "$work"' EXIT
url="http://127.0.0.1:$PORT/Inventory/monthlystock_new.aspx"
page="$url?StaffID=1&StaffRoleID=7&LangID=2"
for i in $(seq 300); do curl -sf -o /dev/null "$url" && break; sleep 1; done

passed=0
failed=0
check()
{
    local name=$1
    shift
    if "$@"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $name"; fi
}
has() { grep -qF -- "$2" <<< "$1"; }
select_of() { sed -n "/<select name=\"$2\"/,/<\/select>/p" <<< "$1"; }
sql() { mysql caltalio -e "$1"; }
reset()
{
    sql "DELETE FROM Document; DELETE FROM DocDetail; DELETE FROM DocDetailTemp; DELETE FROM Materials;
        DELETE FROM StaffRoleInventory; DELETE FROM ProductLevel WHERE ProductLevelID<>1;
        UPDATE ProductLevel SET ProductLevelName='Main Inventory'; $1"
}
export_csv()
{
    local body vs ev
    body=$(curl -s "$page")
    vs=$(sed -n 's/.*id="__VIEWSTATE" value="\([^"]*\)".*/\1/p' <<< "$body")
    ev=$(sed -n 's/.*id="__EVENTVALIDATION" value="\([^"]*\)".*/\1/p' <<< "$body")
    curl -s -D "$work/headers" "$page" --data-urlencode "__VIEWSTATE=$vs" --data-urlencode "__EVENTVALIDATION=$ev" \
        -d "ddlInv=1&ddlCountStockMonth=$last_month&ddlCountStockYear=$last_year&DocumentID=$1&BtnExportExcel1=Export" | tr -d '\r'
}
last_month=$(date -d "$(date +%Y-%m-01) -1 month" +%-m)
last_year=$(date -d "$(date +%Y-%m-01) -1 month" +%Y)
header="No.,Material Code,Material Name,Stock Qty,Counted Qty,Difference,Unit"

without_parameters()
{
    has "$(curl -s "$url")" '<script type="text/javascript">window.close();</script>'
}

role_with_two_inventories()
{
    reset "INSERT INTO ProductLevel VALUES (2, 'Kitchen'); INSERT INTO StaffRoleInventory VALUES (7, 1), (7, 2);"
    local body
    body=$(curl -s "$page")
    has "$body" '<span id="lbl_1_1">Monthly Stock Count</span>' &&
    has "$body" 'require_var = {"staffId":1,"staffRole":7,"langId":2,"dbShopId":1,"docStatus":0}' &&
    [ "$(select_of "$body" ddlInv | grep -c '<option')" = 2 ] &&
    has "$(select_of "$body" ddlInv)" '<option selected="selected" value="1">Main Inventory</option>' &&
    has "$(select_of "$body" ddlInv)" '<option value="2">Kitchen</option>' &&
    has "$(select_of "$body" ddlCountStockMonth)" "<option selected=\"selected\" value=\"$last_month\">" &&
    has "$(select_of "$body" ddlCountStockYear)" "<option selected=\"selected\" value=\"$last_year\">" &&
    has "$body" '<input type="text" value="-" name="txtLastTransferDate"' &&
    ! grep -q '<select name="ddlCount.*disabled' <<< "$body"
}

open_count_locks_month()
{
    reset "INSERT INTO Document VALUES (1, 1, 10, 2, NOW() - INTERVAL 3 MONTH), (2, 1, 10, 1, NOW());"
    local body
    body=$(curl -s "$page")
    grep -q '<select name="ddlCountStockMonth" disabled="disabled" id="ddlCountStockMonth"' <<< "$body" &&
    grep -q '<select name="ddlCountStockYear" disabled="disabled" id="ddlCountStockYear"' <<< "$body" &&
    has "$(select_of "$body" ddlCountStockMonth)" "<option selected=\"selected\" value=\"$(date +%-m)\">" &&
    has "$(select_of "$body" ddlCountStockYear)" "<option selected=\"selected\" value=\"$(date +%Y)\">" &&
    has "$body" "<input type=\"text\" value=\"$(date '+%d %B %Y')\" name=\"txtLastTransferDate\"" &&
    has "$body" '<span id="lbl_2_8">The count month has not ended yet</span>'
}

role_without_inventory()
{
    reset "UPDATE ProductLevel SET ProductLevelName='Central Store';"
    local list
    list=$(select_of "$(curl -s "$url?StaffID=1&StaffRoleID=8&LangID=2")" ddlInv)
    [ "$(grep -c '<option' <<< "$list")" = 1 ] && has "$list" '<option selected="selected" value="1">Central Store</option>'
}

month_export()
{
    reset "INSERT INTO Materials VALUES (1, 'M001', 'Flour', 'kg', 1000), (2, 'M002', 'Sugar', 'bag', 1);
        SET @month = DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01');
        INSERT INTO Document VALUES (1, 1, 1, 2, @month - INTERVAL 1 MONTH), (2, 1, 1, 2, @month + INTERVAL 14 DAY),
            (3, 1, 2, 2, LAST_DAY(@month) + INTERVAL 18 HOUR), (4, 1, 4, 2, @month + INTERVAL 9 DAY),
            (5, 1, 1, 1, @month + INTERVAL 11 DAY), (6, 1, 1, 2, @month + INTERVAL 1 MONTH), (7, 2, 1, 2, @month);
        INSERT INTO DocDetail (DocumentID, ShopID, ProductID, ProductAmount) VALUES (1, 1, 1, 1000000), (1, 1, 2, 20),
            (2, 1, 1, 300000), (3, 1, 1, 50000), (4, 1, 2, 5.5), (5, 1, 1, 7000), (6, 1, 1, 9000), (7, 2, 1, 4000);"
    local expected="$header
1,M001,Flour,\"1,250.00\",0,0,kg
2,M002,Sugar,14.50,0,0,bag"
    [ "$(export_csv 0)" = "$expected" ] &&
    grep -q 'Content-Disposition: attachment; filename="Monthly Stock Count.csv"' "$work/headers" &&
    [ "$(export_csv "")" = "$expected" ]
}

document_export()
{
    reset "INSERT INTO Materials VALUES (1, 'M001', 'Flour', 'kg', 1000), (2, 'M002', 'Sugar', 'bag', 1);
        INSERT INTO Document VALUES (20, 1, 10, 1, NOW()), (21, 1, 10, 2, NOW() - INTERVAL 1 MONTH);
        INSERT INTO DocDetailTemp VALUES (20, 1, 1, 12.5, 12, 'kg'), (20, 1, 2, 3, -1, 'bag');
        INSERT INTO DocDetail VALUES (20, 1, 1, 99, 99, 'kg'), (21, 1, 2, 1200, 1250, 'bag');"
    [ "$(export_csv 20)" = "$header
1,M001,Flour,12.50,12.00,-0.50,kg
2,M002,Sugar,3.00,0.00,-3.00,bag" ] &&
    [ "$(export_csv 21)" = "$header
1,M002,Sugar,\"1,200.00\",\"1,250.00\",50.00,bag" ]
}

unreachable_database_is_logged()
{
    rm -rf src/Caltalio/LogFiles
    service mariadb stop > /dev/null
    curl -s -o /dev/null "$page"
    service mariadb start > /dev/null
    grep -q 'StockCountMonthly PageLoad' src/Caltalio/LogFiles/*
}

check "opened without parameters closes the window" without_parameters
check "a role with two inventories" role_with_two_inventories
check "an open count locks the count month" open_count_locks_month
check "a role without inventories gets the default one" role_without_inventory
check "month export" month_export
check "document export" document_export
check "an unreachable database is logged" unreachable_database_is_logged
reset
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
