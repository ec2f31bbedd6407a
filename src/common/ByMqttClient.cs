/*
 * Keeps one static MQTT connection to the broker named in the system parameters and applies the
 * data pushed over it to the local SQLite store, the cached session objects and any open windows.
 * Connect builds the client from cached parameters, subscribes to the tenant topic and routes
 * every publish to MessageReceive. Disconnect and Reconnect only decide whether Connect may run
 * again, through the _autoConnect and _neverReconnecting flags. MessageReceive reads a JSON object
 * whose keys name entity kinds, writes each list to the database and then, in most cases, passes
 * the same list to MessageDealer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using NordeTec.app;
using NordeTec.common.cache;
using NordeTec.common.interval;
using NordeTec.common.utils;
using NordeTec.employee.model;
using NordeTec.employee.service;
using NordeTec.login.window;
using NordeTec.noticeorder.model;
using NordeTec.noticeorder.service;
using NordeTec.pending.service;
using NordeTec.product.model;
using NordeTec.product.service;
using NordeTec.sale.window;
using NordeTec.sync.service;
using NordeTec.sz.model;
using NordeTec.sz.service;
using NordeTec.supply.model;
using NordeTec.supply.service;
using NordeTec.tenant.model;
using NordeTec.vip.model;
using NordeTec.vip.service;
using Newtonsoft.Json;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace NordeTec.common
{
    public static class ByMqttClient
    {
        /// <summary>
        /// Receives the lower-case entity key, for example "vip", and the typed list that
        /// MessageReceive has just written to the database.
        /// </summary>
        public delegate void MessageDealerEvent(string key, object o);

        /// <summary>
        /// The single shared client; Connect builds a new instance whenever it is null or not
        /// connected, and the other methods test it for null before using it.
        /// </summary>
        private static MqttClient _mqttClient;
        /// <summary>
        /// Guards against overlapping Connect calls: it is set on entry and cleared in the finally
        /// block on every exit path, the early returns included.
        /// </summary>
        private static bool _isConnecting = false;

        /// <summary>
        /// Optional callback; each invocation below is skipped when it is null, so the database
        /// writes happen even with no subscriber.
        /// </summary>
        public static MessageDealerEvent MessageDealer;
        /// <summary>
        /// Set by Disconnect and cleared only by Connect, so Reconnect does nothing from a
        /// Disconnect until the next explicit Connect.
        /// </summary>
        private static bool _neverReconnecting = false; // 强制不重连
        
        /// <summary>
        /// Set true by Connect before the in-progress check, so even a call that returns early
        /// still lets Reconnect act later.
        /// </summary>
        private static bool _autoConnect = false; // 失去连接时是否自动重连

        /// <summary>
        /// tenantId only feeds the client id; Reconnect calls this without one, so the cached
        /// tenant id is used in that path.
        /// </summary>
        public static void Connect(string tenantId = null) {
        
            //允许重连
            _autoConnect = true;
            _neverReconnecting = false;
            
            // A caller arriving while another connect is running returns at once, having still
            // re-enabled reconnecting above.
            if (_isConnecting) return;
            _isConnecting = true;
            
            try {
                
                // An already connected client is kept as it is; this return still passes through
                // finally, so _isConnecting is reset.
                if (_mqttClient != null && _mqttClient.IsConnected) {
                    return;
                }

                // The tenant id is taken from the cached TenantInfo when none is given or the
                // given one is blank.
                if (string.IsNullOrWhiteSpace(tenantId)) {
                    tenantId = Convert.ToString(TenantInfoCache.TenantInfo.TenantId);
                }

                // Each setting is read through ParamCacheUtils.Get from the t_system_param table,
                // which hits the database only when the cached value is missing or empty.
                string mqttUrl = ParamCacheUtils.Get("mqtt_url", ParamCacheUtils.SystemParamTable);
                string mqttTopic =
                    ParamCacheUtils.Get("tenant_open_id", ParamCacheUtils.SystemParamTable);

                string username =
                    ParamCacheUtils.Get("mqtt_username", ParamCacheUtils.SystemParamTable);
                string password =
                    ParamCacheUtils.Get("mqtt_password", ParamCacheUtils.SystemParamTable);
                string deviceCode =
                    ParamCacheUtils.Get("device_code", ParamCacheUtils.SystemParamTable);
                string mac = ParamCacheUtils.Get("mac", ParamCacheUtils.SystemParamTable);

                // The subscription topic falls back to the tenant's OpenId when the parameter is
                // blank.
                if (string.IsNullOrWhiteSpace(mqttTopic)) {
                    mqttTopic = TenantInfoCache.TenantInfo.OpenId;
                }

                // Without a broker address nothing is built and the method returns quietly;
                // _mqttClient stays null or unconnected, so a later Reconnect call tries again.
                if (string.IsNullOrWhiteSpace(mqttUrl)) return;

                string[] mqttArr = mqttUrl.Substring(6).Split(':'); //去掉前头的“tcp://”

                // Plain TCP without certificates or SSL. The connect call below uses a client id
                // joining the tenant id, device code and mac, and the username and password from
                // the same parameter table.
                _mqttClient = new MqttClient(mqttArr[0], Convert.ToInt32(mqttArr[1]), false, null, null,
                    MqttSslProtocols.None);

                // subscribe server result
                _mqttClient.Connect("DXB_P_T" + tenantId + "_D" + deviceCode + "_V258_" + mac, username, password);
                // MessageReceive is attached after the broker connect succeeds and before
                // Subscribe, so publishes for the new subscription reach it; each rebuilt client
                // gets its own handler.
                _mqttClient.MqttMsgPublishReceived += MessageReceive;
                // One topic is subscribed, at QoS 2 (exactly once).
                _mqttClient.Subscribe(new[] {mqttTopic}, new byte[] {MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE});
                _mqttClient.ConnectionClosed += (object sender, EventArgs args) => { };
                
            } catch (Exception e) {
                // Any failure, from a malformed URL to a refused connection, is only logged; if
                // the client was already constructed it stays unconnected, which Reconnect treats
                // as a reason to call Connect again.
                App.log.Error( e.Message);
                App.log.Error( e.StackTrace);
            } finally {
                _isConnecting = false;
            }
            
            
        }

        /// <summary>
        /// Closes the connection if it is open and, in finally, blocks later reconnects even when
        /// closing throws; only a new Connect call lifts the block.
        /// </summary>
        public static void Disconnect() {
            try {
                if (_mqttClient != null && _mqttClient.IsConnected) {
                    _mqttClient.Disconnect();
                }
            } catch (Exception e) {
                App.log.Error( e.Message);
                App.log.Error( e.StackTrace);
            } finally {
                _neverReconnecting = true; //退出账号
                _autoConnect = false; //退出账号
            }
            
        }

        /// <summary>
        /// Calls Connect only when reconnecting is allowed, Disconnect has not blocked it, and
        /// there is no client or the client reports it is not connected; in every other case it
        /// does nothing, so it can be called repeatedly.
        /// </summary>
        public static void Reconnect()
        {
            
            //允许重连 && 是否强制不允许重连
            //isConnecting未连接 || 连接过（但无法判断是否断开）
            if(_autoConnect && !_neverReconnecting && (_mqttClient == null || (_mqttClient != null && !_mqttClient.IsConnected))) {
                Connect();
            }
            
        }        


        /// <summary>
        /// Handles one publish in two passes: first every key is checked for a clear command, which
        /// ends processing when it fires; otherwise each key is dispatched in turn to its entity
        /// handler.
        /// </summary>
        private static void MessageReceive(Object sender, MqttMsgPublishEventArgs e) {
            try {
                // A null payload is ignored, and the UTF-8 text below is ignored when blank.
                if (e.Message == null) return;

                string result = Encoding.UTF8.GetString(e.Message);
                if (string.IsNullOrWhiteSpace(result)) return;

                // Top-level values stay as Json.NET tokens, so each case below re-serializes its
                // value and deserializes it into a typed list; {"vip":[{...}]} yields a List<Vip>
                // with one entry.
                Dictionary<string, Object> mqttData =
                    JsonConvert.DeserializeObject<Dictionary<string, Object>>(result);
                // A payload that parses to null or to an empty object such as {} is ignored.
                if (mqttData == null || mqttData.Count == 0) return;

                //清空数据和重启软件
                foreach (KeyValuePair<string, Object> kv in mqttData) {
                    // Entries with a blank key or a null value are skipped in both passes.
                    if (string.IsNullOrWhiteSpace(kv.Key)) continue;
                    if (kv.Value == null) continue;

                    // The key is matched case-insensitively; only the value "1" acts, and any
                    // other value falls through to the data pass below.
                    if (kv.Key.ToLower().Equals("Clear".ToLower())) {
                        switch (Convert.ToString(kv.Value)) {
                            case "1":

                                // The sales window takes precedence over the login window; with
                                // neither open nothing is cleared, yet the return below still
                                // skips every data key in the message.
                                if (ClearUtils.IsSaleWindowOn) {
                                    //重启太机端
                                    SaleWindow.Current.ClearDataAndRestart();
                                } else if (ClearUtils.IsLoginWindowOn) {
                                    //清除数据
                                    LoginWindow.Current.ClearAndShowTenantLogin();
                                }

                                return;
                            default:
                                break;
                        }
                    }
                }

                //只保存租户相关信息, 营业员
                foreach (KeyValuePair<string, Object> kv in mqttData) {
                    if (string.IsNullOrWhiteSpace(kv.Key)) continue;
                    if (kv.Value == null) continue;

                    // Keys are lower-cased, so "VIP" and "vip" reach the same case, and unknown
                    // keys are ignored. A value that is not a JSON array of the expected shape
                    // throws; the outer catch logs it and the remaining keys are not processed,
                    // while earlier writes stay.
                    switch (kv.Key.ToLower()) {
                        case "tenantinfo":

                            List<TenantInfo> tenantInfoList =
                                JsonConvert.DeserializeObject<List<TenantInfo>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            // Only the first entry is applied to the cache and database, though
                            // the whole list goes to MessageDealer.
                            if (tenantInfoList != null && tenantInfoList.Count != 0) {
                                //更新TenantInfo
                                TenantInfo tenantInfo = tenantInfoList[0];
                                // Before saving, the three personal code images are downloaded
                                // into Resources/images/; the record is then written with
                                // InsertOrUpdate, so it is stored whether or not a row already
                                // exists.
                                BeanUtils.CopyProperties(tenantInfo, TenantInfoCache.TenantInfo);

                                //更新租户图片
                                SyncService.DownloadImage(tenantInfo.PersonalAlipayCodeLinkUrl,
                                    "Resources/images/");
                                SyncService.DownloadImage(tenantInfo.PersonalWechatCodeLinkUrl,
                                    "Resources/images/");
                                SyncService.DownloadImage(tenantInfo.PersonalYlkCodeLinkUrl,
                                    "Resources/images/");

                                //更新db
                                SqliteHelper.Instance.InsertOrUpdate(tenantInfo);

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("tenantinfo", tenantInfoList);
                                }
                            }

                            break;
                        case "tenantconfig":
                            // Each element is a flat object of key/value pairs, and all pairs of
                            // all elements are flattened: [{"a":"1","b":"2"},{"c":"3"}] gives
                            // three TenantConfig entries.
                            List<Dictionary<string, string>> tenantConfigList =
                                JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (tenantConfigList != null && tenantConfigList.Count != 0) {
                                List<TenantConfig> tenantConfigModelList =
                                    new List<TenantConfig>(tenantConfigList.Count);

                                foreach (Dictionary<string, string> dict in tenantConfigList) {
                                    foreach (KeyValuePair<string, string> config in dict) {
                                        TenantConfig tenantConfigModel = new TenantConfig() {
                                            Key = config.Key,
                                            Value = config.Value
                                        };
                                        // Each pair is also passed to TenantConfig.Set; this case
                                        // itself writes nothing through SqliteHelper.
                                        tenantConfigModelList.Add(tenantConfigModel);

                                        //租户参数
                                        TenantConfig.Set(config.Key, config.Value);
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("tenantconfig", tenantConfigModelList);
                                }
                            }

                            break;
                        case "systemparam":
                            //忽略不更新
                            break;
                        case "vip":
                            List<Vip> vipList =
                                JsonConvert.DeserializeObject<List<Vip>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (vipList != null && vipList.Count != 0) {
                                foreach (Vip vip in vipList) {
                                    // Rule shared by the vip, supplier, employee, producttemplate,
                                    // productpackage and sztype cases: DelFlag 1 or MqttOptType 3
                                    // deletes by id, 1 inserts, 2 updates, and any other type is
                                    // skipped; in the cases that notify, the skipped entry is
                                    // still forwarded to MessageDealer with the rest of the list.
                                    if (vip.DelFlag == 1 || vip.MqttOptType == 3) {
                                        VipService.DeleteById(vip.Id);
                                    } else {
                                        switch (vip.MqttOptType) {
                                            case 1:
                                                SqliteHelper.Instance.Insert(vip);
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(vip);
                                                // An updated member's name and mobile phone are also
                                                // copied into the pending sales that reference its
                                                // id.
                                                PendingSaleService.UpdateVipByVipId(vip.Id, vip.VipName,vip.MobilePhone);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("vip", vipList);
                                }
                            }

                            break;
                        case "supplier":
                            List<Supplier> supplierList =
                                JsonConvert.DeserializeObject<List<Supplier>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (supplierList != null && supplierList.Count != 0) {
                                foreach (Supplier supplier in supplierList) {
                                    if (supplier.DelFlag == 1 || supplier.MqttOptType == 3) {
                                        SupplierService.DeleteById(supplier.Id);
                                    } else {
                                        switch (supplier.MqttOptType) {
                                            case 1:
                                                SqliteHelper.Instance.Insert(supplier);
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(supplier);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("supplier", supplierList);
                                }
                            }

                            break;
                        case "employee":
                            List<Employee> employeeList =
                                JsonConvert.DeserializeObject<List<Employee>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (employeeList != null && employeeList.Count != 0) {
                                foreach (Employee employee in employeeList) {
                                    // Same delete, insert and update rule as for members.
                                    if (employee.DelFlag == 1 || employee.MqttOptType == 3) {
                                        EmployeeService.DeleteById(employee.Id);
                                    } else {
                                        switch (employee.MqttOptType) {
                                            case 1:
                                                SqliteHelper.Instance.Insert(employee);
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(employee);
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    //如果修改当前登录的员工信息
                                    if (TenantInfoCache.Employee != null) {
                                        if (employee.Id == TenantInfoCache.Employee.Id) {
                                            //设置权限保持不变
                                            string currPermission = TenantInfoCache.Employee.Permission;
                                            BeanUtils.CopyProperties(employee, TenantInfoCache.Employee);
                                            TenantInfoCache.Employee.Permission = currPermission;

                                            //展示营业员信息
                                            if (ClearUtils.IsSaleWindowOn) {
                                                SaleWindow.Current.ResetEmployeeInfo();
                                            }
                                        }
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("employee", employeeList);
                                }
                            }

                            break;
                        case "producttemplate":
                            List<ProductTemplate> productTemplateList =
                                JsonConvert.DeserializeObject<List<ProductTemplate>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (productTemplateList != null && productTemplateList.Count != 0) {
                                foreach (ProductTemplate productTemplate in productTemplateList) {
                                    // The template image is fetched before each insert or update;
                                    // deletes fetch nothing.
                                    if (productTemplate.DelFlag == 1 || productTemplate.MqttOptType == 3) {
                                        ProductService.DeleteProductTemplateById(productTemplate.Id);
                                    } else {
                                        switch (productTemplate.MqttOptType) {
                                            case 1:
                                                SyncService.DownloadImage(productTemplate.ImageUrl,
                                                    "Resources/images/");
                                                SqliteHelper.Instance.Insert(productTemplate);
                                                break;
                                            case 2:
                                                SyncService.DownloadImage(productTemplate.ImageUrl,
                                                    "Resources/images/");
                                                SqliteHelper.Instance.Update(productTemplate);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("producttemplate", productTemplateList);
                                }
                            }

                            break;
                        case "productpackage":
                            List<ProductPackage> productPackageList =
                                JsonConvert.DeserializeObject<List<ProductPackage>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (productPackageList != null && productPackageList.Count != 0) {
                                foreach (ProductPackage productPackage in productPackageList) {
                                    // Same rule as the other entity cases, but unlike them this
                                    // case sends no MessageDealer notification.
                                    if (productPackage.DelFlag == 1 || productPackage.MqttOptType == 3) {
                                        ProductService.DeleteProductPackageById(productPackage.Id);
                                    } else {
                                        switch (productPackage.MqttOptType) {
                                            case 1:
                                                SqliteHelper.Instance.Insert(productPackage);
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(productPackage);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }

                            break;
                        case "sztype":
                            List<SupplierSzType> supplierSzTypeList =
                                JsonConvert.DeserializeObject<List<SupplierSzType>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (supplierSzTypeList != null && supplierSzTypeList.Count != 0) {
                                foreach (SupplierSzType supplierSzType in supplierSzTypeList) {
                                    // Supplier sz types follow the same delete, insert and update
                                    // rule.
                                    if (supplierSzType.DelFlag == 1 || supplierSzType.MqttOptType == 3) {
                                        SzService.DeleteSzTypeById(supplierSzType.Id);
                                    } else {
                                        switch (supplierSzType.MqttOptType) {
                                            case 1:
                                                SqliteHelper.Instance.Insert(supplierSzType);
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(supplierSzType);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("sztype", supplierSzTypeList);
                                }
                            }

                            break;
                        case "supplybatch":
                            List<SupplyBatch> supplyBatchList =
                                JsonConvert.DeserializeObject<List<SupplyBatch>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (supplyBatchList != null && supplyBatchList.Count > 0) {
                                // Batches are judged by State, not DelFlag: MqttOptType 3 or State
                                // 0, 2 or 3 deletes the batch and, by batch id, its products, so a
                                // type-2 update carrying State 2 removes the batch instead of
                                // updating it. The pending-sale state update after the branch runs
                                // for every batch, whichever branch was taken.
                                foreach (SupplyBatch supplyBatch in supplyBatchList) {
                                    //批次状态 0待审核 1已上架 2已下架 3已删除
                                    if (supplyBatch.MqttOptType == 3 ||
                                        supplyBatch.State == 2 || supplyBatch.State == 3 || supplyBatch.State == 0
                                    ) {
                                        //下架删除
                                        SupplyBatchService.DeleteById(supplyBatch.Id);
                                        ProductService.DeleteBySupplyBatchId(supplyBatch.Id);
                                    } else {
                                        switch (supplyBatch.MqttOptType) {
                                            case 1:
                                                SqliteHelper.Instance.Insert(supplyBatch);
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(supplyBatch);
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    //批次商品对应挂单商品更新
                                    PendingSaleService.UpdatePendingSaleProductBatchStateByBatchId(supplyBatch.Id,
                                        supplyBatch.State);
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("supplybatch", supplyBatchList);
                                }
                            }

                            break;
                        case "product":
                            List<Product> productList =
                                JsonConvert.DeserializeObject<List<Product>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (productList != null && productList.Count != 0) {
                                foreach (Product product in productList) {
                                    //ProductState商品状态 9已上架，10已打印，1已售,2已退货,3已作废（丢失，储耗，损坏）,4已调拨,5已盘点,6已提交,7已入库
                                    //SupplyBatchState 批次状态 0待审核/未开档 1已上架 2已下架 3已删除 4已提交
                                    if (product.MqttOptType == 3 ||
                                        product.SupplyBatchState == 9 || product.SupplyBatchState == 0
                                        || product.SupplyBatchState == 2 || product.SupplyBatchState == 3
                                    ) {
                                        //下架，删除
                                        ProductService.DeleteById(product.Id);
                                        //批次商品对应挂单商品更新
                                        PendingSaleService.UpdatePendingSaleProductBatchStateByProductId(product.Id,
                                            product.SupplyBatchState);
                                    } else {
                                        switch (product.MqttOptType) {
                                            case 1:
                                                //app不产生新商品
                                                SqliteHelper.Instance.Insert(product);
                                                break;
                                            case 2:
                                                //已入库商品调价
                                                SqliteHelper.Instance.Update(product);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("product", productList);
                                }
                            }

                            break;
                        case "noticeorder":
                            List<NoticeOrder> noticeOrderList =
                                JsonConvert.DeserializeObject<List<NoticeOrder>>(
                                    JsonConvert.SerializeObject(kv.Value));
                            if (noticeOrderList != null && noticeOrderList.Count > 0) {
                                // Becomes true once any order in the message is inserted, giving
                                // one sound per message however many new orders arrive.
                                bool isComing = false;

                                // Notice orders have no DelFlag check: type 1 inserts the order
                                // and its lines, 2 updates the order row only and leaves its
                                // lines, 3 deletes by id, and any other type is skipped.
                                foreach (NoticeOrder noticeOrder in noticeOrderList) {
                                    switch (noticeOrder.MqttOptType) {
                                        case 1:
                                            isComing = true;
                                            SqliteHelper.Instance.Insert(noticeOrder);
                                            // A missing line list is replaced by an empty one so
                                            // the loop and the bulk insert still run; each line
                                            // takes the order's Id as its OrderId before it is
                                            // inserted.
                                            noticeOrder.ProductList = noticeOrder.ProductList ?? new List<NoticeOrderDetail>();
                                            foreach (NoticeOrderDetail product in noticeOrder.ProductList) {
                                                product.OrderId = noticeOrder.Id;
                                            }

                                            SqliteHelper.Instance.Insert(noticeOrder.ProductList);
                                            break;
                                        case 2:
                                            SqliteHelper.Instance.Update(noticeOrder);
                                            break;
                                        case 3:
                                            NoticeOrderService.DeleteById(noticeOrder.Id);
                                            break;
                                    }
                                }

                                //有新单进来提示
                                if (isComing) {
                                    // Playback runs on a pool thread because PlaySync blocks until
                                    // the sound ends, so message handling is not held up; the
                                    // using blocks dispose the resource stream and the player
                                    // afterwards.
                                    Task.Run(() => {
                                        using (System.IO.Stream stream = Properties.Resources.coming)
                                        using (System.Media.SoundPlayer player = new System.Media.SoundPlayer {
                                            Stream = stream
                                        }) {
                                            player.PlaySync();
                                        }
                                    });
                                }

                                //把数据插入到缓存
                                if (MessageDealer != null) {
                                    MessageDealer.Invoke("noticeorder", noticeOrderList);
                                }
                            }

                            break;
                        default:
                            break;
                    }
                }
            } catch (Exception ex) {
                // Any exception ends processing of this message; writes already made for earlier
                // keys or entries are not undone here.
                App.log.Error("ByMqttClient -> MessageReceive");
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
    }
}
