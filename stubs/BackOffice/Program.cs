// BackOffice: a plain stand-in of the back-office service for running the client locally.
// It answers the paths the client calls (SystemParam.GetUrl() + "/api" + path) in the shape the
// client reads: a Result {code: "1" or an error code, message, data, sysTime "yyyy-MM-dd HH:mm:ss",
// others, statistics, total}. Data live in memory, seeded from seed.json beside the program; it
// listens where appsettings.json's "Urls" says (http://127.0.0.1:5080). Captcha codes are printed
// to the console instead of being texted. Its own helper paths are under /stub: the phone's scan
// of a login QR code (POST /stub/qrcode/scan), a plain reset-password page and a new web order
// (POST /stub/notice-orders, NoticeOrdersApi.cs). The documents of
// each area (sales, supplier documents, ...) are answered from files of their own beside this one.
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Api;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
var app = builder.Build();
// All data, in plain collections: every handler locks on it.
var db = Store.Load(Path.Combine(AppContext.BaseDirectory, builder.Configuration["SeedFile"] ?? "seed.json"));

app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

// Below the lowest client version (setting MinClientVersion, unset by default; the client sends its
// version in the "v" header, P258) the logins that look for it answer upgrade.000000 with an appPath
// on this stand-in, so the client's upgrade prompt (LoginWindow.DealUpgrade) can be tried.
string[] upgradePaths = ["/api/tenant/client/captcha/login", "/api/tenant/client/login", "/api/tenant/client/employee/login",
    "/api/tenant/login/qrcode", "/api/tenant/qrcode/login/check"];
app.Use(async (ctx, next) =>
{
    var version = new string(ctx.Request.Headers["v"].ToString().Where(char.IsDigit).ToArray());
    if (int.TryParse(builder.Configuration["MinClientVersion"], out var min) && upgradePaths.Contains(ctx.Request.Path.Value)
        && !(int.TryParse(version, out var v) && v >= min))
        await Reply("upgrade.000000", "发现新版本，请升级！", null, new { appPath = $"{ctx.Request.Scheme}://{ctx.Request.Host}/" }).ExecuteAsync(ctx);
    else
        await next();
});

// ---- captcha ----
app.MapGet("/api/captcha/phone", (string? operateType, string? mobilePhone) =>
{
    lock (db)
    {
        if (string.IsNullOrWhiteSpace(mobilePhone)) return Fail("captcha.000002", "请输入手机号！");
        var reg = "REG".Equals(operateType, StringComparison.OrdinalIgnoreCase);
        if (!reg && !"login".Equals(operateType, StringComparison.OrdinalIgnoreCase)) return Fail("captcha.000003", "验证码类型不正确！");
        if (reg && db.ByPhone(mobilePhone) != null) return Fail("register.000005", "手机号已存在！");
        if (!reg && db.ByPhone(mobilePhone) == null) return Fail("login.100002", "该手机号未注册！");
        var id = Guid.NewGuid().ToString("N");
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        db.Captchas[id] = new Captcha(reg ? "REG" : "login", mobilePhone, code, DateTime.Now.AddMinutes(5));
        Console.WriteLine($"[captcha] {(reg ? "REG" : "login")} {mobilePhone}: {code}   (captchaId {id}, valid 5 minutes)");
        return Ok(id, "验证码发送成功！");
    }
});

// ---- shop (tenant) logins ----
app.MapPost("/api/tenant/client/captcha/login", (Auth a, HttpResponse res) =>
{
    lock (db)
    {
        var error = db.CheckCaptcha(a.CaptchaId, a.Captcha, "login", a.MobilePhone);
        if (error != null) return Fail("captcha.000001", error);
        var shop = db.ByPhone(a.MobilePhone);
        if (shop == null) return Fail("login.100002", "该手机号未注册！");
        if (shop.Password == null)
        {
            // First login of a shop without a password: the client asks for one (SetPasswordWindow)
            // and sends the captcha login again with its MD5, which is then stored.
            if (string.IsNullOrWhiteSpace(a.Password)) return Fail("login.100001", "首次登录  请设置登录密码！");
            db.SetPassword(shop, a.Password);
        }
        db.Captchas.Remove(a.CaptchaId!);
        return TenantLogin(shop, a.Device, res);
    }
});

