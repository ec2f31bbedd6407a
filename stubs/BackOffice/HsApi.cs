// Supplier settlement (代销核算) and delisting (下架): the lists GET /api/tenant/supply-balances/hs
// (settlements, documentType DXHS) and /xj (delisted batches, DXXJ), page by page for a date range
// (st, et: ms since the epoch, on createdTimestamp), a keyword (kw), the filters state and
// batchState, and the refill cursor pt, with their totals in statistics when the Query-Stat header
// asks for them (products only when Request-Items names them); GET
// /api/tenant/supplies/batches/{id}/hs, a delisted batch with its sold products (from its
// delisting document) and its expenses (documents of kind "supplier-szs" with that supplyBatchId),
// for settling it; PostHs, the settlement posted to POST /api/tenant/supply-balances with
// documentType DXHS (fees per batch or per unit, the batch's expenses, the settled money added to
// the supplier's balance, returned in others.accountBalance, and owed in qkMoney), which marks the
// batch settled (state 2 on its delisting document and on the synced batch); Voided, called when a
// document is voided: a voided settlement leaves its batch unsettled again (3), a voided delisting
// (DXXJ) puts the batch and its products on sale again (1, handed out in the next sync); Owed, after
// a payment or a void, sets what the supplier's settlements have been paid (qkPaidMoney). Seeded
// documents without a createdTime are dated in the last hours at start, so that they show in the
// client's default range (this month).
using System.Globalization;
using System.Text.Json.Nodes;
using static Api;

