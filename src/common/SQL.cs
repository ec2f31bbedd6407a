/*
 * Holds the SQLite statements that build and empty the local tables for tenants, products,
 * employees, members, suppliers, pending sales, notice orders, shifts and settings. For each
 * public table there is one constant that creates it and one that deletes every row. The constants
 * share no state and call nothing, so callers run a Create string once on a database that lacks
 * the table, and a Delete string whenever that table's contents must be dropped. The quick-note
 * table alone needs a third statement, because its AUTOINCREMENT counter is kept in SQLite's
 * separate sqlite_sequence table.
 */
namespace NordeTec.common
{
    /// <summary>
    /// Every member is a const string, which C# copies into each calling assembly at compile time,
    /// so editing a statement takes effect only after the code that uses it is rebuilt.
    /// </summary>
    public class SQL
    {
        /// <summary>
        /// 订单基础表字段创建
        /// </summary>
        private const string OrderBaseCreate = "`description` VARCHAR(256),`created_time` DATETIME,`created_timestamp` BIGINT(20),`created_user` VARCHAR(64)";

        /// <summary>
        /// 实体基础表字段创建
        /// </summary>
        private const string EntityBaseCreate = "`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),";

        // ----------------------
        // ---- 系统参数
        // ----------------------
        public const string SystemParamCreate = "CREATE TABLE t_system_param(`key` VARCHAR(64) NOT NULL,`value` VARCHAR(128),PRIMARY KEY(key));";
        /// <summary>
        /// With no WHERE clause this removes every row but keeps the table and its schema. Run the
        /// Create statement again afterwards and it fails, because it has no IF NOT EXISTS.
        /// </summary>
        public const string SystemParamDelete = "DELETE FROM t_system_param";

        // ----------------------
        // ---- 租户配置
        // ----------------------
        public const string TenantConfigCreate = "CREATE TABLE t_tenant_config(`key` VARCHAR(64) NOT NULL,`value` VARCHAR(128),PRIMARY KEY(key));";
        /// <summary>
        /// Tenant settings are a key/value table whose key is the primary key. Inserting a second
        /// row with an existing key violates that constraint, so a setting is stored once and
        /// changed in place.
        /// </summary>
        public const string TenantConfigDelete = "DELETE FROM t_tenant_config";

        // ----------------------
        // ---- 租户账户
        // ----------------------
        public const string TenantInfoCreate = "CREATE TABLE t_tenant_info(`tenant_id` BIGINT(20) NOT NULL,`username` VARCHAR(64) NOT NULL,`tenant_name` VARCHAR(64),`mobile_phone` VARCHAR(20),`tel_phone` VARCHAR(20),`first_address` VARCHAR(64),`second_address` VARCHAR(64),`third_address` VARCHAR(64),`fourth_address` VARCHAR(128),`address` VARCHAR(128),`industry` VARCHAR(64),`personal_alipay_code_link` VARCHAR(128),`personal_wechat_code_link` VARCHAR(128),`personal_ylk_code_link` VARCHAR(128),`wm_link_code` TINYINT,`open_id` VARCHAR(64),`wxacode_url` VARCHAR(128),`supplier_wxacode_url` VARCHAR(128), PRIMARY KEY (`tenant_id`));";
        /// <summary>
        /// One row per tenant_id, a BIGINT primary key. Only tenant_id and username are NOT NULL,
        /// so every address and payment-link column may be left empty.
        /// </summary>
        public const string TenantInfoDelete = "DELETE FROM t_tenant_info";

        // ----------------------
        // ---- 商品
        // ----------------------
        public const string ProductCreate = "CREATE TABLE t_product(`id` VARCHAR(64) NOT NULL,`product_template_id` VARCHAR(64) NOT NULL,`supplier_id` VARCHAR(64) NOT NULL,`supply_batch_id` VARCHAR(64) NOT NULL,`supply_mode` TINYINT(1) NOT NULL,`sale_mode` TINYINT(1) NOT NULL DEFAULT 0,`package_price` DECIMAL(14,2) NOT NULL DEFAULT 0,`weight_price` DECIMAL(14,2) NOT NULL DEFAULT 0,`inventory_count` INTEGER(12) NOT NULL DEFAULT 0,`inventory_weight` DECIMAL(14, 2) NOT NULL DEFAULT 0,`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY (`id`));";
        /// <summary>
        /// Prices and inventory are declared DECIMAL(14,2), which SQLite gives NUMERIC affinity, so
        /// text such as '12.50' is stored as the number 12.5. A row given only its NOT NULL ids and
        /// supply_mode starts with zero stock and zero prices, because those columns default to 0.
        /// </summary>
        public const string ProductDelete = "DELETE FROM t_product";