app.MapPost("/api/tenant/client/login", (Auth a, HttpResponse res) =>
{
    lock (db)
    {
        var shop = db.ByUsername(a.Username);
        if (shop == null) return Fail("login.000001", "账号或密码错误！");
        if (shop.Password == null) return Fail("login.100000", "请先使用手机验证码登录！");
        if (!Same(a.Password, shop.Password)) return Fail("login.000001", "账号或密码错误！");
        return TenantLogin(shop, a.Device, res);
    }
});

// ---- employee login, logout, current employee ----
app.MapPost("/api/tenant/client/employee/login", (Auth a, HttpResponse res) =>
{
    lock (db)
    {
        var shop = db.ByUsername(a.Username);
        if (shop == null || shop.Password == null) return Fail("login.000001", "账号或密码错误！");
        var emp = shop.Employee(a.EmployeeCode);
        if (emp == null) return Fail("login.000004", "员工不存在！");
        if (a.EmployeeCode == "0000")
        {
            // The administrator's password is the shop's password.
            if (!Same(a.EmployeePassword, shop.Password)) return Fail("login.000002", "密码不正确！");
        }
        else
        {
            // Other employees send the shop password the client has stored; a stale one (or
            // employee logins switched off) leaves the login to the administrator.
            if (!Same(a.Password, shop.Password) || shop.Config("ALLOW_EMPLOYEE_LOGIN") != "1")
                return Fail("login.000003", "账户异常  请联系管理员登录！");
            if (Str(emp.Data["enableFlag"]) != "1") return Fail("login.000004", "员工已停用！");
            if (!Same(a.EmployeePassword, Str(emp.Data["password"]))) return Fail("login.000002", "密码不正确！");
        }
        res.Headers["token"] = db.NewSession(shop, emp);
        return Ok(LoginData(shop, a.Device, emp), "登录成功");
    }
});

app.MapPost("/api/tenant/logout", (HttpRequest req) =>
{
    lock (db)
    {
        db.Sessions.Remove(req.Headers["token"].ToString());
        return Ok(null);
    }
});

app.MapGet("/api/tenant/employees/current", (HttpRequest req) =>
{
    lock (db)
    {
        if (db.SessionOf(req) is not { } session) return SessionTimeout();
        var (shop, empId) = session;
        var emp = shop.Lists["employee"].FirstOrDefault(i => Str(i.Data["id"]) == empId);
        return emp == null ? Fail("login.000004", "员工不存在！") : Ok(emp.Data.DeepClone());
    }
});

// ---- QR-code login ----
app.MapGet("/api/tenant/login/qrcode", (int? size, string? device, string? username) =>
{
    lock (db)
    {
        var shop = db.ByUsername(username);
        if (shop == null) return Fail("login.000001", "账号不存在！");
        var ticket = Guid.NewGuid().ToString("N");
        db.Tickets[ticket] = new Ticket { TenantId = shop.TenantId, Device = device, Created = DateTime.Now };
        Console.WriteLine($"[qrcode] ticket {ticket} for {shop.Username}; scan it with POST /stub/qrcode/scan?ticket={ticket}&employeeCode=0000");
        var png = Png.Pattern(ticket, Math.Clamp(size ?? 200, 64, 1000));
        return Ok(new { ticket, imageBase64 = "data:image/png;base64," + Convert.ToBase64String(png) });
    }
});

app.MapGet("/api/tenant/qrcode/login/check", (string? ticket) =>
{
    lock (db)
    {
        // loginState: 1 logged in, 2 expired (the client loads a new code), 3 waiting for a scan.
        if (ticket == null || !db.Tickets.TryGetValue(ticket, out var t)) return Ok(new { loginState = 2 });
        if (t.Login != null) { db.Tickets.Remove(ticket); return Ok(t.Login); }
        if (t.Expired) { db.Tickets.Remove(ticket); return Ok(new { loginState = 2 }); }
        return Ok(new { loginState = 3 });
    }
});

