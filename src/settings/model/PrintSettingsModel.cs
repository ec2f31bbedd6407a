/*
 * Resolves local file paths for the store's mini-program code and payment code images from the
 * cached tenant info, and exposes them as file URIs and existence flags for printing. Paths are
 * rebuilt from the current tenant URLs on every read, so they follow changes to the cache without
 * keeping any state of their own.
 */
using System;
using System.IO;
using NordeTec.common.cache;

namespace NordeTec.settings.model
{
    /// <summary>
    /// 打印用的店铺图片：小程序码和收款码 (同步租户信息时下载到 Resources/wxacode/ 和 Resources/images/)
    /// </summary>
    public static class PrintSettingsModel
    {
        /// <summary>
        /// 店铺小程序码图片是否已下载
        /// </summary>
        public static bool IsWmCodeExist
        {
            get { return WmImagePath != null && File.Exists(WmImagePath); }
        }

        /// <summary>
        /// 店铺小程序码图片 (file:// 地址)
        /// </summary>
        public static string WmImageSource
        {
            // The URI is built whenever a URL is set, even before the file exists, so callers
            // check IsWmCodeExist first.
            get { return WmImagePath == null ? null : new Uri(WmImagePath).AbsoluteUri; }
        }

        /// <summary>
        /// 店铺收款码图片是否已下载
        /// </summary>
        public static bool IsSkCodeExist
        {
            get { return SkImagePath != null && File.Exists(SkImagePath); }
        }

        /// <summary>
        /// 店铺收款码图片 (file:// 地址)
        /// </summary>
        public static string SkImageSource
        {
            get { return SkImagePath == null ? null : new Uri(SkImagePath).AbsoluteUri; }
        }

        private static string WmImagePath
        {
            get { return LocalPath(TenantInfoCache.TenantInfo?.WxacodeUrl, "Resources/wxacode/"); }
        }

        /// <summary>
        /// 收款码：微信、支付宝、银联中第一个设置了的
        /// </summary>
        private static string SkImagePath
        {
            get
            {
                var tenantInfo = TenantInfoCache.TenantInfo;
                if (tenantInfo == null) return null;
                // The first non-blank URL wins even if its file was never downloaded;
                // IsSkCodeExist is then false and the later codes are not tried.
                return LocalPath(tenantInfo.PersonalWechatCodeLinkUrl, "Resources/images/")
                       ?? LocalPath(tenantInfo.PersonalAlipayCodeLinkUrl, "Resources/images/")
                       ?? LocalPath(tenantInfo.PersonalYlkCodeLinkUrl, "Resources/images/");
            }
        }

        /// <summary>
        /// 图片下载后的本地路径，与 SyncService.DownloadOneFileByUrlWithWebClient 保存的位置相同
        /// </summary>
        private static string LocalPath(string imageUrl, string localPath)
        {
            if (string.IsNullOrWhiteSpace(imageUrl)) return null;
            // The file name is the URL text after its last slash: a URL ending in /qr.png maps to
            // BaseDirectory plus Resources/wxacode/qr.png. A URL without a slash is used whole.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, localPath + imageUrl.Substring(imageUrl.LastIndexOf("/") + 1));
        }
    }
}
