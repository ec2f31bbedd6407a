/*
 * Base class for bindable models; subclasses call OnPropertyChanged from their setters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NordeTec.common.model
{
    /// <summary>
    /// 属性变更通知的基类
    /// </summary>
    public class NotifyPropertyChangedModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling property's name. The
        /// null-conditional call skips raising when nobody has subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
