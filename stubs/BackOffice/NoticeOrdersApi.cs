// Notice orders (the customers' web / WeChat orders), kept in the synced list "noticeorder":
// PATCH /api/tenant/notice-orders stores the state the client sends (1 confirmed, 0 rejected; 2 is
// waiting) and hands the order out again in the next sync; GET /api/tenant/notice-orders/web gives
// one page of them, newest first, created between st and et (ms timestamps), each with its
// productList and its member's code, name and phone, and their count in total when the request
// asks for it with its "...-Query-Count: 1" header. A PATCH without a state is refused.
// POST /stub/notice-orders?openId=...: the stand-in's own path for trying a push; it stores the
// orders of a push message ({"noticeorder": [...]}) as new waiting orders (state 2) of the shop whose
// openId is the push topic, handed out in the next sync.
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
                if (body["state"] == null) return Fail("notice_order.000002", "订单状态不能为空！");
                order.Data["state"] = body["state"]?.DeepClone();
                order.Touch();
                Console.WriteLine($"[notice-orders] {Str(order.Data["orderCode"])}: state {Str(order.Data["state"])}");
                return Ok(null);
            }
        });

        app.MapPost("/stub/notice-orders", (string? openId, JsonObject body) =>
        {
            lock (db)
            {
                var shop = db.Shops.FirstOrDefault(s => s.OpenId == openId);
                if (shop == null) return Fail("login.000001", "账号不存在！");
                foreach (var node in body["noticeorder"] as JsonArray ?? new JsonArray())
                {
                    var order = (JsonObject)node!.DeepClone();
                    order["state"] = 2;
                    order["createdTimestamp"] ??= Store.Ms();
                    shop.Lists["noticeorder"].Add(new Item { Data = order });
                    Console.WriteLine($"[notice-orders] {Str(order["orderCode"])} stored for {shop.Username}");
                }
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