        // ----------------------
        // ---- 商品套餐
        // ----------------------
        public const string ProductPackageCreate = "CREATE TABLE t_product_package(`id` VARCHAR(64) NOT NULL,`product_package_name` VARCHAR(64) NOT NULL,`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY (`id`));";
        /// <summary>
        /// Package rows need only an id and a name; enable_flag defaults to 1.
        /// </summary>
        public const string ProductPackageDelete = "DELETE FROM t_product_package";

        // ----------------------
        // ---- 商品模板
        // ----------------------
        public const string ProductTemplateCreate = "CREATE TABLE t_product_template(`id` VARCHAR(64) NOT NULL,`px` INTEGER(5),`supplier_id` VARCHAR(64) NOT NULL,`product_code` VARCHAR(64) NOT NULL,`product_name` VARCHAR(64) NOT NULL,`product_package_id` VARCHAR(64),`first_address` VARCHAR(64),`second_address` VARCHAR(64),`produce_address` VARCHAR(128),`product_spec` VARCHAR(64) ,`product_model` VARCHAR(64) ,`shelf_life` VARCHAR(64),`pinyin` VARCHAR(64),`image_name` VARCHAR(128),`supply_mode` TINYINT(1) NOT NULL default 0,`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY (`id`));";
        /// <summary>
        /// product_package_id is nullable and no FOREIGN KEY is declared, so SQLite does not check
        /// it against t_product_package.
        /// </summary>
        public const string ProductTemplateDelete = "DELETE FROM t_product_template";

        // ----------------------
        // ---- 员工
        // ----------------------
        public const string EmployeeCreate = "CREATE TABLE t_employee(`id` VARCHAR(64) NOT NULL,`employee_code` VARCHAR(64) NOT NULL,`employee_name` VARCHAR(64) NOT NULL,`password` VARCHAR(64) NOT NULL,`mobile_phone` VARCHAR(20),`permission` VARCHAR(256),`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY(id));";
        /// <summary>
        /// SQLite ignores the declared VARCHAR lengths, so a 300-character permission string is
        /// stored whole rather than cut at 256.
        /// </summary>
        public const string EmployeeDelete = "DELETE FROM t_employee";

        // ----------------------
        // ---- 客商
        // ----------------------
        public const string VipCreate = "CREATE TABLE t_vip(`id` VARCHAR(64) NOT NULL,`px` INTEGER(5) NOT NULL DEFAULT 0,`vip_code` VARCHAR(64) NOT NULL,`vip_name` VARCHAR(64) NOT NULL,`pinyin` VARCHAR(64),`mobile_phone` VARCHAR(16),`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0,`tag` VARCHAR(64),`wechat` VARCHAR(32),`qq` VARCHAR(20),`address` VARCHAR(128),`email` VARCHAR(128),`telephone` VARCHAR(32),`allow_credit` TINYINT(1) NOT NULL DEFAULT 0,`max_credit` DECIMAL(14,2) NOT NULL DEFAULT 0 ,`last_credit_time` DATETIME,`last_bought_time` DATETIME,`last_balance_time` DATETIME,`last_balance_clear_time` DATETIME,`total_bought_money` DECIMAL(14,2) NOT NULL DEFAULT 0,`total_bought_times` INTEGER NOT NULL DEFAULT 0,`did_balance_clear` TINYINT(1) NOT NULL DEFAULT 1,`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY(id));";
        /// <summary>
        /// A new member starts with zero balance and credit, credit disallowed (allow_credit 0) and
        /// did_balance_clear set to 1, all from the column defaults.
        /// </summary>
        public const string VipDelete = "DELETE FROM t_vip";

