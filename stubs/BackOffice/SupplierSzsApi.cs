// Supplier expense slips (货主支出), documents of kind "supplier-szs" in the client's SupplierSz
// shape: GET /api/tenant/supplier-szs lists the live slips page by page (st/et Unix ms on
// createdTime, kw, sortType) with statistics.zcMoney the sum of their payMoney; POST stores a new
// expense against a supply batch (supplyBatchId, szTypeId, payMoney, payModes, description) and
// returns it; DELETE ({id, description}) voids one (state 0), answering sync.000001 with
// others.state 0 for a slip already voided and sync_batch.000001 with others.state 2 when its
// batch is settled.
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using static Api;

static class SupplierSzsApi
{
    public static void Map(WebApplication app, Store db)
    {
        app.MapGet("/api/tenant/supplier-szs", (HttpRequest req, long? pageIndex, long? pageSize, long? st, long? et, string? kw, string? sortType) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var rows = session.Shop.Doc("supplier-szs").Where(d => Str(d["state"]) != "0")
                    .Where(d => Ms(d["createdTime"]) >= (st ?? long.MinValue) && Ms(d["createdTime"]) <= (et ?? long.MaxValue))
                    .Where(d => string.IsNullOrWhiteSpace(kw) || new[] { "szCode", "supplierName", "supplyBatchCode", "carNo", "szTypeName", "description" }
                        .Any(k => Str(d[k])?.Contains(kw.Trim(), StringComparison.OrdinalIgnoreCase) == true));
                rows = sortType == "asc" ? rows.OrderBy(d => Ms(d["createdTime"])) : rows.OrderByDescending(d => Ms(d["createdTime"]));
                var all = rows.ToList();
                var (page, total) = Page(all, pageIndex, pageSize);
                return Ok(page, statistics: new { zcMoney = all.Sum(d => Dec(d["payMoney"]) ?? 0) }, total: total);
            }
        });

        app.MapPost("/api/tenant/supplier-szs", (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var batch = shop.Lists["supplybatch"].FirstOrDefault(b => Str(b.Data["id"]) == Str(body["supplyBatchId"]))?.Data;
                if (batch == null) return Fail("sz.000001", "批次不存在！");
                if (Str(batch["state"]) == "2") return Reply("sync_batch.000001", "该批次已核算！", null, new { state = 2 });
                var szType = shop.Lists["sztype"].FirstOrDefault(t => Str(t.Data["id"]) == Str(body["szTypeId"]))?.Data;
                if (szType == null) return Fail("sz.000002", "支出类型不存在！");
                if (Dec(body["payMoney"]) is not > 0) return Fail("sz.000003", "请填写支出金额！");
                var supplier = shop.Lists["supplier"].FirstOrDefault(s => Str(s.Data["id"]) == Str(batch["supplierId"]))?.Data;
                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId)?.Data;
                var docs = shop.Doc("supplier-szs");
                var doc = new JsonObject
                {
                    ["id"] = Guid.NewGuid().ToString("N"),
                    ["szCode"] = $"ZC{DateTime.Now:yyyyMMdd}{docs.Count + 1:D4}",
                    ["szTypeId"] = Str(szType["id"]), ["szTypeName"] = Str(szType["szTypeName"]),
                    ["supplierId"] = Str(batch["supplierId"]), ["supplierName"] = Str(supplier?["supplierName"]),
                    ["supplyBatchId"] = Str(batch["id"]), ["supplyBatchCode"] = Str(batch["batchCode"]), ["carNo"] = Str(batch["carNo"]),
                    ["employeeId"] = empId, ["employeeName"] = Str(emp?["employeeName"]),
                    ["payModes"] = Str(body["payModes"]) ?? "XJ", ["payMoney"] = Dec(body["payMoney"]),
                    ["isBd"] = false, ["description"] = Str(body["description"]),
                    ["createdTime"] = Now(), ["recordedTime"] = Now(), ["state"] = 1,
                };
                docs.Add(doc);
                Console.WriteLine($"[supplier-szs] {doc["szCode"]}: {doc["szTypeName"]} {doc["payMoney"]} for batch {doc["supplyBatchCode"]}");
                return Ok(doc.DeepClone(), "保存成功");
            }
        });

        app.MapDelete("/api/tenant/supplier-szs", (HttpRequest req, [FromBody] JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var doc = shop.Doc("supplier-szs").FirstOrDefault(d => Str(d["id"]) == Str(body["id"]));
                if (doc == null) return Fail("sz.000004", "单据不存在！");
                if (Str(doc["state"]) == "0") return Reply("sync.000001", "该单据已作废！", null, new { state = 0 });
                var batch = shop.Lists["supplybatch"].FirstOrDefault(b => Str(b.Data["id"]) == Str(doc["supplyBatchId"]))?.Data;
                if (Str(batch?["state"]) == "2") return Reply("sync_batch.000001", "该批次已核算！", null, new { state = 2 });
                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId)?.Data;
                doc["state"] = 0;
                doc["rejectedEmployeeName"] = Str(emp?["employeeName"]);
                doc["rejectedTime"] = Now();
                doc["rejectedDescription"] = Str(body["description"]);
                Console.WriteLine($"[supplier-szs] {doc["szCode"]} voided");
                return Ok(doc.DeepClone(), "作废成功");
            }
        });
    }

    static long Ms(JsonNode? time) =>
        DateTime.TryParse(Str(time), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var t) ? new DateTimeOffset(t).ToUnixTimeMilliseconds() : 0;

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