static class HsApi
{
    public static void Map(WebApplication app, Store db)
    {
        foreach (var shop in db.Shops)
            foreach (var kind in new[] { "supply-balances", "supplier-szs" })
            {
                var undated = shop.Doc(kind).Where(d => d["createdTime"] == null).ToList();
                for (var i = 0; i < undated.Count; i++) Stamp(undated[i], DateTime.Now.AddHours(i - undated.Count));
            }

        app.MapGet("/api/tenant/supply-balances/hs", (HttpRequest req, long? pageIndex, long? pageSize, long? st, long? et, long? pt, string? kw) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var rows = Find(session.Shop, "DXHS", st, et, pt, kw).Where(d => Str(d["state"]) != "0").ToList();
                return List(req, rows, pageIndex, pageSize, ["saleMoney", "dxMoney", "szMoney", "hsMoney"]);
            }
        });

        app.MapGet("/api/tenant/supply-balances/xj", (HttpRequest req, long? pageIndex, long? pageSize, long? st, long? et, long? pt, string? kw, int? state, int? batchState) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var rows = Find(session.Shop, "DXXJ", st, et, pt, kw)
                    .Where(d => state == null || Str(d["state"]) == state.ToString())
                    .Where(d => batchState == null || Str(d["supplyBatchState"]) == batchState.ToString()).ToList();
                return List(req, rows, pageIndex, pageSize, ["supplyCount", "supplyWeight", "saleCount", "saleWeight", "primeMoney", "saleMoney"]);
            }
        });

        app.MapGet("/api/tenant/supplies/batches/{id}/hs", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var xj = Delisting(session.Shop, id);
                if (xj == null) return Ok(null);
                var products = new JsonArray();
                foreach (var p in xj["productList"]?.AsArray() ?? new JsonArray())
                {
                    var product = new JsonObject { ["id"] = Str(p!["productId"]), ["supplierId"] = Str(xj["supplierId"]), ["supplyBatchId"] = id, ["supplyPackageCount"] = p["supplyCount"]?.DeepClone() };
                    foreach (var key in new[] { "productName", "supplyMode", "supplyWeight", "saleCount", "saleWeight", "saleMoney", "primeMoney", "saleOrderCount",
                                 "packageSaleOrderCount", "packageSaleCount", "packageSaleMoney", "packagePrimeMoney" })
                        product[key] = p[key]?.DeepClone();
                    products.Add(product);
                }
                return Ok(new JsonObject
                {
                    ["id"] = id, ["batchCode"] = Str(xj["supplyBatchCode"]), ["supplierId"] = Str(xj["supplierId"]), ["carNo"] = Str(xj["carNo"]),
                    ["state"] = xj["supplyBatchState"]?.DeepClone(), ["productList"] = products,
                    ["szList"] = new JsonArray(Expenses(session.Shop, id).Select(s => (JsonNode)s.DeepClone()).ToArray()),
                });
            }
        });
    }

    /// <summary>POST /api/tenant/supply-balances with documentType DXHS: settles a delisted batch (the caller holds the lock).</summary>
    public static IResult PostHs(Shop shop, string? empId, JsonObject body)
    {
        var batchId = Str(body["supplyBatchId"]);
        var xj = Delisting(shop, batchId);
        if (xj == null) return Reply("sync_batch.000001", "批次不存在！", null, new { state = 0 });
        if (Str(xj["supplyBatchState"]) == "2") return Reply("sync_batch.000001", "该批次已核算！", null, new { state = 2 });
        var supplier = SupplyBalancesApi.Supplier(shop, Str(xj["supplierId"]));
        if (supplier == null) return Fail("supply_balance.000002", "货主不存在！");

        var hsType = Str(body["hsType"]) == "2" ? 2 : 1;
        var fees = (body["productList"] as JsonArray ?? new JsonArray()).ToDictionary(p => Str(p!["productId"]) ?? "", p => Dec(p!["unitDxFee"]) ?? 0);
        var products = new JsonArray();
        var dxMoney = hsType == 1 ? Dec(body["dxMoney"]) ?? 0 : 0;
        foreach (var node in xj["productList"]?.AsArray() ?? new JsonArray())
        {
            var p = (JsonObject)node!.DeepClone();
            if (hsType == 2)
            {
                var fee = fees.GetValueOrDefault(Str(p["productId"]) ?? "");
                p["unitDxFee"] = fee;
                dxMoney += Math.Round(fee * (Dec(p[Str(p["supplyMode"]) == "1" ? "saleWeight" : "saleCount"]) ?? 0), 2, MidpointRounding.AwayFromZero);
            }
            products.Add(p);
        }
        var szList = Expenses(shop, batchId).Select(s => (JsonNode)new JsonObject { ["szTypeId"] = Str(s["szTypeId"]), ["szTypeName"] = Str(s["szTypeName"]), ["payModes"] = Str(s["payModes"]), ["payMoney"] = Dec(s["payMoney"]) }).ToArray();
        var szMoney = szList.Sum(s => Dec(s!["payMoney"]) ?? 0);
        var saleMoney = Dec(xj["saleMoney"]) ?? 0;

        var doc = SupplyBalancesApi.NewDoc(shop, empId, supplier, "DXHS", "HS");
        foreach (var key in new[] { "supplyBatchId", "supplyBatchCode", "carNo" }) doc[key] = xj[key]?.DeepClone();
        doc["hsType"] = hsType;
        doc["saleMoney"] = saleMoney;
        doc["szMoney"] = szMoney;
        doc["dxMoney"] = dxMoney;
        doc["hsMoney"] = saleMoney - szMoney - dxMoney;
        doc["qkMoney"] = saleMoney - szMoney - dxMoney;
        doc["qkPaidMoney"] = 0;
        doc["description"] = Str(body["description"]);
        doc["productList"] = products;
        doc["szList"] = new JsonArray(szList);
        SetBatchState(shop, batchId, 2);
        doc["supplyBatchState"] = 2;
        SupplyBalancesApi.Add(shop, supplier, doc);
        Owed(shop, Str(doc["supplierId"]));
        return Ok(doc.DeepClone(), "核算成功", new { accountBalance = SupplyBalancesApi.Balance(supplier) });
    }

    /// <summary>
    /// A voided settlement (DELETE /api/tenant/supply-balances) leaves its batch delisted and unsettled again; a voided
    /// delisting puts its batch and the batch's products on sale again; what the settlements were paid is set anew.
    /// </summary>
    public static void Voided(Shop shop, JsonObject doc)
    {
        var batchId = Str(doc["supplyBatchId"]);
        if (Str(doc["documentType"]) == "DXHS" && Delisting(shop, batchId) != null) SetBatchState(shop, batchId, 3);
        if (Str(doc["documentType"]) == "DXXJ")
        {
            SetBatchState(shop, batchId, 1);
            foreach (var product in shop.Lists["product"].Where(p => Str(p.Data["supplyBatchId"]) == batchId && Str(p.Data["supplyBatchState"]) != "9"))
            {
                product.Data["supplyBatchState"] = 1;
                product.Touch();
            }
        }
        Owed(shop, Str(doc["supplierId"]));
    }

    /// <summary>
    /// What each settlement of the supplier that owes (qkMoney) has been paid (qkPaidMoney) by the payments not voided,
    /// oldest first: a prepayment (GSYF) pays the settlement of its supply order's batch, a settlement payment (GSJS,
    /// GSXDJS) the settlements naming it (jsId), a squaring slip (GSTK) those made before it.
    /// </summary>
    public static void Owed(Shop shop, string? supplierId)
    {
        var docs = shop.Doc("supply-balances").Where(d => Str(d["supplierId"]) == supplierId && Str(d["state"]) != "0").OrderBy(Ms).ToList();
        var owing = docs.Where(d => Str(d["documentType"]) == "DXHS" && d["qkMoney"] != null).ToList();
        foreach (var hs in owing) hs["qkPaidMoney"] = 0;
        foreach (var pay in docs.Where(d => Str(d["documentType"]) is "GSYF" or "GSJS" or "GSXDJS" or "GSTK"))
        {
            var batchId = Str(docs.FirstOrDefault(d => Str(d["id"]) == Str(pay["supplyId"]))?["supplyBatchId"]);
            var left = -SupplyBalancesApi.Effect(pay);
            foreach (var hs in owing.Where(h => Str(pay["documentType"]) == "GSTK" ? Ms(h) < Ms(pay)
                         : Str(h["jsId"]) == Str(pay["id"]) || batchId != null && Str(h["supplyBatchId"]) == batchId))
            {
                var money = Math.Max(0, Math.Min(left, (Dec(hs["qkMoney"]) ?? 0) - (Dec(hs["qkPaidMoney"]) ?? 0)));
                hs["qkPaidMoney"] = (Dec(hs["qkPaidMoney"]) ?? 0) + money;
                left -= money;
            }
        }
    }

    /// <summary>The batch's state on its delisting document and on the synced batch (which the expenses check).</summary>
    static void SetBatchState(Shop shop, string? batchId, int state)
    {
        Delisting(shop, batchId)?["supplyBatchState"] = state;
        var batch = shop.Lists["supplybatch"].FirstOrDefault(b => Str(b.Data["id"]) == batchId);
        if (batch == null) return;
        batch.Data["state"] = state;
        batch.Touch();
    }

    /// <summary>The valid delisting document of a batch.</summary>
    static JsonObject? Delisting(Shop shop, string? batchId) =>
        shop.Doc("supply-balances").LastOrDefault(d => Str(d["documentType"]) == "DXXJ" && Str(d["state"]) == "1" && Str(d["supplyBatchId"]) == batchId);

    /// <summary>The batch's expenses that are not voided.</summary>
    static IEnumerable<JsonObject> Expenses(Shop shop, string? batchId) =>
        shop.Doc("supplier-szs").Where(s => Str(s["supplyBatchId"]) == batchId && Str(s["state"]) != "0");

    static IEnumerable<JsonObject> Find(Shop shop, string documentType, long? st, long? et, long? pt, string? kw) =>
        shop.Doc("supply-balances")
            .Where(d => Str(d["documentType"]) == documentType)
            .Where(d => (st == null || Ms(d) >= st) && (et == null || Ms(d) <= et) && (pt == null || Ms(d) < pt))
            .Where(d => string.IsNullOrWhiteSpace(kw) || new[] { "balanceCode", "supplierCode", "supplierName", "supplyBatchCode", "carNo" }
                .Any(k => Str(d[k])?.Contains(kw.Trim(), StringComparison.OrdinalIgnoreCase) == true))
            .OrderByDescending(Ms);

    /// <summary>One page of the documents, their products only when asked for, the totals when asked for.</summary>
    static IResult List(HttpRequest req, List<JsonObject> rows, long? pageIndex, long? pageSize, string[] totals)
    {
        var (page, total) = Page(rows, pageIndex, pageSize);
        if (!Header(req, "-Request-Items").Contains("product"))
            foreach (var row in page) row!.AsObject().Remove("productList");
        var statistics = Header(req, "-Query-Stat") == "1" ? totals.ToDictionary(k => k, k => rows.Sum(d => Dec(d[k]) ?? 0)) : null;
        return Ok(page, statistics: statistics, total: total);
    }

    static string Header(HttpRequest req, string suffix) =>
        req.Headers.FirstOrDefault(h => h.Key.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)).Value.ToString();

    static void Stamp(JsonObject doc, DateTime time)
    {
        doc["createdTime"] = time.ToString("yyyy-MM-dd HH:mm:ss");
        doc["recordedTime"] ??= doc["createdTime"]!.DeepClone();
        doc["createdTimestamp"] = new DateTimeOffset(time).ToUnixTimeMilliseconds();
    }

    static long Ms(JsonObject doc) => long.TryParse(Str(doc["createdTimestamp"]), out var ms) ? ms : 0;

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