        // ----------------------
        // ---- 供应商
        // ----------------------
        public const string SupplierCreate = "CREATE TABLE t_supplier(`id` VARCHAR(64) NOT NULL,`px` INTEGER(5) NOT NULL DEFAULT 0,`supplier_code` VARCHAR(64) NOT NULL,`supplier_name` VARCHAR(64) NOT NULL,`pinyin` VARCHAR(64),`mobile_phone` VARCHAR(16),`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0,`tag` VARCHAR(64),`wechat` VARCHAR(32),`qq` VARCHAR(20),`address` VARCHAR(128),`email` VARCHAR(128),`telephone` VARCHAR(32),`last_supplied_time` DATETIME,`last_balance_clear_time` DATETIME,`did_balance_clear` TINYINT(1) NOT NULL DEFAULT 1,`total_supplied_times` INTEGER NOT NULL DEFAULT 0,`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY(id));";
        /// <summary>
        /// Mirrors the member table's contact and balance columns but has no credit limit and no
        /// bought-money total.
        /// </summary>
        public const string SupplierDelete = "DELETE FROM t_supplier";

        // ----------------------
        // ---- 供货批次
        // ----------------------
        public const string SupplyBatchCreate = "CREATE TABLE t_supply_batch(`id` VARCHAR(64) NOT NULL,`batch_code` VARCHAR(64) NOT NULL,`supply_code` VARCHAR(64) NOT NULL,`supplier_id` VARCHAR(64) NOT NULL,`car_no` VARCHAR(10),`state` TINYINT NOT NULL,`did_data` TINYINT NOT NULL DEFAULT 0,PRIMARY KEY(id));";
        /// <summary>
        /// state is NOT NULL with no default, so every insert into t_supply_batch must supply it,
        /// while did_data falls back to 0.
        /// </summary>
        public const string SupplyBatchDelete = "DELETE FROM t_supply_batch";

        // ----------------------
        // ---- 供应商-收支类型
        // ----------------------
        public const string SupplierSzTypeCreate = "CREATE TABLE t_supplier_sz_type(`id` VARCHAR(64) NOT NULL ,`sz_type_code` VARCHAR(64),`sz_type_name` VARCHAR(64) NOT NULL ,`enable_flag` TINYINT(1) NOT NULL default 1,`description` VARCHAR(256),PRIMARY KEY (`id`))";
        /// <summary>
        /// Unlike the other code columns, sz_type_code is nullable; only the id and name are
        /// required.
        /// </summary>
        public const string SupplierSzTypeDelete = "DELETE FROM t_supplier_sz_type";

        // ----------------------
        // ---- 待销售
        // ----------------------
        public const string PendingSaleCreate = "CREATE TABLE t_pending_sale(`id` VARCHAR(64) NOT NULL,`document_type` VARCHAR(10) NOT NULL,`sale_code` VARCHAR(64) NOT NULL,`vip_id` VARCHAR(64) NOT NULL,`vip_code` VARCHAR(64),`vip_name` VARCHAR(64),`vip_mobile_phone` VARCHAR(64),`supplier_id` VARCHAR(64) NOT NULL,`notice_order_id` VARCHAR(64),`product_count` INTEGER(12) NOT NULL DEFAULT 0,`product_weight` DECIMAL(14,2) NOT NULL DEFAULT 0,`sale_money` DECIMAL(14,2) NOT NULL DEFAULT 0,`pre_yh_money` DECIMAL(14,2) NOT NULL DEFAULT 0,`state` TINYINT(1) NOT NULL DEFAULT 1 ,`description` VARCHAR(256),`created_time` DATETIME,`created_timestamp` BIGINT(20),`created_user` VARCHAR(64),PRIMARY KEY(id));";
        /// <summary>
        /// Each sale row stores the member's code, name and phone next to vip_id, so it keeps those
        /// values even if the member row changes. state defaults to 1.
        /// </summary>
        public const string PendingSaleDelete = "DELETE FROM t_pending_sale";

        // ----------------------
        // ---- 待销售商品
        // ----------------------
        public const string PendingSaleProductCreate = "CREATE TABLE t_pending_sale_product(`id` VARCHAR(64) NOT NULL,`px` INTEGER NOT NULL,`sale_id` VARCHAR(64) NOT NULL,`product_id` VARCHAR(64) NOT NULL,`product_template_id` VARCHAR(64) NOT NULL,`supplier_id` VARCHAR(64) NOT NULL,`supply_batch_id` VARCHAR(64) NOT NULL,`supply_batch_code` VARCHAR(64) NOT NULL,`supply_batch_state` TINYINT NOT NULL,`supply_car_no` VARCHAR(10),`product_count` INTEGER(12) NOT NULL DEFAULT 0,`supply_mode` TINYINT(1) NOT NULL DEFAULT 0,`sale_mode` TINYINT(1) NOT NULL DEFAULT 0,`product_weight` DECIMAL(14, 2) NOT NULL DEFAULT 0,`product_price` DECIMAL(14, 2) NOT NULL DEFAULT 0,`sale_money` DECIMAL(14,2) NOT NULL DEFAULT 0,`pre_yh_money` DECIMAL(14,2) NOT NULL DEFAULT 0,`state` TINYINT(1) NOT NULL DEFAULT 1 ,PRIMARY KEY(id));";
        /// <summary>
        /// Line rows point to their sale through sale_id without a declared foreign key. Clearing
        /// t_pending_sale therefore leaves these rows in place until this statement is run too. px
        /// holds each line's position.
        /// </summary>
        public const string PendingSaleProductDelete = "DELETE FROM t_pending_sale_product";

