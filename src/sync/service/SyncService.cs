/*
 * Pulls incremental changes from the tenant server and applies them to the local SQLite store, the
 * tenant caches and whichever window is open. A timer started by StartInterval calls DoSync every
 * five minutes, and DoSync can also be called directly. DoSync reads last_sync_time, asks the
 * server for changes since then and checks the whole reply for a Clear flag before applying
 * anything. It then sends each remaining key to its own entity handler and finally stores the
 * server's SysTime as the next starting point. Image URLs found along the way are fetched into
 * local resource folders only when the file is not already there.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordeTec.app;
using NordeTec.common;
using NordeTec.employee.model;
using NordeTec.employee.service;
using NordeTec.product.model;
using NordeTec.product.service;
using NordeTec.system.model;
using NordeTec.tenant.model;
using NordeTec.supply.model;
using NordeTec.supply.service;
using NordeTec.result;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using NordeTec.vip.model;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.pending.service;
using NordeTec.common.interval;
using NordeTec.login.window;
using NordeTec.sz.model;
using NordeTec.noticeorder.model;
using NordeTec.sale.window;
using System.IO;
using System.Net;

namespace NordeTec.sync.service
{
    /// <summary>
    /// Holds all state statically, so the timer, the _onSync flag and the SyncComplete subscribers
    /// are shared by every caller in the process.
    /// </summary>
    public static class SyncService
    {   
        /// <summary>
        /// Returned on success, when another sync is already running, and when the server reports
        /// nothing new.
        /// </summary>
        public const byte SyncSuccess = 1;
        /// <summary>
        /// Returned when the server call fails, when its code is not "1", or when any exception
        /// escapes the sync body.
        /// </summary>
        public const byte SyncFailed = 0;
        /// <summary>
        /// Returned when the reply carries Clear = "1"; no entity data from that reply is applied.
        /// </summary>
        public const byte ClearData = 2;

        /// <summary>
        /// Compared case-insensitively with the reply's keys, so "clear" and "CLEAR" also match.
        /// </summary>
        public const string Clear = "Clear";
        /// <summary>
        /// Used when last_sync_time is empty, so the first request covers everything since this
        /// moment.
        /// </summary>
        private const string SyncInitTime = "1970-01-01 00:00:00";
        /// <summary>
        /// Raised at most once per sync, and only when a handler set withRaiseComplete.
        /// </summary>
        public static SyncCompleteEvent SyncComplete;                           // 供门店系统更新首页数据
        private static System.Timers.Timer _timer;                              // 定时器
        /// <summary>
        /// Marked volatile so the timer thread and direct callers read the latest value of the busy
        /// flag.
        /// </summary>
        private static volatile bool _onSync = false;                           // 是否在同步中

        public delegate void SyncCompleteEvent();


        // 开启服务，更新时间间隔为5分钟
        public static void StartInterval()
        {
            // A new timer is built only when none exists or the current one is not running, so a
            // repeated call while running adds no second Elapsed handler.
            if (_timer == null || !_timer.Enabled)
            {
                // 300000 ms is 5 minutes; Enabled = true already starts the timer, and the first
                // tick comes a full interval later, so the handler attached below is in place
                // before it fires.
                _timer = new System.Timers.Timer { Enabled = true, Interval = 300000 };     // 5分钟
                _timer.Start();
                // Elapsed is raised on a thread-pool thread, so timer-driven syncs run off the UI
                // thread.
                _timer.Elapsed += new ElapsedEventHandler(DoSync);
            }
        }

        /// <summary>
        /// Does nothing when StartInterval was never called; otherwise it stops and releases the
        /// current timer.
        /// </summary>
        public static void CloseInterval()
        {
            if (_timer != null)
            {
                _timer.Close();
            }
        }

        /// <summary>
        /// 执行同步
        /// </summary>
        private static void DoSync(object source, ElapsedEventArgs e)
        {
            // Uses the default raiseClear = true and discards the return code, so timer-driven
            // failures appear only in the log.
            DoSync();
        }

        /// <summary>
        /// 执行同步
        /// </summary>
        public static byte DoSync(bool raiseClear = true)
        {
            // A call rejected by the guard returns before try; every other path leaves through
            // finally, which resets _onSync, so an exception cannot leave sync permanently blocked.
            if (_onSync) return SyncSuccess;
            _onSync = true;
            try
            {
                // Set by handlers whose data feeds the home screen; checked once after all keys
                // are applied.
                bool withRaiseComplete = false;
                // 读取 last_sync_time 系统参数
                string lastSyncTime = SystemParam.Get("last_sync_time");
                // An empty or whitespace value falls back to SyncInitTime.
                if (string.IsNullOrWhiteSpace(lastSyncTime)) lastSyncTime = SyncInitTime;
                // A stored value that Convert.ToDateTime cannot parse throws here, and the catch
                // below turns that into SyncFailed.
                long lastTime = DateTimeUtils.ConvertDateTimeToInt(Convert.ToDateTime(lastSyncTime));
                // The long timestamp goes to the server as the lstmp query value.
                Result<Dictionary<string, object>> result = ByHttpClient.Get<Dictionary<string, object>>($"/tenant/sync-data?lstmp={lastTime}");
                // On this path last_sync_time is left as it was, so the next call asks for the
                // same range again.
                if(result == null || result.Code != "1")
                {
                    _onSync = false;
                    return SyncFailed;
                }

                Dictionary<string, object> dataMap = result.Data;
                // Returns success without updating last_sync_time; a null Data would throw on
                // Count and end in the catch as SyncFailed.
                if(dataMap.Count == 0)
                {
                    return SyncSuccess;
                }

                // This first pass scans every key for Clear before any data is written, so a
                // clearing reply never half-applies entities.
                foreach (KeyValuePair<string, object> enty in dataMap)
                {
                    // Convert.ToString makes both a JSON number 1 and the string "1" compare equal
                    // to "1"; a value of 0 or "0" is treated as no clear.
                    if (enty.Key.ToLower().Equals(Clear.ToLower()) && Convert.ToString(enty.Value) == "1")
                    {
                        if (raiseClear)
                        {
                            // The sale window takes priority over the login window; if neither is
                            // open, nothing is reset, but ClearData is still returned.
                            if (ClearUtils.IsSaleWindowOn) 
                            {
                                // 清除缓存，初始化数据库，重新启动窗口
                                SaleWindow.Current.ClearDataAndRestart();
                            }
                            else if(ClearUtils.IsLoginWindowOn)
                            {
                                LoginWindow.Current.ClearAndShowTenantLogin();
                            }
                        }

                        _onSync = false;
                        // last_sync_time is not updated, so after the reset the next sync starts
                        // from the old time.
                        return ClearData;
                    }
                }

                // The second pass applies entities in the dictionary's enumeration order; keys are
                // lowercased before matching, and unknown keys fall through the switch untouched.
                foreach (KeyValuePair<string, object> enty in dataMap)
                {
                    
                    // Blank keys and null values are skipped so the handlers below can call
                    // Value.ToString() without a null check.
                    if (String.IsNullOrWhiteSpace(enty.Key) || enty.Value == null){
                        continue;
                    }

                    switch (enty.Key.ToLower())
                    {
                        case "systemparam":                         // 更新 SystemParam
                            // Each value's string form is parsed again as JSON into the typed
                            // model the handler needs.
                            Dictionary<string, string> systemParamMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(enty.Value.ToString());
                            if (systemParamMap != null && systemParamMap.Count > 0)
                            {
                                foreach (KeyValuePair<string, string> systemParam in systemParamMap)
                                {
                                    // Parameters are written one at a time; keys not in the reply
                                    // keep their stored values.
                                    SystemParam.Set(systemParam.Key, systemParam.Value);
                                }
                            }
                            break;
                        case "tenantconfig":                        // 更新 TenantConfig
                            Dictionary<string, string> tenantConfigMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(enty.Value.ToString());
                            if (tenantConfigMap != null)
                            {
                                if (tenantConfigMap.Count > 0)
                                {
                                    foreach (KeyValuePair<string, string> tenantConfig in tenantConfigMap)
                                    {
                                        TenantConfig.Set(tenantConfig.Key, tenantConfig.Value);
                                        // The key match is exact and case-sensitive, so only
                                        // "BATCH_SORT" triggers the refresh.
                                        if(tenantConfig.Key == "BATCH_SORT")         // 如果设置了批次排序信息，则也需要显示一下进货批次数据。
                                        {
                                            withRaiseComplete = true;
                                        }
                                    }
                                }
                            }
                            break;
                        case "employee":                            // 更新 Employee
                            List<Employee> empList = JsonConvert.DeserializeObject<List<Employee>>(enty.Value.ToString());
                            if (empList != null && empList.Count > 0)
                            {
                                foreach (Employee emp in empList)
                                {
                                    // Only DelFlag = 1 deletes; null or any other value is saved.
                                    if (emp.DelFlag != null && (byte)emp.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(emp);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(emp);
                                }

                                // The logged-in employee's cached copy is refreshed only when that
                                // employee appears in this batch.
                                if (TenantInfoCache.Employee != null)
                                {
                                    foreach (Employee entyup in empList)
                                    {
                                        Employee emp = entyup;
                                        if (emp.Id == TenantInfoCache.Employee.Id)
                                        {
                                            // CopyProperties would overwrite Permission with the
                                            // synced value, so the cached permission is kept aside
                                            // and restored afterwards.
                                            string permission = TenantInfoCache.Employee.Permission;
                                            BeanUtils.CopyProperties(emp, TenantInfoCache.Employee);
                                            TenantInfoCache.Employee.Permission = permission;
                                            if (ClearUtils.IsSaleWindowOn)
                                            {
                                                // 收银页面修改当前店员名
                                                SaleWindow.Current.ResetEmployeeInfo();
                                            }
                                            // Stops at the first record whose Id matches the
                                            // logged-in employee.
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case "tenantinfo":                          // 租户基础信息
                            // Tenant info arrives as a single object, not a list.
                            TenantInfo tenantInfo = JsonConvert.DeserializeObject<TenantInfo>(enty.Value.ToString());                   // 转换JSON字符串

                            SqliteHelper.Instance.InsertOrUpdate(tenantInfo);

                            // Copies into the existing cache object instead of replacing it, so
                            // holders of TenantInfoCache.TenantInfo see the new values.
                            BeanUtils.CopyProperties(tenantInfo, TenantInfoCache.TenantInfo);                                           // 把最新的租户信息写入缓存

                            // Payment code images go to Resources/images/ and the two mini-program
                            // codes to Resources/wxacode/; a null or blank URL is skipped inside
                            // DownloadImage.
                            DownloadImage(tenantInfo.PersonalAlipayCodeLinkUrl, "Resources/images/");
                            DownloadImage(tenantInfo.PersonalWechatCodeLinkUrl, "Resources/images/");
                            DownloadImage(tenantInfo.PersonalYlkCodeLinkUrl, "Resources/images/");
                            DownloadImage(tenantInfo.WxacodeUrl, "Resources/wxacode/");
                            DownloadImage(tenantInfo.SupplierWxacodeUrl, "Resources/wxacode/");
                            break;
                        case "supplybatch":                         // 进货批次
                            List<SupplyBatch> batchList = JsonConvert.DeserializeObject<List<SupplyBatch>>(enty.Value.ToString());
                            if (batchList != null && batchList.Count > 0)
                            {
                                // Any non-empty batch list marks the home screen for refresh.
                                withRaiseComplete = true;
                                foreach (SupplyBatch batch in batchList)
                                {
                                    // States 0, 2 and 3 remove the batch together with its
                                    // products; any other state is saved.
                                    if (batch.State == 2 || batch.State == 0 || batch.State == 3){
                                        SupplyBatchService.DeleteById(batch.Id);
                                        ProductService.DeleteBySupplyBatchId(batch.Id);
                                    }
                                    else
                                    {
                                        SqliteHelper.Instance.InsertOrUpdate(batch);
                                    }

                                    // Runs for every batch, deleted or saved, so pending sales
                                    // hold the batch's latest state.
                                    PendingSaleService.UpdatePendingSaleProductBatchStateByBatchId(batch.Id, batch.State);
                                }
                            }
                            break;
                        case "productpackage":                      // 商品包
                            List<ProductPackage> pkgList = JsonConvert.DeserializeObject<List<ProductPackage>>(enty.Value.ToString());
                            if (pkgList != null && pkgList.Count > 0)
                            {
                                foreach (ProductPackage pkg in pkgList)
                                {
                                    // Package records follow the same DelFlag = 1 delete rule as
                                    // the other entities.
                                    if (pkg.DelFlag != null && (byte)pkg.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(pkg);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(pkg);
                                }
                            }
                            break;
                        case "producttemplate":                     // 商品模板
                            List<ProductTemplate> tempList = JsonConvert.DeserializeObject<List<ProductTemplate>>(enty.Value.ToString());
                            if (tempList != null && tempList.Count > 0)
                            {
                                withRaiseComplete = true;
                                foreach (ProductTemplate temp in tempList)
                                {
                                    if (temp.DelFlag != null && (byte)temp.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(temp);
                                    }
                                    else
                                    { 
                                        SqliteHelper.Instance.InsertOrUpdate(temp);
                                        // The image is fetched only for templates that are kept,
                                        // never for deleted ones.
                                        DownloadImage(temp.ImageUrl, "Resources/images/");
                                    }
                                }
                            }
                            break;
                        case "product":                             // 商品
                            List<Product> productList = JsonConvert.DeserializeObject<List<Product>>(enty.Value.ToString());
                            if (productList != null && productList.Count > 0)
                            {
                                withRaiseComplete = true;
                                foreach (Product product in productList)
                                {
                                    // Products are removed for supply batch states 0, 2, 3 and 9,
                                    // a wider set than the batch handler's 0, 2 and 3.
                                    if (product.SupplyBatchState == 0
                                        || product.SupplyBatchState == 2
                                        || product.SupplyBatchState == 3
                                        || product.SupplyBatchState == 9)
                                    {
                                        SqliteHelper.Instance.Delete(product);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(product);
                                }
                            }
                            break;
                        case "vip":                                 // 会员
                            List<Vip> vipList = JsonConvert.DeserializeObject<List<Vip>>(enty.Value.ToString());
                            if (vipList != null && vipList.Count > 0)
                            {
                                foreach (Vip vip in vipList)
                                {
                                    if (vip.DelFlag != null && (byte)vip.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(vip);
                                    }
                                    else { 
                                        // The pending sale update runs only for members that are
                                        // kept, not for deleted ones.
                                        SqliteHelper.Instance.InsertOrUpdate(vip);
                                        // 更新挂单信息中的会员号与会员手机号
                                        PendingSaleService.UpdateVipByVipId(vip.Id, vip.VipName, vip.MobilePhone);
                                    }
                                }
                            }
                            break;
                        case "supplier":                            // 供应商
                            List<Supplier> supplierList = JsonConvert.DeserializeObject<List<Supplier>>(enty.Value.ToString());
                            if (supplierList != null && supplierList.Count > 0)
                            {
                                // Supplier changes also mark the home screen for refresh.
                                withRaiseComplete = true;
                                foreach (Supplier supplier in supplierList)
                                {
                                    if (supplier.DelFlag != null && (byte)supplier.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(supplier);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(supplier);
                                }
                            }
                            break;
                        case "sztype":                            // 结算方式
                            List<SupplierSzType> supplierSzTypeList = JsonConvert.DeserializeObject<List<SupplierSzType>>(enty.Value.ToString());
                            if (supplierSzTypeList != null && supplierSzTypeList.Count > 0)
                            {
                                foreach (SupplierSzType supplierSzType in supplierSzTypeList)
                                {
                                    // Settlement types follow the same DelFlag = 1 delete rule.
                                    if (supplierSzType.DelFlag != null && (byte)supplierSzType.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(supplierSzType);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(supplierSzType);
                                }
                            }
                            break;
                        case "noticeorder":                         // 更新 NoticeOrder
                            List<NoticeOrder> noticeOrderList = JsonConvert.DeserializeObject<List<NoticeOrder>>(enty.Value.ToString());
                            List<NoticeOrderDetail> noticeOrderDetailList = new List<NoticeOrderDetail>();
                            // An order sent without a product list is saved with no detail rows.
                            foreach(NoticeOrder noticeOrder in noticeOrderList) 
                            {
                                noticeOrder.ProductList = noticeOrder.ProductList ?? new List<NoticeOrderDetail>();
                                foreach (NoticeOrderDetail noticeOrderDetail in noticeOrder.ProductList)
                                {
                                    // Each detail gets its parent's Id so the rows saved below
                                    // link back to their order.
                                    noticeOrderDetail.OrderId = noticeOrder.Id;
                                }
                                noticeOrderDetailList.AddRange(noticeOrder.ProductList);
                                // Only orders in state 2 trigger the home screen refresh; all
                                // orders are saved whatever their state.
                                if(noticeOrder.State != null && (byte)noticeOrder.State == 2)
                                {
                                    withRaiseComplete = true;
                                }
                            }
                            // Orders and all their details are saved as two lists, orders first.
                            SqliteHelper.Instance.InsertOrUpdate<NoticeOrder>(noticeOrderList);
                            SqliteHelper.Instance.InsertOrUpdate<NoticeOrderDetail>(noticeOrderDetailList);
                            break;
                    }
                }

                // 更新后看看是否需要触发维护进货、估价、批次信息
                if(SyncComplete != null && withRaiseComplete)
                {
                    SyncComplete();
                }

                // The server's SysTime is stored rather than the local clock, so the next range
                // starts from server time; an exception earlier leaves the old value, and the
                // whole range is requested again.
                SystemParam.Set("last_sync_time", result.SysTime);
                return SyncSuccess;
            }
            catch (Exception e)
            {
                // Changes applied before the exception are kept; only the sync time is left
                // unadvanced.
                App.log.Error("SyncService DoSync");
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                return SyncFailed;
            }
            finally
            {
                // Clears the busy flag on every exit from the try block, including the early
                // returns above.
                _onSync = false;
            }
        }

        /// <summary>
        /// Skips the download when a file with the same name already exists, so an image changed on
        /// the server under the same name is not fetched again.
        /// </summary>
        public static void DownloadImage(string imageUrl, string localPath)
        {
            if (string.IsNullOrWhiteSpace(imageUrl)) return;

            // The name is the text after the last '/', for example "a/b/logo.png" gives
            // "logo.png"; a URL without '/' gives LastIndexOf = -1, so the whole string is used.
            string fileName = imageUrl.Substring(imageUrl.LastIndexOf("/") + 1);
            string filePath = localPath + fileName;

            if (!File.Exists(filePath))
            {
                SyncService.DownloadOneFileByUrlWithWebClient(fileName, imageUrl, localPath);
            }
        }

        public static void DownloadOneFileByUrlWithWebClient(string fileName, string url, string localPath)
        {
            // The relative folder is placed under the application base directory, for example
            // "Resources/images/" becomes base + "/Resources/images/".
            localPath = AppDomain.CurrentDomain.BaseDirectory + "/" + localPath;
            string filePath = localPath + fileName;
            // Existence is checked again against the full path, so a file already present there is
            // not downloaded twice.
            if (File.Exists(filePath))
            {
                return;
            }

            // Creates the whole folder path when it is missing, so DownloadFile has a folder to
            // write into.
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            try
            {
                // The client is disposed after each single download.
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, filePath);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; the caller is not told, and the sync carries on with
                // the next item.
                App.log.Error(url + " " + filePath);
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
        }
    }
}
