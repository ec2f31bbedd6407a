// Sale documents (kind "sales": sales, returns and the member documents, in the client's Sale JSON).
// GET /api/tenant/sales: one page (pageIndex from 1, pageSize), newest first (sortType=asc for
// oldest first), filtered by creation time (st/et, Unix ms), keyword (kw: code, member, employee,
// remark, product names), member (vipId; the member's balance then comes in others.accountBalance),
// document types (documentType, comma-separated codes), a pay mode among the pays (payMode) and
// state. GET /api/tenant/sales/{id}/pay: the sales a settlement payment paid (its saleList).
// DELETE /api/tenant/sales: voids one document (id) or several (saleList): state 0, the void code
// (...FJ) for the types that have one, who voided it, when and why; the member's balance gets back
// what the document moved: a sale's or a debt slip's (HYQK) balance and credit pays (YE/SZ), a
// return's taken off again, a refund's amount. A document already voided answers sync.000001 with
// others.state 0.
// Seeded documents without a createdTime get the stand-in's start time, so they fall in the
// client's default range (this month).
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using static Api;

static class SaleDocsApi
{
    // The document types whose void has a code of its own (DocumentTypeEnum's ...FJ codes).
    static readonly string[] VoidCodes = ["XS", "XT", "HYJS", "HYXDJS", "HYCZ", "HYQK"];

    public static void Map(WebApplication app, Store db)
    {
        lock (db)
            foreach (var doc in db.Shops.SelectMany(s => s.Doc("sales")))
            {
                doc["createdTime"] ??= Now();
                doc["recordedTime"] ??= Str(doc["createdTime"]);
            }

        app.MapGet("/api/tenant/sales", (HttpRequest req, long? pageIndex, long? pageSize, long? st, long? et, string? kw,
            string? vipId, string? documentType, string? payMode, string? state, string? sortType) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var types = documentType?.Split(',', StringSplitOptions.RemoveEmptyEntries);
                var rows = session.Shop.Doc("sales").Where(d =>
                    (vipId == null || Str(d["vipId"]) == vipId) &&
                    (types == null || types.Contains(Str(d["documentType"]))) &&
                    (payMode == null || (d["payList"] as JsonArray ?? []).Any(p => Str(p?["payMode"]) == payMode)) &&
                    (state == null || Str(d["state"]) == state) &&
                    (st == null || Ms(d) >= st) && (et == null || Ms(d) <= et) &&
                    (string.IsNullOrWhiteSpace(kw) || Matches(d, kw.Trim())));
                var (page, total) = Page(sortType == "asc" ? rows.OrderBy(Ms) : rows.OrderByDescending(Ms), pageIndex, pageSize);
                var vip = vipId == null ? null : session.Shop.Lists["vip"].FirstOrDefault(v => Str(v.Data["id"]) == vipId);
                return Ok(page, others: vip == null ? null : new { accountBalance = Dec(vip.Data["accountBalance"]) ?? 0 }, total: total);
            }
        });

        app.MapGet("/api/tenant/sales/{id}/pay", (HttpRequest req, string id) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var docs = session.Shop.Doc("sales");
                var pay = docs.FirstOrDefault(d => Str(d["id"]) == id);
                if (pay == null) return Fail("sale.000005", "单据不存在！");
                var ids = (pay["saleList"] as JsonArray ?? []).Select(s => Str(s?["id"])).ToList();
                return Ok(new JsonArray(docs.Where(d => ids.Contains(Str(d["id"]))).Select(d => (JsonNode)d.DeepClone()).ToArray()));
            }
        });

        app.MapDelete("/api/tenant/sales", (HttpRequest req, [FromBody] JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var (shop, empId) = session;
                var ids = body["saleList"] is JsonArray list ? list.Select(s => Str(s?["id"])).Distinct().ToList() : [Str(body["id"])];
                var targets = shop.Doc("sales").Where(d => ids.Contains(Str(d["id"]))).ToList();
                if (targets.Count == 0 || targets.Count != ids.Count) return Fail("sale.000005", "单据不存在！");
                if (targets.FirstOrDefault(d => Str(d["state"]) == "0") is { } voided)
                    return Reply("sync.000001", $"单据{Str(voided["saleCode"])}已作废！", null, new { state = 0 });

                var emp = shop.Lists["employee"].FirstOrDefault(e => Str(e.Data["id"]) == empId);
                foreach (var d in targets)
                {
                    var type = Str(d["documentType"]);
                    if (VoidCodes.Contains(type)) d["documentType"] = type + "FJ";
                    d["state"] = 0;
                    d["rejectedEmployeeName"] = Str(emp?.Data["employeeName"]);
                    d["rejectedTime"] = Now();
                    d["rejectedDescription"] = Str(body["description"]);
                    var vip = shop.Lists["vip"].FirstOrDefault(v => Str(v.Data["id"]) == Str(d["vipId"]));
                    var onAccount = SaleEditApi.OnAccount(d["payList"] as JsonArray ?? new JsonArray());
                    var back = type == "HYTK" ? Math.Abs(Dec(d["receivedMoney"]) ?? 0) : type is "XS" or "HYQK" ? onAccount : type == "XT" ? -onAccount : 0;
                    if (back != 0 && vip != null)
                    {
                        vip.Data["accountBalance"] = (Dec(vip.Data["accountBalance"]) ?? 0) + back;
                        vip.Touch();
                    }
                }
                Console.WriteLine($"[sales] voided {string.Join(", ", targets.Select(d => Str(d["saleCode"])))} for {shop.Username}");
                return Ok(targets.Count == 1 ? targets[0].DeepClone() : null, "作废成功");
            }
        });
    }

    static long Ms(JsonObject d) =>
        DateTime.TryParse(Str(d["createdTime"]), CultureInfo.InvariantCulture, out var t) ? new DateTimeOffset(t).ToUnixTimeMilliseconds() : 0;

    static bool Matches(JsonObject d, string kw) =>
        new[] { "saleCode", "vipName", "vipMobilePhone", "employeeName", "description" }.Any(k => Str(d[k])?.Contains(kw) == true) ||
        (d["productList"] as JsonArray ?? []).Any(p => Str(p?["productName"])?.Contains(kw) == true);

    static decimal? Dec(JsonNode? n) =>
        decimal.TryParse(Str(n), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
}
