// Supplier documents (货主单据, document kind "supply-balances"): supply orders (JH), settlements
// (GSJS, GSXDJS), prepayments (GSYF), squaring slips (GSTK) and batch settlements (DXHS), stored as
// the client's SupplyBalance JSON. A document's effect on its supplier's balance (accountBalance of
// the synced supplier) is undone when it is voided; the supplier goes out again in the next sync.
// Beyond the client's fields a payment may carry "supplyId" (the supply order it pays) and a batch
// settlement "jsId" (the settlement that paid it); what a batch settlement still owes is its qkMoney
// less its qkPaidMoney (HsApi.Owed), set anew after a squaring slip or a void.
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using static Api;

static class SupplyBalancesApi
{
    public static void Map(WebApplication app, Store db)
    {
        // Seeded documents get their timestamp from their (local) creation time.
        foreach (var shop in db.Shops)
            foreach (var doc in shop.Doc("supply-balances"))
                doc["createdTimestamp"] ??= new DateTimeOffset(DateTime.Parse(Str(doc["createdTime"])!)).ToUnixTimeMilliseconds();

        // A supplier's documents, voided ones left out: st/et (ms) on the creation time, documentTypes
        // (comma list), jsId; one page when pageIndex is given, else all of them.
        app.MapGet("/api/tenant/supply-balances", (HttpRequest req, string? supplierId, string? sortType, long? pageIndex, long? pageSize,
            long? st, long? et, string? documentTypes, string? jsId) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var shop = session.Shop;
                var types = documentTypes?.Split(',');
                var rows = shop.Doc("supply-balances").Where(d => Str(d["state"]) != "0"
                    && (supplierId == null || Str(d["supplierId"]) == supplierId)
                    && (st == null || Stamp(d) >= st) && (et == null || Stamp(d) <= et)
                    && (types == null || types.Contains(Str(d["documentType"])))
                    && (jsId == null || Str(d["jsId"]) == jsId));
                rows = sortType == "desc" ? rows.OrderByDescending(Stamp) : rows.OrderBy(Stamp);
                var others = supplierId == null ? null : new { accountBalance = Balance(Supplier(shop, supplierId)) };
                if (pageIndex == null) return Ok(new JsonArray(rows.Select(r => (JsonNode)r.DeepClone()).ToArray()), others: others);
                var (page, total) = Page(rows, pageIndex, pageSize);
                return Ok(page, others: others, total: total);
            }
        });

        app.MapGet("/api/tenant/supply-balances/{id}", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var doc = session.Shop.Doc("supply-balances").FirstOrDefault(d => Str(d["id"]) == id);
                return doc == null ? Fail("supply_balance.000001", "单据不存在！") : Ok(doc.DeepClone());
            }
        });

        // The payments made against one supply order.
        app.MapGet("/api/tenant/supply-balances/{id}/pay", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var rows = session.Shop.Doc("supply-balances").Where(d => Str(d["supplyId"]) == id && Str(d["state"]) != "0").OrderBy(Stamp);
                return Ok(new JsonArray(rows.Select(r => (JsonNode)r.DeepClone()).ToArray()));
            }
        });

        // Voids one document ({id, description}) or several ({supplyBalanceList: [{id}], description}).
        app.MapDelete("/api/tenant/supply-balances", (HttpRequest req, [FromBody] JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var ids = body["supplyBalanceList"] is JsonArray list ? list.Select(n => Str(n?["id"])).ToList() : [Str(body["id"])];
                var docs = shop.Doc("supply-balances");
                var voided = new List<JsonObject>();
                foreach (var id in ids)
                {
                    var doc = docs.FirstOrDefault(d => Str(d["id"]) == id);
                    if (doc == null) return Fail("supply_balance.000001", "单据不存在！");
                    if (Str(doc["state"]) == "0") return Reply("sync.000001", "单据已作废！", null, new { state = 0 });
                    voided.Add(doc);
                }
                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId);
                foreach (var doc in voided)
                {
                    doc["state"] = 0;
                    doc["rejectedEmployeeName"] = Str(emp?.Data["employeeName"]);
                    doc["rejectedTime"] = Now();
                    doc["rejectedDescription"] = Str(body["description"]);
                    HsApi.Voided(shop, doc);
                    var supplier = Supplier(shop, Str(doc["supplierId"]));
                    if (supplier != null && Effect(doc) != 0)
                    {
                        supplier.Data["accountBalance"] = Balance(supplier) - Effect(doc);
                        supplier.Touch();
                    }
                }
                Console.WriteLine($"[supply-balances] {string.Join(",", voided.Select(d => Str(d["balanceCode"])))} voided for {shop.Username}");
                var last = voided[^1];
                return Ok(last.DeepClone(), "作废成功", new { accountBalance = Balance(Supplier(shop, Str(last["supplierId"]))) });
            }
        });

        // Posts a document; here the squaring slip (GSTK): it pays the supplier's balance off.
        app.MapPost("/api/tenant/supply-balances", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var type = Str(body["documentType"]);
                if (type == "DXHS") return HsApi.PostHs(shop, empId, body);
                if (type != "GSTK") return Fail("supply_balance.000003", "不支持的单据类型！");
                var supplier = Supplier(shop, Str(body["supplierId"]));
                if (supplier == null) return Fail("supply_balance.000002", "货主不存在！");
                var doc = NewDoc(shop, empId, supplier, type, "GT");
                doc["payModes"] = Str(body["payModes"]);
                doc["payMoney"] = Dec(body["payMoney"]) ?? 0;
                doc["description"] = Str(body["description"]);
                if (Effect(doc) == 0) return Fail("supply_balance.000004", "货款余额为0  无需平账！");
                Add(shop, supplier, doc);
                HsApi.Owed(shop, Str(doc["supplierId"]));
                return Ok(doc.DeepClone(), "平账成功", new { accountBalance = Balance(supplier) });
            }
        });
    }

    /// <summary>A new document of the supplier, its code the prefix, the date and a number.</summary>
    public static JsonObject NewDoc(Shop shop, string? empId, Item supplier, string type, string prefix)
    {
        var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId);
        var now = DateTime.Now;
        return new JsonObject
        {
            ["id"] = Guid.NewGuid().ToString("N"),
            ["documentType"] = type,
            ["balanceCode"] = $"{prefix}{now:yyyyMMdd}{shop.Doc("supply-balances").Count + 1:D4}",
            ["supplierId"] = Str(supplier.Data["id"]),
            ["supplierCode"] = Str(supplier.Data["supplierCode"]),
            ["supplierName"] = Str(supplier.Data["supplierName"]),
            ["supplierMobilePhone"] = Str(supplier.Data["mobilePhone"]),
            ["employeeCode"] = Str(emp?.Data["employeeCode"]),
            ["employeeName"] = Str(emp?.Data["employeeName"]),
            ["state"] = 1,
            ["createdTime"] = now.ToString("yyyy-MM-dd HH:mm:ss"),
            ["recordedTime"] = now.ToString("yyyy-MM-dd HH:mm:ss"),
            ["createdTimestamp"] = new DateTimeOffset(now).ToUnixTimeMilliseconds(),
        };
    }

    /// <summary>Stores the document and applies its effect to the supplier's balance.</summary>
    public static void Add(Shop shop, Item supplier, JsonObject doc)
    {
        var before = Balance(supplier);
        doc["balanceBefore"] = before;
        doc["balanceAfter"] = before + Effect(doc);
        supplier.Data["accountBalance"] = before + Effect(doc);
        supplier.Touch();
        shop.Doc("supply-balances").Add(doc);
        Console.WriteLine($"[supply-balances] {Str(doc["balanceCode"])} ({Str(doc["documentType"])}) for {Str(supplier.Data["supplierName"])}: balance {before} -> {before + Effect(doc)}");
    }

    /// <summary>What the document adds to the supplier's balance (what the shop owes the supplier).</summary>
    public static decimal Effect(JsonObject doc) => Str(doc["documentType"]) switch
    {
        "DXHS" => Dec(doc["hsMoney"]) ?? 0,
        "GSJS" or "GSXDJS" or "GSYF" => -((Dec(doc["payMoney"]) ?? 0) + (Dec(doc["payDiscountMoney"]) ?? 0)),
        "GSTK" => -(Dec(doc["payMoney"]) ?? 0),
        _ => 0,
    };

    public static Item? Supplier(Shop shop, string? id) =>
        shop.Lists["supplier"].FirstOrDefault(s => id != null && Str(s.Data["id"]) == id && Str(s.Data["delFlag"]) != "1");

    public static decimal Balance(Item? supplier) => Dec(supplier?.Data["accountBalance"]) ?? 0;

    static long Stamp(JsonObject doc) => long.TryParse(Str(doc["createdTimestamp"]), out var t) ? t : 0;

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
