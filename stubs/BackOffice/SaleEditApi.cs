// One sale document and its edits (documents of kind "sales", as POST /api/tenant/sales stores them).
// GET /api/tenant/sales/{id}: the document with its lines and pays.
// GET /api/tenant/docs/{type}/{id}/check/9: may the document be edited (it exists, has that type and
// is not voided; a voided one answers sync.000001 with others.state 0).
// GET /api/tenant/vips/{id}: the member as the sync hands it out (with its balance).
// PUT /api/tenant/sales: the edited sale replaces the stored one (same id, code and times): its lines
// (names and batch data kept from the original line of the same product), amounts, remark and pays;
// the member's balance gets back the original's balance and credit pays (YE/SZ) and loses the new
// ones; the new balance comes in others.accountBalance. A voided sale answers sync.000001 with state 0.
// PATCH /api/tenant/sales/yh: the owners' write-off per line (lines by id; lines of an accounted
// batch, supplyBatchState 2, are kept), the sale's preYhMoney is their sum; the lines' and the
// sale's realMoney go down by what their write-off went up.
// A walk-in sale and a member's sale with a line of an accounted batch are seeded for each shop at
// start (built from the shop's own products and members).
using System.Globalization;
using System.Text.Json.Nodes;
using static Api;

static class SaleEditApi
{
    public static void Map(WebApplication app, Store db)
    {
        lock (db)
            foreach (var shop in db.Shops)
                Seed(shop);

        app.MapGet("/api/tenant/sales/{id}", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var sale = session.Shop.Doc("sales").FirstOrDefault(d => Str(d["id"]) == id);
                return sale == null ? Fail("sale.000005", "单据不存在！") : Ok(sale.DeepClone());
            }
        });

        app.MapGet("/api/tenant/docs/{type}/{id}/check/9", (HttpRequest req, string type, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var sale = session.Shop.Doc("sales").FirstOrDefault(d => Str(d["id"]) == id);
                if (sale == null || Str(sale["documentType"]) != type && Str(sale["state"]) != "0") return Fail("sale.000005", "单据不存在！");
                if (Str(sale["state"]) == "0") return Reply("sync.000001", "单据已作废！", null, new { state = 0 });
                return Ok(new JsonObject());
            }
        });

        app.MapGet("/api/tenant/vips/{id}", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var vip = session.Shop.Lists["vip"].FirstOrDefault(v => Str(v.Data["id"]) == id && Str(v.Data["delFlag"]) != "1");
                return vip == null ? Fail("vip.000001", "客户不存在！") : Ok(vip.Data.DeepClone());
            }
        });

        app.MapPut("/api/tenant/sales", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var sale = shop.Doc("sales").FirstOrDefault(d => Str(d["id"]) == Str(body["id"]));
                if (sale == null || Str(sale["documentType"]) is not ("XS" or "XSFJ")) return Fail("sale.000005", "单据不存在！");
                if (Str(sale["state"]) == "0") return Reply("sync.000001", "单据已作废！", null, new { state = 0 });
                if (body["productList"] is not JsonArray items || items.Count == 0) return Fail("sale.000002", "请先选择商品！");
                var vip = shop.Lists["vip"].FirstOrDefault(v => Str(v.Data["id"]) == Str(sale["vipId"]));
                var pays = body["payList"] as JsonArray ?? new JsonArray();
                var onAccount = OnAccount(pays);
                if (onAccount != 0 && (vip == null || Str(vip.Data["vipCode"]) == "0000"))
                    return Fail("sale.000003", "散客不能使用充值卡或赊账！");

                var oldLines = sale["productList"] as JsonArray ?? new JsonArray();
                var lines = new JsonArray();
                foreach (var node in items)
                {
                    var old = oldLines.FirstOrDefault(l => Str(l?["productId"]) == Str(node?["productId"]));
                    if (old == null) return Fail("sale.000004", "商品不存在！");
                    var line = (JsonObject)node!.DeepClone();
                    line["id"] = Guid.NewGuid().ToString("N");
                    foreach (var key in new[] { "productName", "productCode", "productSpec", "productPackageName", "supplierId", "supplierName",
                                 "supplyBatchId", "supplyBatchCode", "supplyBatchState", "supplyCarNo", "supplyMode" })
                        line[key] = old[key]?.DeepClone();
                    lines.Add(line);
                }

                var preYhMoney = lines.Sum(l => Dec(l?["preYhMoney"]) ?? 0);
                var yhMoney = preYhMoney + (Dec(body["mlMoney"]) ?? 0);
                var storedPays = (JsonArray)pays.DeepClone();
                if (yhMoney != 0) storedPays.Add(new JsonObject { ["payMode"] = "YH", ["money"] = yhMoney });
                var oldOnAccount = OnAccount(sale["payList"] as JsonArray ?? new JsonArray());

                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId);
                var suppliers = lines.Select(l => Str(l!["supplierName"])).Distinct().ToList();
                sale["supplierName"] = suppliers.Count == 1 ? suppliers[0] : null;
                sale["employeeId"] = empId;
                sale["employeeCode"] = Str(emp?.Data["employeeCode"]);
                sale["employeeName"] = Str(emp?.Data["employeeName"]);
                sale["saleMoney"] = Dec(body["saleMoney"]);
                sale["preYhMoney"] = preYhMoney;
                sale["mlMoney"] = Dec(body["mlMoney"]);
                sale["realMoney"] = Dec(body["realMoney"]);
                sale["receivedMoney"] = Dec(body["orderPayMoney"]);
                sale["description"] = Str(body["description"]);
                sale["productList"] = lines;
                sale["payList"] = storedPays;

                object? others = null;
                if (vip != null)
                {
                    var balance = Dec(vip.Data["accountBalance"]) ?? 0;
                    if (oldOnAccount != onAccount)
                    {
                        balance += oldOnAccount - onAccount;
                        vip.Data["accountBalance"] = balance;
                        vip.Touch();
                    }
                    others = new { accountBalance = balance };
                }
                Console.WriteLine($"[sales] {sale["saleCode"]} edited: {lines.Count} line(s), {sale["realMoney"]} for {shop.Username}");
                return Ok(sale.DeepClone(), "修改成功", others);
            }
        });

        app.MapPatch("/api/tenant/sales/yh", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var sale = session.Shop.Doc("sales").FirstOrDefault(d => Str(d["id"]) == Str(body["id"]));
                if (sale == null) return Fail("sale.000005", "单据不存在！");
                if (Str(sale["state"]) == "0") return Reply("sync.000001", "单据已作废！", null, new { state = 0 });
                var lines = sale["productList"] as JsonArray ?? new JsonArray();
                foreach (var node in body["productList"] as JsonArray ?? new JsonArray())
                {
                    var line = lines.FirstOrDefault(l => Str(l?["id"]) == Str(node?["id"]));
                    if (line == null) return Fail("sale.000004", "商品不存在！");
                    if (Str(line["supplyBatchState"]) == "2") continue;
                    var yh = Dec(node!["preYhMoney"]) ?? 0;
                    line["realMoney"] = (Dec(line["realMoney"]) ?? 0) + (Dec(line["preYhMoney"]) ?? 0) - yh;
                    line["preYhMoney"] = yh;
                }
                var preYhMoney = lines.Sum(l => Dec(l?["preYhMoney"]) ?? 0);
                sale["realMoney"] = (Dec(sale["realMoney"]) ?? 0) + (Dec(sale["preYhMoney"]) ?? 0) - preYhMoney;
                sale["preYhMoney"] = preYhMoney;
                Console.WriteLine($"[sales] {sale["saleCode"]}: owners' write-off {sale["preYhMoney"]} for {session.Shop.Username}");
                return Ok(sale.DeepClone(), "抹零成功");
            }
        });
    }

    /// <summary>A walk-in sale and a member's sale with a line of an accounted batch, both paid in cash.</summary>
    static void Seed(Shop shop)
    {
        var products = shop.Lists["product"].Select(p => p.Data).Take(2).ToList();
        var member = shop.Lists["vip"].Select(v => v.Data).FirstOrDefault(v => Str(v["vipCode"]) != "0000");
        var walkIn = shop.Lists["vip"].Select(v => v.Data).FirstOrDefault(v => Str(v["vipCode"]) == "0000");
        var emp = shop.Employee("0000")?.Data;
        if (products.Count < 2 || member == null || walkIn == null) return;

        JsonObject Line(JsonObject p, decimal count, decimal weight, int? batchState, decimal preYh)
        {
            var byWeight = Str(p["saleMode"]) == "1";
            var price = Dec(byWeight ? p["weightPrice"] : p["packagePrice"]) ?? 0;
            var money = Math.Round((byWeight ? weight : count) * price, 2);
            var line = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString("N"), ["productId"] = Str(p["id"]), ["saleMode"] = p["saleMode"]?.DeepClone(),
                ["productCount"] = count, ["productWeight"] = weight, ["productPrice"] = price,
                ["saleMoney"] = money, ["preYhMoney"] = preYh, ["realMoney"] = money - preYh,
            };
            foreach (var key in new[] { "productName", "productCode", "productSpec", "productPackageName", "supplierId", "supplierName",
                         "supplyBatchId", "supplyBatchCode", "supplyCarNo", "supplyMode" })
                line[key] = p[key]?.DeepClone();
            line["supplyBatchState"] = batchState ?? (int?)p["supplyBatchState"];
            return line;
        }

        JsonObject Sale(string code, JsonObject vip, string payMode, params JsonObject[] lines)
        {
            var saleMoney = lines.Sum(l => Dec(l["saleMoney"]) ?? 0);
            var preYh = lines.Sum(l => Dec(l["preYhMoney"]) ?? 0);
            var pays = new JsonArray { new JsonObject { ["payMode"] = payMode, ["money"] = saleMoney - preYh } };
            if (preYh != 0) pays.Add(new JsonObject { ["payMode"] = "YH", ["money"] = preYh });
            var suppliers = lines.Select(l => Str(l["supplierName"])).Distinct().ToList();
            return new JsonObject
            {
                ["id"] = $"{shop.TenantId}-{code}", ["documentType"] = "XS", ["saleCode"] = code,
                ["vipId"] = Str(vip["id"]), ["vipCode"] = Str(vip["vipCode"]), ["vipName"] = Str(vip["vipName"]), ["vipMobilePhone"] = Str(vip["mobilePhone"]),
                ["supplierName"] = suppliers.Count == 1 ? suppliers[0] : null,
                ["employeeId"] = Str(emp?["id"]), ["employeeCode"] = Str(emp?["employeeCode"]), ["employeeName"] = Str(emp?["employeeName"]),
                ["saleMoney"] = saleMoney, ["preYhMoney"] = preYh, ["mlMoney"] = 0, ["realMoney"] = saleMoney - preYh, ["receivedMoney"] = saleMoney - preYh,
                ["description"] = "", ["state"] = 1, ["createdTime"] = Now(), ["recordedTime"] = Now(),
                ["productList"] = new JsonArray(lines.Cast<JsonNode>().ToArray()), ["payList"] = pays,
            };
        }

        var docs = shop.Doc("sales");
        docs.Add(Sale("XS-S0001", walkIn, "XJ", Line(products[0], 2, 40, null, 0)));
        docs.Add(Sale("XS-S0002", member, "XJ", Line(products[0], 1, 20, 2, 2), Line(products[1], 3, 0, null, 0)));
    }

    public static decimal OnAccount(JsonArray pays) => pays.Where(p => Str(p?["payMode"]) is "YE" or "SZ").Sum(p => Dec(p!["money"]) ?? 0);

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
