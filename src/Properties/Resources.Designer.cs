// 手写的资源访问类（相当于 Visual Studio 由 Resources.resx 生成的 Resources.Designer.cs）。

namespace NordeTec.Properties
{
    /// <summary>
    /// 强类型资源类，读取嵌入的 NordeTec.Properties.Resources
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// 此类使用的缓存 ResourceManager 实例
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NordeTec.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 资源查找所用的区域性
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// 新通知单提示音 (Resources/coming.wav)
        /// </summary>
        internal static global::System.IO.UnmanagedMemoryStream coming
        {
            get
            {
                return ResourceManager.GetStream("coming", resourceCulture);
            }
        }
    }
}
