/*
 * Callbacks an order page sends to its host, generic over the entity type T that the page edits.
 */
using System;

namespace NordeTec.common.interface1
{
    public interface IOrderPageOutInterface<T>
    {
        void ZfSuccess(Boolean reuse);
        /// <summary>
        /// 重新加载实体
        /// </summary>
        void ReloadEntity();
        /// <summary>
        /// 移除当前订单项并且重新加载
        /// </summary>
        void RemoveCurrentAndReload();
        void EntityUpdated(T newEntity);
        /// <summary>
        /// Tells the host whether an edit is currently in progress.
        /// </summary>
        void IsOnModify(Boolean modifying);

        Boolean IsPrint();
    }
}
