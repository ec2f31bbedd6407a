/*
 * Wraps one shared HttpClient for the app's JSON API calls and turns every outcome into a
 * Result<T>. Each call blocks the caller until the request finishes. Each verb method checks
 * NetWorkStatus, resolves the URL with MakeUrl and sends the request. A cancelled or faulted send
 * becomes a synthetic RequestTimeout result; otherwise the body is parsed and TimeInterval's
 * NetWorkStatus is set on success. In Get, Post, Put, Patch and Delete, a login.000000 code runs
 * DoLoginWhenSessionTimeout, which logs in again and replays the request once, and sync.000000
 * starts SyncService.DoSync. The token sits in the client's default headers, so every request
 * shares it. HandleErrorMessage maps result codes to dialogs and window changes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using NordeTec.app;
using NordeTec.common.interval;
using NordeTec.confirm.window;
using NordeTec.employee.model;
using NordeTec.login.model;
using NordeTec.login.window;
using NordeTec.result;
using NordeTec.sale.window;
using NordeTec.shift.service;
using NordeTec.sync.service;
using NordeTec.system.model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NordeTec.common
{
    static class ByHttpClient
    {
        /// <summary>
        /// One instance serves every request. Its DefaultRequestHeaders are changed by ResetToken,
        /// RemoveToken and Post, so a token change affects all later calls.
        /// </summary>
        private static readonly HttpClient HttpClient;

        /// <summary>
        /// Code given to results whose body cannot be parsed or parses to null.
        /// </summary>
        private static string UnknownErrorCode;


        static ByHttpClient()
        {
            HttpClient = new HttpClient();
            UnknownErrorCode = "0000";
            // A request that exceeds 10 seconds ends as a cancelled task, which the verb methods
            // turn into a RequestTimeout result.
            HttpClient.Timeout = TimeSpan.FromSeconds(10);
            // These headers go out on every request made through the shared client.
            HttpClient.DefaultRequestHeaders.Add("sc", "6");
            HttpClient.DefaultRequestHeaders.Add("v", "P258");
        }

        /// <summary>
        /// Removes the header before adding it, because Add would otherwise append a second token
        /// value. An exception from Add is logged and leaves the client with no token header.
        /// </summary>
        public static void ResetToken(string token)
        {
            try
            {
                HttpClient.DefaultRequestHeaders.Remove("token");
                HttpClient.DefaultRequestHeaders.Add("token", token);
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
        }


        /// <summary>
        /// Adds per-request headers to this request only, leaving the shared defaults unchanged. A
        /// null or empty dictionary adds nothing.
        /// </summary>
        private static void SetDefaultHeader(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers != null && headers.Count > 0)
            {
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// Nothing happens when result or owner is null. Codes without a branch of their own show
        /// result.Message in an info dialog.
        /// </summary>
        public static void HandleErrorMessage<T>(Result<T> result, Window owner, bool shadowInOwner = false)
        {
            if (result == null || owner == null) return;
            if (result.Code == "RequestTimeout")
            {
                MessageWindow mw = new MessageWindow("网络异常！", false, false, owner, MessageType.Info);
                mw.ShowDialog(shadowInOwner, true, 0d);
            }
            else if (result.Code == "sync.000000")
            {
                MessageWindow mw = new MessageWindow("操作失败  请重新操作！", false, false, owner, MessageType.Error);
                mw.ShowDialog(shadowInOwner, true, 0d);
            }
            else if (result.Code == "session.000000")
            {
                try
                {
                    // The dialog ignores shadowInOwner. After it closes, a new LoginWindow opens,
                    // and then the sale window logs out and closes if it is on.
                    MessageWindow mw = new MessageWindow("会话失效  请重新登录！", false, false, owner, MessageType.Info);
                    mw.ShowDialog(false, true, 0d);
                    LoginWindow lw = new LoginWindow();
                    lw.Show();
                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.DoLogoutAndClose();
                    }
                }
                catch (Exception e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            }
            else if (result.Code == "account_clear.000001")
            {
                try
                {
                    // Shows no dialog. The sale window clears its data and restarts; otherwise an
                    // open login window switches to tenant login; with neither window on, nothing
                    // happens.
                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.ClearDataAndRestart();
                    }
                    else if (ClearUtils.IsLoginWindowOn)
                    {
                        LoginWindow.Current.ClearAndShowTenantLogin();
                    }
                }
                catch (Exception e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            }
            else
            {
                MessageWindow mw = new MessageWindow(result.Message, false, false, owner, MessageType.Info);
                mw.ShowDialog(shadowInOwner, true, 0d);
            }
        }

        /// <summary>
        /// Builds the RequestTimeout result that HandleErrorMessage shows as a network error. The
        /// network flag is cleared only when both the sale window is on and the caller asks for it.
        /// </summary>
        private static Result<T> TimeoutResult<T>(bool resetNetworkStatus)
        {
            Result<T> result = new Result<T>()
            {
                Code = "RequestTimeout",
                Message = "网络异常！"
            };
            if (ClearUtils.IsSaleWindowOn && resetNetworkStatus)
            {
                TimeInterval.GetInstance().NetWorkStatus = false;
            }
            return result;
        }

        /// <summary>
        /// Same flow as Get, but it never checks for login.000000 or sync.000000. It still sends
        /// whatever default headers the shared client holds, including any token.
        /// </summary>
        public static Result<T> GetWithoutToken<T>(string url, Dictionary<string, string> headers = null)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> responseTask = HttpClient.SendAsync(request);
            // WaitAny blocks the calling thread, for up to the 10-second timeout, without
            // rethrowing a failure, so the task state is checked next.
            Task.WaitAny(responseTask);
            if (responseTask.IsCanceled || responseTask.IsFaulted)
            {
                // The network flag is cleared only for URLs on the configured server, so a failing
                // absolute URL to another host leaves it unchanged.
                return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));
            }
            HttpResponseMessage response = responseTask.Result;
            // The HTTP status code is not checked. Any body that parses as a Result is returned as
            // it is.
            string content = response.Content.ReadAsStringAsync().Result;
            Result<T> res;
            try
            {
                res = JsonConvert.DeserializeObject<Result<T>>(content);
                TimeInterval.GetInstance().NetWorkStatus = true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            // The parser yields null for empty content or a literal null, which gets the same
            // result as a parse failure.
            if (res == null)
            {
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            return res;
        }

        public static Result<T> Get<T>(string url, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> responseTask = HttpClient.SendAsync(request);
            Task.WaitAny(responseTask);
            if (responseTask.IsCanceled || responseTask.IsFaulted)
            {
                return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));
            }
            HttpResponseMessage response = responseTask.Result;
            string content = response.Content.ReadAsStringAsync().Result;
            Result<T> res;
            try
            {
                res = JsonConvert.DeserializeObject<Result<T>>(content);
                TimeInterval.GetInstance().NetWorkStatus = true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res == null)
            {
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            // Re-login runs only when isCheckToken is true. The replay passes false, so a second
            // login.000000 is returned to the caller instead of looping.
            if (res.Code == "login.000000" && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, null, headers, "GET");
            }
            if (res.Code == "sync.000000")
            {
                // The sync starts, and the result still comes back with sync.000000, which
                // HandleErrorMessage shows as an operation failure.
                SyncService.DoSync(false);
            }
            return res;
        }

        public static void RemoveToken()
        {
            HttpClient.DefaultRequestHeaders.Remove("token");
        }

        public static Result<T> Post<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = GenerateHttpContent(obj)
            };
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> responseTask = HttpClient.SendAsync(request);
            Task.WaitAny(responseTask);
            if (responseTask.IsCanceled || responseTask.IsFaulted)
            {
                return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));
            }
            HttpResponseMessage response = responseTask.Result;
            IEnumerable<string> headerVals = null;
            // A token in the response headers starts a logout without waiting for it. Only the
            // first token value then replaces the client's token header, because the loop breaks
            // after one value.
            bool hasKey = response.Headers.TryGetValues("token", out headerVals);
            if (hasKey)
            {
                SendWithoutResponse("/tenant/logout", null, "POST");
                foreach (var headerVal in headerVals)
                {
                    try
                    {
                        HttpClient.DefaultRequestHeaders.Remove("token");
                        HttpClient.DefaultRequestHeaders.Add("token", headerVal);
                    }
                    catch (Exception e)
                    {
                        App.log.Error(e.Message);
                        App.log.Error(e.StackTrace);
                    }
                    break;
                }
            }
            string content = response.Content.ReadAsStringAsync().Result;
            Result<T> res;
            try
            {
                // Null JSON values are skipped, so those properties keep their default values in
                // the parsed result.
                res = JsonConvert.DeserializeObject<Result<T>>(content, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res == null)
            {
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res.Code == "login.000000" && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "POST");
            }
            if (res.Code == "sync.000000")
            {
                SyncService.DoSync(false);
            }
            return res;
        }

        /// <summary>
        /// Same flow as Post, without the token header handling, using a PUT request with a JSON
        /// body.
        /// </summary>
        public static Result<T> Put<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PUT"), url)
            {
                Content = GenerateHttpContent(obj)
            };
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> responseTask = HttpClient.SendAsync(request);
            Task.WaitAny(responseTask);
            if (responseTask.IsCanceled || responseTask.IsFaulted)
            {
                return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));
            }
            HttpResponseMessage response = responseTask.Result;
            string content = response.Content.ReadAsStringAsync().Result;
            Result<T> res;
            try
            {
                res = JsonConvert.DeserializeObject<Result<T>>(content, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res == null)
            {
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res.Code == "login.000000" && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "PUT");
            }
            if (res.Code == "sync.000000")
            {
                SyncService.DoSync(false);
            }
            return res;
        }

        /// <summary>
        /// Same flow as Put, with the PATCH method and the replay marked "PATCH".
        /// </summary>
        public static Result<T> Patch<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PATCH"), url)
            {
                Content = GenerateHttpContent(obj)
            };
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> responseTask = HttpClient.SendAsync(request);
            Task.WaitAny(responseTask);
            if (responseTask.IsCanceled || responseTask.IsFaulted)
            {
                return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));
            }
            HttpResponseMessage response = responseTask.Result;
            string content = response.Content.ReadAsStringAsync().Result;
            Result<T> res;
            try
            {
                res = JsonConvert.DeserializeObject<Result<T>>(content, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res == null)
            {
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res.Code == "login.000000" && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "PATCH");
            }
            if (res.Code == "sync.000000")
            {
                SyncService.DoSync(false);
            }
            return res;
        }

        /// <summary>
        /// Same flow as the other verbs, but this DELETE request carries a JSON body built from
        /// obj, which may be an empty string.
        /// </summary>
        public static Result<T> Delete<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, url)
            {
                Content = GenerateHttpContent(obj)
            };
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> responseTask = HttpClient.SendAsync(request);
            Task.WaitAny(responseTask);
            if (responseTask.IsCanceled || responseTask.IsFaulted)
            {
                return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            }
            HttpResponseMessage response = responseTask.Result;
            string content = response.Content.ReadAsStringAsync().Result;
            Result<T> res;
            try
            {
                res = JsonConvert.DeserializeObject<Result<T>>(content, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res == null)
            {
                res = new Result<T>()
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return res;
            }
            if (res.Code == "login.000000" && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "DELETE");
            }
            if (res.Code == "sync.000000")
            {
                SyncService.DoSync(false);
            }
            return res;
        }

        /// <summary>
        /// Starts the request and returns at once. The tasks are not awaited, so their failures go
        /// unobserved. There is no network check, GET ignores obj, and any method other than the
        /// four listed, "PUT" included, sends nothing.
        /// </summary>
        public static void SendWithoutResponse(string url, object obj, string method)
        {
            url = MakeUrl(url);
            switch (method)
            {
                case "POST":
                    HttpClient.PostAsync(url, GenerateHttpContent(obj));
                    break;
                case "GET":
                    HttpClient.GetAsync(url);
                    break;
                case "PATCH":
                    HttpRequestMessage patchRequest = new HttpRequestMessage(new HttpMethod("PATCH"), url);
                    patchRequest.Content = GenerateHttpContent(obj);
                    HttpClient.SendAsync(patchRequest);
                    break;
                case "DELETE":
                    HttpRequestMessage deleteRequest = new HttpRequestMessage(new HttpMethod("DELETE"), url);
                    deleteRequest.Content = GenerateHttpContent(obj);
                    HttpClient.SendAsync(deleteRequest);
                    break;
            }            
        }

        private static string MakeUrl(string url)
        {
            if (url.ToLower().StartsWith("http"))
            {
                return url;
            }
            if (!url.StartsWith("/"))
            {
                url = "/" + url;
            }
            return SystemParam.GetUrl() + "/api" + url;
        }

        /// <summary>
        /// Applies the same transformation as MakeUrl, exposed publicly.
        /// </summary>
        public static string MakeClientLoginUrl(string url)
        {
            if (url.ToLower().StartsWith("http"))
            {
                return url;
            }
            if (!url.StartsWith("/"))
            {
                url = "/" + url;
            }
            return SystemParam.GetUrl() + "/api" + url;
        }


        /// <summary>
        /// A null obj gives an empty body that is still labelled application/json with utf-8.
        /// Otherwise the JSON uses camelCase names, the date format shown and no null properties.
        /// </summary>
        private static HttpContent GenerateHttpContent(object obj)
        {
            string rqJson = "";
            if (obj != null)
            {
                rqJson = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver(), DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss", NullValueHandling = NullValueHandling.Ignore });
            }
            HttpContent requestContent = new StringContent(rqJson);
            requestContent.Headers.ContentType = new MediaTypeHeaderValue("application/json")
            {
                CharSet = "utf-8"
            };
            return requestContent;
        }


        /// <summary>
        /// Rebuilds login credentials from local data: the cached employee code, that employee's
        /// row in t_employee, and the stored username, password and mac. If no employee row
        /// matches, it returns code "2" without calling the server.
        /// </summary>
        private static Result<T> DoLoginWhenSessionTimeout<T>(string url, object obj, Dictionary<string, string> headers, string method)
        {
            TenantAuth auth = new TenantAuth();
            string employeeCode = common.cache.ParamCacheUtils.Get("employee_code","t_system_param");
            List<Employee> employees = SqliteHelper.Instance.Query<Employee>("select * from t_employee where employee_code = @employeeCode", new SQLiteParameter[] { new SQLiteParameter("@employeeCode", employeeCode) });
            if (employees == null || employees.Count == 0)
            {
                return new Result<T>()
                {
                    Code = "2",
                    Message = "账户异常  请重新登录！"
                };
            }
            Employee employee = employees[0];
            auth.Username = SystemParam.Get("username");
            auth.Password = SystemParam.Get("password");
            auth.EmployeeCode = employeeCode;
            auth.EmployeePassword = employee.Password;
            // The device string is "P@" followed by the stored mac, so "AA-BB" becomes "P@AA-BB".
            auth.Device = "P@" + SystemParam.Get("mac");
            // A login reply containing a token replaces the client token through Post's header
            // handling, before the request is replayed.
            // The login itself is posted without the session check, so a session-expired answer
            // to it ends here instead of starting another re-login.
            Result<TenantLoginRes> tlr = Post<TenantLoginRes>("/tenant/client/employee/login", auth, null, false);
            // "1" marks a successful login. Shift upload then runs on a background task without
            // being awaited.
            if ("1".Equals(tlr.Code))
            {
                Task.Run(() =>
                {
                    ShiftService.UploadShift();
                });
                TenantLoginRes loginRes = tlr.Data;
                if (string.IsNullOrWhiteSpace(SystemParam.Get("login_time")))
                {
                    // login_time is written only if it is still blank. It takes the response's
                    // LoginTime when present and falls back to SysTime otherwise.
                    SystemParam.Set("login_time", loginRes != null && !string.IsNullOrWhiteSpace(loginRes.LoginTime) ? loginRes.LoginTime : tlr.SysTime);
                }
                // The replay passes isCheckToken false, so the original request is retried once
                // and never triggers another re-login.
                switch (method)
                {
                    case "GET":
                        return Get<T>(url, headers, false);
                    case "POST":
                        return Post<T>(url, obj, headers, false);
                    case "PATCH":
                        return Patch<T>(url, obj, headers, false);
                    case "DELETE":
                        return Delete<T>(url, obj, headers, false);
                    case "PUT":
                        return Put<T>(url, obj, headers, false);
                }
                // A method name outside the five cases gives an empty Result whose Code is unset.
                return new Result<T>();
            }
            else if ("account_clear.000001".Equals(tlr.Code))
            {
                return new Result<T>()
                {
                    Code = "account_clear.000001",
                    Message = "账户已清空  请重新登录！"
                };
            }
            // Any other login outcome becomes session.000000, which HandleErrorMessage answers by
            // opening a new LoginWindow.
            return new Result<T>()
            {
                Code = "session.000000",
                Message = "会话失效  请重新登录！"
            };
        }
    }
}