app.MapPost("/stub/qrcode/scan", (string? ticket, string? employeeCode) =>
{
    lock (db)
    {
        if (ticket == null || !db.Tickets.TryGetValue(ticket, out var t) || t.Expired || t.Login != null)
            return Fail("qrcode.000001", "二维码已失效！");
        var shop = db.Shops.First(s => s.TenantId == t.TenantId);
        var code = string.IsNullOrWhiteSpace(employeeCode) ? "0000" : employeeCode;
        var emp = shop.Employee(code);
        if (emp == null) return Fail("login.000004", "员工不存在！");
        if (code != "0000" && (shop.Config("ALLOW_EMPLOYEE_LOGIN") != "1" || Str(emp.Data["enableFlag"]) != "1"))
            return Fail("login.000003", "账户异常  请联系管理员登录！");
        var token = db.NewSession(shop, emp);
        t.Login = new JsonObject
        {
            ["loginState"] = 1, ["token"] = token, ["username"] = shop.Username, ["employeeId"] = Str(emp.Data["id"]),
            ["loginTime"] = Now(), ["permission"] = Str(emp.Data["permission"]), ["openId"] = shop.OpenId,
            ["device"] = t.Device, ["deviceCode"] = shop.DeviceCode(t.Device),
        };
        Console.WriteLine($"[qrcode] ticket {ticket} scanned by employee {code} of {shop.Username}");
        return Ok(new { employeeId = Str(emp.Data["id"]), employeeCode = code }, "扫码成功");
    }
});

// ---- shop registration ----
app.MapGet("/api/platform/tenant/exist-account", (string? username) =>
{
    lock (db)
    {
        if (string.IsNullOrWhiteSpace(username)) return Fail("register.000001", "请输入用户名！");
        return db.ByUsername(username) != null ? Fail("register.000004", "用户名已存在！") : Ok(null);
    }
});

app.MapGet("/api/platform/tenant/exist-phone", (string? mobilePhone) =>
{
    lock (db)
    {
        if (string.IsNullOrWhiteSpace(mobilePhone)) return Fail("register.000001", "请输入手机号！");
        return db.ByPhone(mobilePhone) != null ? Fail("register.000005", "手机号已存在！") : Ok(null);
    }
});

app.MapPost("/api/platform/tenant/register", (string? captchaId, string? captcha, Registration r) =>
{
    lock (db)
    {
        if (string.IsNullOrWhiteSpace(r.Username) || string.IsNullOrWhiteSpace(r.MobilePhone))
            return Fail("register.000001", "注册信息不完整！");
        if (db.ByUsername(r.Username) != null) return Fail("register.000004", "用户名已存在！");
        if (db.ByPhone(r.MobilePhone) != null) return Fail("register.000005", "手机号已存在！");
        var error = db.CheckCaptcha(captchaId, captcha, "REG", r.MobilePhone);
        if (error != null) return Fail("captcha.000001", error);
        db.Captchas.Remove(captchaId!);
        var shop = db.AddShop(r.Username.Trim(), r.MobilePhone.Trim(), string.IsNullOrWhiteSpace(r.Password) ? null : r.Password.ToLowerInvariant());
        shop.Extra = new { r.Device, r.Rt, r.Referrer };
        Console.WriteLine($"[register] shop {shop.Username} (tenantId {shop.TenantId}, phone {shop.Phone}, {(shop.Password == null ? "no password yet" : "password set")})");
        return Ok((int)shop.TenantId, "注册成功");
    }
});

app.MapGet("/api/platform/urls", (HttpRequest req) =>
{
    var self = $"{req.Scheme}://{req.Host}";
    return Ok(new Dictionary<string, string>
    {
        ["reset_password_url"] = self + "/stub/reset-password",
        ["register_referrer_url"] = self + "/api/platform/users/referrers",
    });
});

app.MapGet("/api/platform/users/referrers", () => { lock (db) return Ok(db.Referrers.DeepClone()); });

app.MapGet("/stub/reset-password", () => Results.Content(
    "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>找回密码</title></head><body>" +
    "<h1>找回密码 / Reset password</h1><p>This is the local stand-in of the back office: it resets no password. " +
    "Log in with the phone number and the captcha printed on its console, or restart it to get the passwords of seed.json back.</p>" +
    "</body></html>", "text/html; charset=utf-8"));