        // ----------------------
        // ---- 大厅点单推送-订单
        // ----------------------
        public const string NoticeOrderCreate = "CREATE TABLE t_notice_order(`id` VARCHAR(64) NOT NULL ,`order_code` VARCHAR(64) NOT NULL,`vip_id` VARCHAR(64),`device` VARCHAR(64),`nick_name` VARCHAR(64) ,`alias_name` VARCHAR(64) ,`state` TINYINT(1) NOT NULL,`address` VARCHAR(256),`description` VARCHAR(256),`created_time` DATETIME,`created_timestamp` BIGINT(20),`created_user` VARCHAR(64),PRIMARY KEY(id));";
        /// <summary>
        /// vip_id is nullable here, so a notice order can exist without a member and be identified
        /// only by device, nick_name or alias_name.
        /// </summary>
        public const string NoticeOrderDelete = "DELETE FROM t_notice_order";

        // ----------------------
        // ---- 大厅点单推送-明细
        // ----------------------
        public const string NoticeOrderDetailCreate = "CREATE TABLE t_notice_order_detail(`id` VARCHAR(64) NOT NULL,`px` INTEGER NOT NULL,`order_id` VARCHAR(64) NOT NULL ,`product_count` INTEGER(12) NOT NULL ,`product_price` DECIMAL(14,2) NOT NULL ,`product_sale_mode` TINYINT(1) NOT NULL,`product_name` VARCHAR(64) NOT NULL,`supplier_name` VARCHAR(64) NOT NULL,`supply_batch_code` VARCHAR(64) NOT NULL,PRIMARY KEY(id));";
        /// <summary>
        /// Detail rows store the product name, supplier name and batch code as text rather than
        /// ids, and link to their order only through order_id.
        /// </summary>
        public const string NoticeOrderDetailDelete = "DELETE FROM t_notice_order_detail";

        // ----------------------
        // ----  交班记录
        // ----------------------
        public const string ShiftCreate = "CREATE TABLE t_shift(`id` VARCHAR(64) NOT NULL,`on_duty_time` DATETIME NOT NULL,`off_duty_time` DATETIME NOT NULL,`created_user` VARCHAR(64) NOT NULL,PRIMARY KEY (`id`));";
        /// <summary>
        /// Both duty times are NOT NULL, so a shift row can be inserted only once its off-duty time
        /// is known.
        /// </summary>
        public const string ShiftDelete = "DELETE FROM t_shift";

        // ----------------------
        // ---- 打印机配置
        // ----------------------
        public const string PrinterConfigCreate = "CREATE TABLE t_print_config(`key` VARCHAR(64) NOT NULL,`value` VARCHAR(128),PRIMARY KEY (`key`))";
        /// <summary>
        /// Printer settings use the same key/value layout as the system parameters, with the key as
        /// the primary key.
        /// </summary>
        public const string PrinterConfigDelete = "DELETE FROM t_print_config";

        // ----------------------
        // ---- 快捷备注
        // ----------------------
        public const string QuickNoteCreate = "CREATE TABLE t_quick_note(`id` INTEGER PRIMARY KEY autoincrement,`content` VARCHAR(64),`created_time` DATETIME,`created_timestamp` BIGINT)";
        public const string QuickNoteDelete = "DELETE FROM t_quick_note";           // 先删除行
        /// <summary>
        /// Because of AUTOINCREMENT, SQLite records the highest id ever issued in sqlite_sequence.
        /// If rows 1 to 5 were deleted by the previous statement alone, the next note would get id
        /// 6. Once this row is removed as well, the empty table issues id 1 again.
        /// </summary>
        public const string QuickNoteSeqDelete = "DELETE FROM sqlite_sequence WHERE name = 't_quick_note'";  // 再删除 自增字段
    }
}
