/*
 * Holds bindable query criteria for list windows. Each setter stores the value and raises
 * PropertyChanged with its own name so that bound controls refresh.
 */
using System;

namespace NordeTec.common.model
{
    /// <summary>
    /// 列表窗口的查询条件：开始日期、结束日期、关键字 (默认本月初到今天)
    /// </summary>
    public class HeaderModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Defaults are fixed when the model is built, both at midnight: built on day 15 of a
        /// month, the range is day 1 to day 15. The range does not move if the window stays open
        /// past midnight.
        /// </summary>
        private DateTime _startTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private DateTime _endTime = DateTime.Today;
        private string _keyword;

        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }

        public string Keyword
        {
            get => _keyword;
            set
            {
                _keyword = value;
                OnPropertyChanged(nameof(Keyword));
            }
        }
    }
}