// ---- sync ----
app.MapGet("/api/tenant/sync-data", (HttpRequest req, long? lstmp) =>
{
    lock (db)
    {
        if (db.SessionOf(req) is not { } session) return SessionTimeout();
        var shop = session.Shop;
        // Everything whose update stamp (ms since the epoch, UTC) is at or after lstmp. sysTime,
        // which the client sends back next time, is cut to the second, so nothing is missed.
        var since = lstmp ?? 0;
        var data = new JsonObject();
        var param = Pairs(db.SystemParam, since);
        if (param.Count > 0) data["systemparam"] = param;
        var config = Pairs(shop.ConfigMap, since);
        if (config.Count > 0) data["tenantconfig"] = config;
        if (shop.InfoStamp >= since) data["tenantinfo"] = shop.Info.DeepClone();
        foreach (var (key, items) in shop.Lists)
        {
            var changed = items.Where(i => i.Stamp >= since).Select(i => i.Data.DeepClone()).ToArray();
            if (changed.Length > 0) data[key] = new JsonArray(changed);
        }
        return Ok(data);
    }
});

// ---- shifts ----
app.MapPost("/api/tenant/shifts", (HttpRequest req, List<JsonObject> shifts) =>
{
    lock (db)
    {
        if (db.SessionOf(req) is not { } session) return SessionTimeout();
        var shop = session.Shop;
        foreach (var s in shifts) shop.Shifts[Str(s["id"]) ?? Guid.NewGuid().ToString("N")] = s;
        Console.WriteLine($"[shifts] {shifts.Count} stored for {shop.Username} ({shop.Shifts.Count} in all)");
        return Ok(null);
    }
});

// ---- documents: each area's paths stand in a file of their own ----
InventoryApi.Map(app, db);
SalesApi.Map(app, db);
HsApi.Map(app, db);
SupplierSzsApi.Map(app, db);
SaleDocsApi.Map(app, db);
NoticeOrdersApi.Map(app, db);
SupplyBalancesApi.Map(app, db);
SaleEditApi.Map(app, db);
SuppliesApi.Map(app, db);

app.MapFallback((HttpRequest req) => Fail("404", $"后台替身没有这个接口：{req.Method} {req.Path}"));

app.Run();

// ---- helpers ----
IResult TenantLogin(Shop shop, string? device, HttpResponse res)
{
    var admin = shop.Employee("0000");
    res.Headers["token"] = db.NewSession(shop, admin);
    return Ok(LoginData(shop, device, admin), "登录成功");
}

static object LoginData(Shop shop, string? device, Item? emp) => new
{
    openId = shop.OpenId, deviceCode = shop.DeviceCode(device), loginTime = Now(), permission = Str(emp?.Data["permission"]) ?? "",
};

/// <summary>The reply shapes and small helpers every handler uses (the area files too).</summary>
static class Api
{
    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    public static IResult Reply(string code, string message, object? data, object? others = null, object? statistics = null, long total = 0) =>
        Results.Json(new { code, message, data, sysTime = Now(), others, statistics, total });

    public static IResult Ok(object? data, string message = "操作成功", object? others = null, object? statistics = null, long total = 0) =>
        Reply("1", message, data, others, statistics, total);

    public static IResult Fail(string code, string message) => Reply(code, message, null);

    public static IResult SessionTimeout() => Fail("login.000000", "会话失效  请重新登录！");

    public static bool Same(string? a, string? b) => a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public static string? Str(JsonNode? n) => Store.Str(n);

    /// <summary>One page of rows (pageIndex counts from 1) and the count of all of them.</summary>
    public static (JsonArray Rows, long Total) Page(IEnumerable<JsonObject> rows, long? pageIndex, long? pageSize)
    {
        var all = rows.ToList();
        var size = pageSize is > 0 ? (int)pageSize : 15;
        var skip = (int)Math.Max(0, (pageIndex ?? 1) - 1) * size;
        return (new JsonArray(all.Skip(skip).Take(size).Select(r => (JsonNode)r.DeepClone()).ToArray()), all.Count);
    }

    public static JsonObject Pairs(Dictionary<string, Stamped> map, long since) =>
        new(map.Where(p => p.Value.Stamp >= since).Select(p => KeyValuePair.Create(p.Key, (JsonNode?)p.Value.Value)));
}

