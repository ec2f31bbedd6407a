/*
 * Carries an inventory-count submission: the counted product items plus a free-text description.
 */
using System.Collections.Generic;

namespace NordeTec.inventory.model
{
    /// <summary>
    /// 盘点提交信息
    /// </summary>
    public class PostInventory
    {

        public List<PostInventoryItem> ProductList { get; set; }
        public string Description { get; set; }
    }
}
