/*
 * Defines named permissions as code and description pairs and checks them for the employee held in
 * TenantInfoCache.Employee. Check grants everything to employee code "0000", otherwise searches
 * the employee's comma-separated Permission string for the code, and on failure can show a message
 * owned by the calling window before returning false.
 */
using NordeTec.common.cache;
using NordeTec.confirm.window;
using System.Windows;

namespace NordeTec.common.byenum
{
    public class PermissionEnum
    {
        string _code;
        string _desc;
        PermissionEnum(string code, string desc)
        {
            this._code = code;
            this._desc = desc;
        }

        public string Code
        {
            get
            {
                return _code;
            }
        }

        public string Desc
        {
            get
            {
                return _desc;
            }
        }

        public static PermissionEnum Sale = new PermissionEnum("sale", "收银权限");

        public static PermissionEnum VipJs = new PermissionEnum("vip_js", "客户结算权限");
        public static PermissionEnum VipEdit = new PermissionEnum("vip_edit", "编辑客户权限");

        public static PermissionEnum SaleDpzr = new PermissionEnum("sale_dpzr", "单品折让权限");
        public static PermissionEnum SaleZdzr = new PermissionEnum("sale_zdzr", "整单折让权限");
        public static PermissionEnum SaleMl = new PermissionEnum("sale_ml", "抹零权限");
        public static PermissionEnum Supply = new PermissionEnum("supply", "上架权限");

        public static PermissionEnum SupplierJs = new PermissionEnum("supplier_js", "货主结算权限");
        public static PermissionEnum ProductPriceEdit = new PermissionEnum("product_price_edit", "修改销售价格权限");
        public static PermissionEnum SupplierEdit = new PermissionEnum("supplier_edit", "编辑货主权限");
        public static PermissionEnum SupplierSz = new PermissionEnum("supplier_sz", "货主支出权限");

        public static PermissionEnum InventoryCheck = new PermissionEnum("inventory_check", "库存盘点权限");
        public static PermissionEnum Logoff = new PermissionEnum("logoff", "注销账户权限");
        public static PermissionEnum WebLogin = new PermissionEnum("web_login", "登录后台权限");

        public static PermissionEnum Bd = new PermissionEnum("bd", "补单权限");

        public static PermissionEnum DxXj = new PermissionEnum("dx_xj", "商品下架权限");
        public static PermissionEnum DxHs = new PermissionEnum("dx_hs", "代销核算权限");
        public static PermissionEnum Zf = new PermissionEnum("zf", "作废权限");
        public static PermissionEnum OrderEdit = new PermissionEnum("order_edit", "修改权限");

        public static bool Check(PermissionEnum permissionEnum, Window window,bool showError=true)
        {
            // TenantInfoCache.Employee must be set before any check, since its code is read first;
            // this one code passes every permission without consulting the list.
            if(TenantInfoCache.Employee.EmployeeCode=="0000")
                return true;
            string permission = TenantInfoCache.Employee.Permission;          
            // A null or empty permission list skips the search and denies, subject to the message
            // below.
            if(!string.IsNullOrEmpty(permission))
            {
                permission = permission.ToLower();
                // All codes are lowercase, so lowering the list makes stored case irrelevant, and
                // the appended comma lets the last entry match too. Example: "Sale,VIP_JS" becomes
                // "sale,vip_js,", which contains "vip_js,". Only the trailing comma delimits, so a
                // new code must not be the ending of another code, or holding that one would pass
                // this check.
                if ((permission + ",").IndexOf(permissionEnum.Code + ",", System.StringComparison.Ordinal)>= 0)
                {
                    return true;
                }
            }
            // With showError false the denial is silent; otherwise a message naming the
            // permission's Desc is shown with window as owner, and false is returned afterwards
            // either way.
            if(showError)
            {
                MessageWindow dialog = new MessageWindow("您没有" + permissionEnum.Desc + "！", false, false, window, MessageType.Info);
                dialog.Owner = window;
                dialog.ShowDialog(false, true, 0);
            }
            
            return false;
        }
    }
}