record Auth(string? Username, string? Password, string? EmployeeCode, string? EmployeePassword,
    string? Device, string? CaptchaId, string? Captcha, string? MobilePhone);

record Registration(string? Username, string? Password, string? MobilePhone, string? Device, byte? Rt, string? Referrer);

record Captcha(string Type, string Phone, string Code, DateTime Expires);

record Stamped(string? Value, long Stamp);

class Ticket
{
    public long TenantId;
    public string? Device;
    public DateTime Created;
    public JsonObject? Login;
    public bool Expired => Login == null && DateTime.Now - Created > TimeSpan.FromMinutes(2);
}

/// <summary>One synced record: its JSON as the client reads it, and when it last changed.</summary>
class Item
{
    public JsonObject Data = new();
    public long Stamp = Store.Ms();

    public void Touch()
    {
        Stamp = Store.Ms();
        Data["mqttOptType"] = 2;
    }
}

class Shop
{
    public JsonObject Info = new(); // the tenantinfo object (no password)
    public long InfoStamp = Store.Ms();
    public string? Password; // lowercase hex MD5; null until the shop sets one
    public Dictionary<string, Stamped> ConfigMap = new();
    public Dictionary<string, List<Item>> Lists = Store.ListKeys.ToDictionary(k => k, _ => new List<Item>());
    public Dictionary<string, string> Devices = new();
    public Dictionary<string, JsonObject> Shifts = new();
    public object? Extra; // what registration sent beyond the shop's fields
    public Dictionary<string, List<JsonObject>> Docs = new(); // documents by kind (sales, supply-balances, ...)

    public List<JsonObject> Doc(string kind) => Docs.TryGetValue(kind, out var list) ? list : Docs[kind] = new List<JsonObject>();

    public long TenantId => (long)Info["tenantId"]!;
    public string Username => (string)Info["username"]!;
    public string? Phone => (string?)Info["mobilePhone"];
    public string OpenId => (string)Info["openId"]!;
    public string? Config(string key) => ConfigMap.TryGetValue(key, out var v) ? v.Value : null;

    public Item? Employee(string? code) => Lists["employee"].FirstOrDefault(i =>
        code != null && (string?)i.Data["employeeCode"] == code && Store.Str(i.Data["delFlag"]) != "1");

    public string DeviceCode(string? device)
    {
        device ??= "";
        if (!Devices.TryGetValue(device, out var code)) Devices[device] = code = $"D{TenantId}{Devices.Count + 1:D3}";
        return code;
    }
}

class Store
{
    public static readonly string[] ListKeys =
        ["employee", "supplier", "sztype", "vip", "productpackage", "producttemplate", "supplybatch", "product", "noticeorder"];

    public const string AllPermissions = "sale,vip_js,vip_edit,sale_dpzr,sale_zdzr,sale_ml,supply,supplier_js," +
        "product_price_edit,supplier_edit,supplier_sz,inventory_check,logoff,web_login,bd,dx_xj,dx_hs,zf,order_edit";

    public Dictionary<string, Stamped> SystemParam = new();
    public Dictionary<string, string?> DefaultConfig = new();
    public JsonArray Referrers = new();
    public List<Shop> Shops = new();
    public Dictionary<string, Captcha> Captchas = new();
    public Dictionary<string, (long TenantId, string? EmployeeId)> Sessions = new();
    public Dictionary<string, Ticket> Tickets = new();

    public static long Ms() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    public static string? Str(JsonNode? n) => n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();

