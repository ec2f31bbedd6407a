// Stock counts (盘点): POST /api/tenant/inventories stores the count as a document of kind
// "inventories" and sets each counted product's stock to the counted quantity (its weight for a
// product supplied by weight, supplyMode 1, else its piece count); the products go out again in the
// next sync. It returns the stored count (each line before/after/change and money, and the total).
using System.Globalization;
using System.Text.Json.Nodes;
using static Api;

static class InventoryApi
{
    public static void Map(WebApplication app, Store db)
    {
        app.MapPost("/api/tenant/inventories", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var items = body["productList"] as JsonArray;
                if (items == null || items.Count == 0) return Fail("inventory.000001", "请先盘点商品！");
                var counted = new List<(Item Product, decimal After)>();
                foreach (var node in items)
                {
                    var product = shop.Lists["product"].FirstOrDefault(p => Str(p.Data["id"]) == Str(node?["productId"]) && Str(p.Data["delFlag"]) != "1");
                    if (product == null) return Fail("inventory.000002", "商品不存在！");
                    if (Dec(node!["inventoryAfter"]) is not { } after) return Fail("inventory.000003", "请填写盘点数量！");
                    counted.Add((product, after));
                }

                var first = counted[0].Product.Data;
                var supplier = shop.Lists["supplier"].FirstOrDefault(s => Str(s.Data["id"]) == Str(first["supplierId"]));
                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId);
                var docs = shop.Doc("inventories");
                var doc = new JsonObject
                {
                    ["id"] = Guid.NewGuid().ToString("N"),
                    ["inventoryCode"] = $"PD{DateTime.Now:yyyyMMdd}{docs.Count + 1:D4}",
                    ["supplierId"] = Str(first["supplierId"]),
                    ["supplierName"] = Str(supplier?.Data["supplierName"]),
                    ["supplierMobilePhone"] = Str(supplier?.Data["mobilePhone"]),
                    ["employeeId"] = empId,
                    ["employeeName"] = Str(emp?.Data["employeeName"]),
                    ["description"] = Str(body["description"]),
                    ["createdTime"] = Now(),
                };
                var lines = new JsonArray();
                decimal total = 0;
                foreach (var (product, after) in counted)
                {
                    var p = product.Data;
                    var byWeight = Str(p["supplyMode"]) == "1";
                    var field = byWeight ? "inventoryWeight" : "inventoryCount";
                    var before = Dec(p[field]) ?? 0;
                    var price = Dec(p[byWeight ? "weightPrice" : "packagePrice"]) ?? 0;
                    var money = Math.Round((after - before) * price, 2);
                    total += money;
                    lines.Add(new JsonObject
                    {
                        ["productId"] = Str(p["id"]), ["productName"] = Str(p["productName"]),
                        ["supplyBatchCode"] = Str(p["supplyBatchCode"]), ["supplyMode"] = p["supplyMode"]?.DeepClone(),
                        ["inventoryBefore"] = before, ["inventoryAfter"] = after, ["changedCount"] = after - before,
                        ["inventoryMoney"] = money,
                    });
                    p[field] = after;
                    product.Touch();
                }
                doc["productList"] = lines;
                doc["inventoryMoney"] = total;
                docs.Add(doc);
                Console.WriteLine($"[inventories] {doc["inventoryCode"]}: {counted.Count} product(s) counted for {shop.Username}");
                return Ok(doc.DeepClone(), "盘点成功");
            }
        });
    }

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
