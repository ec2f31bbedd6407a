// Notice orders (the customers' web / WeChat orders), kept in the synced list "noticeorder":
// PATCH /api/tenant/notice-orders stores the state the client sends (1 confirmed, 0 rejected; 2 is
// waiting) and hands the order out again in the next sync; GET /api/tenant/notice-orders/web gives
// one page of them, newest first, created between st and et (ms timestamps), each with its
// productList and its member's code, name and phone, and their count in total when the request
// asks for it with its "...-Query-Count: 1" header.
using System.Text.Json.Nodes;
using static Api;

static class NoticeOrdersApi
{
    public static void Map(WebApplication app, Store db)
    {
        app.MapMethods("/api/tenant/notice-orders", new[] { "PATCH" }, (HttpRequest req, JsonObject body) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var order = session.Shop.Lists["noticeorder"].FirstOrDefault(o => Str(o.Data["id"]) == Str(body["id"]));
                if (order == null) return Fail("notice_order.000001", "订单不存在！");
                order.Data["state"] = body["state"]?.DeepClone();
                order.Touch();
                Console.WriteLine($"[notice-orders] {Str(order.Data["orderCode"])}: state {Str(order.Data["state"])}");
                return Ok(null);
            }
        });

        app.MapGet("/api/tenant/notice-orders/web", (HttpRequest req, string? sortType, long? st, long? et, long? pageIndex, long? pageSize) =>
        {
            lock (db)
            {
                if (db.SessionOf(req) is not { } session) return SessionTimeout();
                var shop = session.Shop;
                var rows = shop.Lists["noticeorder"].Select(o => o.Data)
                    .Where(o => Str(o["delFlag"]) != "1")
                    .Where(o => long.TryParse(Str(o["createdTimestamp"]), out var t) && t >= (st ?? 0) && t <= (et ?? long.MaxValue));
                rows = sortType == "asc" ? rows.OrderBy(Stamp) : rows.OrderByDescending(Stamp);
                var (page, total) = Page(rows, pageIndex, pageSize);
                foreach (var order in page.Select(o => o!.AsObject()))
                {
                    var vip = shop.Lists["vip"].FirstOrDefault(v => Str(v.Data["id"]) == Str(order["vipId"]));
                    order["vipCode"] = Str(vip?.Data["vipCode"]);
                    order["vipName"] = Str(vip?.Data["vipName"]);
                    order["vipMobilePhone"] = Str(vip?.Data["mobilePhone"]);
                }
                var counted = req.Headers.Any(h => h.Key.EndsWith("-Query-Count") && h.Value == "1");
                return Ok(page, total: counted ? total : 0);
            }
        });
    }

    static long Stamp(JsonObject o) => long.TryParse(Str(o["createdTimestamp"]), out var t) ? t : 0;
}