    public static Store Load(string path)
    {
        var root = JsonNode.Parse(File.ReadAllText(path))!.AsObject();
        var store = new Store();
        foreach (var (k, v) in root["systemparam"]?.AsObject() ?? new JsonObject()) store.SystemParam[k] = new Stamped(Str(v), Ms());
        foreach (var (k, v) in root["tenantconfig"]?.AsObject() ?? new JsonObject()) store.DefaultConfig[k] = Str(v);
        store.Referrers = (JsonArray?)root["referrers"]?.DeepClone() ?? new JsonArray();
        foreach (var node in root["shops"]?.AsArray() ?? new JsonArray())
        {
            var s = node!.AsObject();
            var shop = store.NewShop((JsonObject)s["tenantinfo"]!.DeepClone(), Str(s["password"])?.ToLowerInvariant());
            foreach (var (k, v) in s["tenantconfig"]?.AsObject() ?? new JsonObject()) shop.ConfigMap[k] = new Stamped(Str(v), Ms());
            foreach (var key in ListKeys)
                foreach (var item in s[key]?.AsArray() ?? new JsonArray())
                    shop.Lists[key].Add(NewItem((JsonObject)item!.DeepClone()));
            foreach (var (kind, docs) in s["docs"]?.AsObject() ?? new JsonObject())
                shop.Doc(kind).AddRange(docs!.AsArray().Select(d => (JsonObject)d!.DeepClone()));
            var admin = shop.Employee("0000");
            if (admin != null) admin.Data["password"] = shop.Password ?? "";
        }
        Console.WriteLine($"[seed] {path}: {store.Shops.Count} shop(s): " + string.Join(", ", store.Shops.Select(s =>
            $"{s.Username} (tenantId {s.TenantId}, phone {s.Phone}, employees {string.Join("/", s.Lists["employee"].Select(e => (string?)e.Data["employeeCode"]))})")));
        return store;
    }

    static Item NewItem(JsonObject data)
    {
        data["delFlag"] ??= 0;
        data["mqttOptType"] ??= 1;
        return new Item { Data = data };
    }

    Shop NewShop(JsonObject info, string? password)
    {
        var shop = new Shop { Info = info, Password = password };
        foreach (var (k, v) in DefaultConfig) shop.ConfigMap[k] = new Stamped(v, Ms());
        Shops.Add(shop);
        return shop;
    }

    public Shop AddShop(string username, string phone, string? password)
    {
        var id = Shops.Count == 0 ? 10001 : Shops.Max(s => s.TenantId) + 1;
        var shop = NewShop(new JsonObject
        {
            ["tenantId"] = id, ["username"] = username, ["tenantName"] = username, ["mobilePhone"] = phone,
            ["openId"] = "o" + Guid.NewGuid().ToString("N")[..16],
        }, password);
        shop.Lists["employee"].Add(NewItem(new JsonObject
        {
            ["id"] = $"{id}-E0000", ["employeeCode"] = "0000", ["employeeName"] = "管理员", ["password"] = password ?? "",
            ["mobilePhone"] = phone, ["permission"] = AllPermissions, ["enableFlag"] = 1, ["description"] = "",
        }));
        return shop;
    }

    public void SetPassword(Shop shop, string password)
    {
        shop.Password = password.ToLowerInvariant();
        var admin = shop.Employee("0000");
        if (admin == null) return;
        admin.Data["password"] = shop.Password;
        admin.Touch();
    }

    public Shop? ByUsername(string? username) =>
        Shops.FirstOrDefault(s => username != null && string.Equals(s.Username, username.Trim(), StringComparison.OrdinalIgnoreCase));

    public Shop? ByPhone(string? phone) => Shops.FirstOrDefault(s => phone != null && s.Phone == phone.Trim());

    /// <summary>Null when the code is right for this phone and purpose, else the message to show.</summary>
    public string? CheckCaptcha(string? id, string? code, string type, string? phone)
    {
        if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(code)) return "请输入验证码！";
        if (!Captchas.TryGetValue(id, out var c) || c.Type != type || c.Phone != phone?.Trim()) return "验证码错误！";
        if (c.Expires < DateTime.Now) { Captchas.Remove(id); return "验证码已过期  请重新获取！"; }
        return c.Code == code.Trim() ? null : "验证码错误！";
    }

    public string NewSession(Shop shop, Item? employee)
    {
        var token = Guid.NewGuid().ToString("N");
        Sessions[token] = (shop.TenantId, (string?)employee?.Data["id"]);
        return token;
    }

    public (Shop Shop, string? EmployeeId)? SessionOf(HttpRequest req)
    {
        if (!Sessions.TryGetValue(req.Headers["token"].ToString(), out var s)) return null;
        var shop = Shops.FirstOrDefault(x => x.TenantId == s.TenantId);
        return shop == null ? null : (shop, s.EmployeeId);
    }
}
