// Selling: POST /api/tenant/sales stores a sale or a return (documentType XS or XT) as a document of
// kind "sales", in the shape the client reads back (sale code, times, member, employee, lines with
// their product names, pays); pays by member balance (YE) or credit (SZ) lower the member's balance
// for a sale and raise it for a return, and the new balance is returned in others.accountBalance;
// the owners' write-offs and the whole-order rounding are stored as a pay of mode YH (优惠); a
// member's refund (HYTK, no lines) lowers the member's balance by its amount.
// PATCH /api/tenant/products/batch stores price, sale mode and enable-flag changes of products; the
// products go out again in the next sync.
using System.Globalization;
using System.Text.Json.Nodes;
using static Api;

static class SalesApi
{
    public static void Map(WebApplication app, Store db)
    {
        app.MapPost("/api/tenant/sales", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var documentType = Str(body["documentType"]) ?? "XS";
                if (documentType != "XS" && documentType != "XT" && documentType != "HYTK") return Fail("sale.000001", "单据类型不正确！");
                var items = body["productList"] as JsonArray ?? new JsonArray();
                if (items.Count == 0 && documentType != "HYTK") return Fail("sale.000002", "请先选择商品！");
                var vip = shop.Lists["vip"].FirstOrDefault(v => Str(v.Data["id"]) == Str(body["vipId"]) && Str(v.Data["delFlag"]) != "1");
                var pays = body["payList"] as JsonArray ?? new JsonArray();
                var onAccount = documentType == "HYTK" ? Math.Abs(Dec(body["orderPayMoney"]) ?? 0) : pays.Where(p => Str(p?["payMode"]) is "YE" or "SZ").Sum(p => Dec(p!["money"]) ?? 0);
                if (onAccount != 0 && (vip == null || Str(vip.Data["vipCode"]) == "0000"))
                    return Fail("sale.000003", "散客不能使用充值卡或赊账！");

                var preYhMoney = items.Sum(l => Dec(l?["preYhMoney"]) ?? 0);
                var yhMoney = preYhMoney + (Dec(body["mlMoney"]) ?? 0);
                var storedPays = (JsonArray)pays.DeepClone();
                if (yhMoney != 0) storedPays.Add(new JsonObject { ["payMode"] = "YH", ["money"] = yhMoney });

                var lines = new JsonArray();
                foreach (var node in items)
                {
                    var product = shop.Lists["product"].FirstOrDefault(p => Str(p.Data["id"]) == Str(node?["productId"]));
                    if (product == null) return Fail("sale.000004", "商品不存在！");
                    var p = product.Data;
                    var line = (JsonObject)node!.DeepClone();
                    line["id"] = Guid.NewGuid().ToString("N");
                    foreach (var key in new[] { "productName", "productCode", "productSpec", "productPackageName", "supplierId", "supplierName",
                                 "supplyBatchId", "supplyBatchCode", "supplyBatchState", "supplyCarNo", "supplyMode" })
                        line[key] = p[key]?.DeepClone();
                    lines.Add(line);
                }

                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId);
                var docs = shop.Doc("sales");
                var suppliers = lines.Select(l => Str(l!["supplierName"])).Distinct().ToList();
                var sale = new JsonObject
                {
                    ["id"] = Str(body["id"]) ?? Guid.NewGuid().ToString("N"),
                    ["documentType"] = documentType,
                    ["saleCode"] = $"{documentType}{DateTime.Now:yyyyMMdd}{docs.Count + 1:D4}",
                    ["vipId"] = Str(vip?.Data["id"]),
                    ["vipCode"] = Str(vip?.Data["vipCode"]) ?? "0000",
                    ["vipName"] = Str(vip?.Data["vipName"]) ?? "临时客户",
                    ["vipMobilePhone"] = Str(vip?.Data["mobilePhone"]),
                    ["supplierName"] = suppliers.Count == 1 ? suppliers[0] : null,
                    ["employeeId"] = empId,
                    ["employeeCode"] = Str(emp?.Data["employeeCode"]),
                    ["employeeName"] = Str(emp?.Data["employeeName"]),
                    ["saleMoney"] = Dec(body["saleMoney"]),
                    ["preYhMoney"] = preYhMoney,
                    ["mlMoney"] = Dec(body["mlMoney"]),
                    ["realMoney"] = Dec(body["realMoney"]),
                    ["receivedMoney"] = Dec(body["orderPayMoney"]),
                    ["description"] = Str(body["description"]),
                    ["bd"] = body["bd"]?.DeepClone(),
                    ["state"] = 1,
                    // The sale's own time (recordedTime) is the one the client gives for a back-entered
                    // sale (bd 1), earlier than when it was created.
                    ["createdTime"] = Now(),
                    ["recordedTime"] = Str(body["createdTime"]) ?? Now(),
                    ["productList"] = lines,
                    ["payList"] = storedPays,
                };
                docs.Add(sale);

                object? others = null;
                if (vip != null)
                {
                    var balance = Dec(vip.Data["accountBalance"]) ?? 0;
                    if (onAccount != 0)
                    {
                        balance += documentType == "XT" ? onAccount : -onAccount;
                        vip.Data["accountBalance"] = balance;
                        vip.Touch();
                    }
                    others = new { accountBalance = balance };
                }
                Console.WriteLine($"[sales] {sale["saleCode"]}: {lines.Count} line(s), {sale["realMoney"]} for {shop.Username}");
                return Ok(sale.DeepClone(), "收银成功", others);
            }
        });

        app.MapPatch("/api/tenant/products/batch", (HttpRequest req, List<JsonObject> changes) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var count = 0;
                foreach (var change in changes)
                {
                    var product = session.Shop.Lists["product"].FirstOrDefault(p => Str(p.Data["id"]) == Str(change["id"]));
                    if (product == null) continue;
                    foreach (var key in new[] { "packagePrice", "weightPrice", "packageWeight", "saleMode", "enableFlag" })
                        if (change[key] != null) product.Data[key] = change[key]!.DeepClone();
                    product.Touch();
                    count++;
                }
                Console.WriteLine($"[products] {count} product(s) changed for {session.Shop.Username}");
                return Ok(count);
            }
        });
    }

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
