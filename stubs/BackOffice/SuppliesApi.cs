// Supply orders (上架单, document kind "supplies"), as the client's Supply: {id, supplierId,
// supplyBatchCode, productList: [SupplyItem]}. A posted order becomes a batch (state 1) in the synced
// "supplybatch" list with one product per row in the "product" list, both handed out in the next
// sync, and a supply document (JH, same id as the order) among the supplier documents. A change
// (PUT) updates the rows' products, adds new ones and hands a product whose row was taken out
// with supplyBatchState 9, which the client's sync deletes. GET gives each row its product's
// inventory and productDidData (1 when a sale that is not voided holds the product).
using System.Globalization;
using System.Text.Json.Nodes;
using static Api;

static class SuppliesApi
{
    /// <summary>The row fields stored (the client also sends its display-only properties).</summary>
    static readonly string[] RowKeys = ["px", "supplyMode", "packageCount", "packagePrice", "supplyWeight", "weightPrice", "totalMoney"];

    public static void Map(WebApplication app, Store db)
    {
        app.MapGet("/api/tenant/supplies/{id}", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var supply = session.Shop.Doc("supplies").FirstOrDefault(s => Str(s["id"]) == id);
                return supply == null ? Fail("supply.000001", "上架单不存在！") : Ok(Read(session.Shop, supply));
            }
        });

        app.MapPost("/api/tenant/supplies", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var supplier = SupplyBalancesApi.Supplier(shop, Str(body["supplierId"]));
                if (supplier == null) return Fail("supply_balance.000002", "货主不存在！");
                var supplierId = Str(supplier.Data["id"]);
                var batches = shop.Lists["supplybatch"];
                var batch = new Item
                {
                    Data = new JsonObject
                    {
                        ["id"] = Guid.NewGuid().ToString("N"),
                        ["batchCode"] = $"{Str(supplier.Data["supplierCode"])}-{batches.Count(b => Str(b.Data["supplierId"]) == supplierId) + 1:D4}",
                        ["supplyCode"] = $"SP{batches.Count + 1:D4}",
                        ["supplierId"] = supplierId,
                        ["carNo"] = "",
                        ["state"] = 1,
                        ["didData"] = 0,
                        ["delFlag"] = 0,
                        ["mqttOptType"] = 1,
                    }
                };
                var doc = SupplyBalancesApi.NewDoc(shop, empId, supplier, "JH", "SJ");
                var supply = new JsonObject
                {
                    ["id"] = Str(doc["id"]),
                    ["supplierId"] = supplierId,
                    ["supplyBatchId"] = Str(batch.Data["id"]),
                    ["supplyBatchCode"] = Str(batch.Data["batchCode"]),
                };
                var error = SetRows(shop, supplier, batch, supply, body);
                if (error != null) return error;
                batches.Add(batch);
                doc["supplyBatchId"] = Str(batch.Data["id"]);
                doc["supplyBatchCode"] = Str(batch.Data["batchCode"]);
                doc["carNo"] = "";
                Totals(doc, supply);
                SupplyBalancesApi.Add(shop, supplier, doc);
                shop.Doc("supplies").Add(supply);
                Console.WriteLine($"[supplies] {Str(doc["balanceCode"])}: batch {Str(batch.Data["batchCode"])}, {((JsonArray)supply["productList"]!).Count} product(s) for {shop.Username}");
                return Ok(Read(shop, supply), "上架成功");
            }
        });

        app.MapPut("/api/tenant/supplies/{id}", (HttpRequest req, string id, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var shop = session.Shop;
                var supply = shop.Doc("supplies").FirstOrDefault(s => Str(s["id"]) == id);
                var doc = shop.Doc("supply-balances").FirstOrDefault(d => Str(d["id"]) == id);
                if (supply == null || doc == null) return Fail("supply.000001", "上架单不存在！");
                if (Str(doc["state"]) == "0") return Fail("supply.000002", "该上架单已作废！");
                var batch = shop.Lists["supplybatch"].FirstOrDefault(b => Str(b.Data["id"]) == Str(supply["supplyBatchId"]));
                if (batch == null || Str(batch.Data["state"]) != "1") return Fail("supply.000003", "该批次已下架  不能修改！");
                var supplier = SupplyBalancesApi.Supplier(shop, Str(supply["supplierId"]));
                if (supplier == null) return Fail("supply_balance.000002", "货主不存在！");
                var error = SetRows(shop, supplier, batch, supply, body);
                if (error != null) return error;
                Totals(doc, supply);
                Console.WriteLine($"[supplies] {Str(doc["balanceCode"])} changed: {((JsonArray)supply["productList"]!).Count} product(s) for {shop.Username}");
                return Ok(Read(shop, supply), "修改成功");
            }
        });
    }

    /// <summary>
    /// Stores the posted rows as the order's rows and the batch's products; null when done, else the
    /// error to answer (nothing is changed then).
    /// </summary>
    static IResult? SetRows(Shop shop, Item supplier, Item batch, JsonObject supply, JsonObject body)
    {
        var rows = (body["productList"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
        if (rows.Count == 0) return Fail("supply.000004", "请先选择商品！");
        var batchId = Str(batch.Data["id"]);
        var products = shop.Lists["product"];
        var templates = rows.Select(r => shop.Lists["producttemplate"].FirstOrDefault(t => Str(t.Data["id"]) == Str(r["productTemplateId"]))).ToList();
        if (templates.Contains(null)) return Fail("supply.000005", "商品资料不存在！");
        var keptIds = rows.Select(r => Str(r["productId"])).ToHashSet();
        var removed = products.Where(p => Str(p.Data["supplyBatchId"]) == batchId && Str(p.Data["supplyBatchState"]) != "9"
            && !keptIds.Contains(Str(p.Data["id"]))).ToList();
        var sold = removed.FirstOrDefault(p => DidData(shop, Str(p.Data["id"])));
        if (sold != null) return Fail("supply.000006", $"商品[{Str(sold.Data["productName"])}]已产生数据  不能删除！");

        foreach (var product in removed)
        {
            product.Data["supplyBatchState"] = 9;
            product.Data["delFlag"] = 1;
            product.Touch();
        }
        var stored = new JsonArray();
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            var t = templates[i]!.Data;
            var product = products.FirstOrDefault(p => Str(p.Data["id"]) == Str(row["productId"]) && Str(p.Data["supplyBatchId"]) == batchId);
            if (product == null)
            {
                product = new Item { Data = new JsonObject { ["id"] = Guid.NewGuid().ToString("N"), ["delFlag"] = 0, ["mqttOptType"] = 1 } };
                products.Add(product);
            }
            else
                product.Touch();
            var p = product.Data;
            var mode = Str(row["supplyMode"]) ?? Str(t["supplyMode"]);
            var package = shop.Lists["productpackage"].FirstOrDefault(k => Str(k.Data["id"]) == Str(t["productPackageId"]));
            p["productTemplateId"] = Str(t["id"]);
            p["supplierId"] = Str(supplier.Data["id"]);
            p["supplierName"] = Str(supplier.Data["supplierName"]);
            p["supplyBatchId"] = batchId;
            p["supplyBatchCode"] = Str(batch.Data["batchCode"]);
            p["supplyBatchState"] = 1;
            p["supplyCarNo"] = Str(batch.Data["carNo"]);
            foreach (var key in new[] { "productCode", "productName", "pinyin", "productPackageId", "productSpec", "produceAddress" })
                p[key] = t[key]?.DeepClone();
            p["productPackageName"] = Str(package?.Data["productPackageName"]);
            p["supplyMode"] = int.Parse(mode ?? "0");
            p["saleMode"] ??= int.Parse(mode ?? "0");
            p["packagePrice"] = Dec(row["packagePrice"]) ?? 0;
            p["weightPrice"] = Dec(row["weightPrice"]) ?? 0;
            p["inventoryCount"] = Dec(row["packageCount"]) ?? 0;
            p["inventoryWeight"] = Dec(row["supplyWeight"]) ?? 0;
            p["enableFlag"] = 1;
            p["description"] ??= "";

            var line = new JsonObject
            {
                ["id"] = Str(row["id"]) ?? Guid.NewGuid().ToString("N"),
                ["supplyId"] = Str(supply["id"]),
                ["productId"] = Str(p["id"]),
                ["productTemplateId"] = Str(t["id"]),
                ["productCode"] = Str(t["productCode"]),
                ["productName"] = Str(t["productName"]),
                ["productPackageName"] = Str(p["productPackageName"]),
                ["productProduceAddress"] = Str(t["produceAddress"]),
                ["productSpec"] = Str(t["productSpec"]),
            };
            foreach (var key in RowKeys.Where(k => row[k] != null))
                line[key] = row[key]!.DeepClone();
            line["supplyMode"] = p["supplyMode"]!.DeepClone();
            stored.Add(line);
        }
        supply["productList"] = stored;
        return null;
    }

    /// <summary>The supply document's pieces and weight.</summary>
    static void Totals(JsonObject doc, JsonObject supply)
    {
        var rows = ((JsonArray)supply["productList"]!).OfType<JsonObject>().ToList();
        doc["supplyCount"] = rows.Sum(r => Dec(r["packageCount"]) ?? 0);
        doc["supplyWeight"] = rows.Sum(r => Dec(r["supplyWeight"]) ?? 0);
    }

    /// <summary>The order with each row's inventory and whether its product has sales.</summary>
    static JsonObject Read(Shop shop, JsonObject supply)
    {
        var copy = (JsonObject)supply.DeepClone();
        foreach (var row in ((JsonArray)copy["productList"]!).OfType<JsonObject>())
        {
            var productId = Str(row["productId"]);
            var product = shop.Lists["product"].FirstOrDefault(p => Str(p.Data["id"]) == productId);
            row["productInventoryCount"] = product?.Data["inventoryCount"]?.DeepClone();
            row["productDidData"] = DidData(shop, productId) ? 1 : 0;
        }
        return copy;
    }

    static bool DidData(Shop shop, string? productId) =>
        shop.Doc("sales").Any(s => Str(s["state"]) != "0" && s["productList"] is JsonArray lines && lines.Any(l => Str(l?["productId"]) == productId));

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
