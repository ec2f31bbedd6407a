/*
 * A month picker: the user steps the year back or forward and clicks a month button. The control
 * then computes that month's last day and raises a bubbling MonthClick routed event that carries
 * its MonthModel. MonthModel holds Year, Month and EndDay and raises change notifications, so the
 * bound MainGrid updates. Every click reuses the same MonthModel instance, so handlers receive a
 * live reference that later clicks and year changes keep modifying.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NordeTec.customize {
    /// <summary>
    ///     MonthControl.xaml 的交互逻辑
    /// </summary>
    public partial class MonthControl : UserControl {
        /// <summary>
        ///     月份点击路由事件
        /// </summary>
        private static readonly RoutedEvent MonthClickEvent = EventManager.RegisterRoutedEvent(
            "MonthClick", RoutingStrategy.Bubble, typeof (MonthEventHandler), typeof (MonthControl));

        /// <summary>
        /// Created once per control and used both as MainGrid's DataContext and as the event
        /// payload.
        /// </summary>
        private readonly MonthModel _monthModel;

        public MonthControl() {
            InitializeComponent();
            _monthModel = new MonthModel();
            MainGrid.DataContext = _monthModel;
        }

        /// <summary>
        ///     MothControl_Loaded
        /// </summary>
        private void MonthUserControl_OnLoaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        ///     月选择
        /// </summary>
        private void MonthButton_OnClick(object sender, RoutedEventArgs e) {
            // The month number comes from the button's Uid, which must parse as an integer or
            // Convert.ToInt32 throws. A sender that is not a RadioButton leaves Month unchanged,
            // but EndDay is still recomputed and the event still raised.
            var radio = sender as RadioButton;
            if (radio != null) {
                _monthModel.Month = Convert.ToInt32(radio.Uid);
            }

            // EndDay is updated before the event is raised, so handlers see the selected month's
            // last day.
            ResetDateTime();
            RaiseEvent(new MonthEventArgs(MonthClickEvent, this) {MonthModel = _monthModel});
        }

        /// <summary>
        ///     月份点击时间事件函数
        /// </summary>
        public event MonthEventHandler MonthClick {
            add { AddHandler(MonthClickEvent, value); }
            remove { RemoveHandler(MonthClickEvent, value); }
        }


        /// <summary>
        ///     上一年
        /// </summary>
        private void PreviousButton_OnClick(object sender, RoutedEventArgs e) {
            // Only Year changes; Month and EndDay keep their values until the next month click.
            _monthModel.Year -= 1;
        }

        /// <summary>
        ///     下一年
        /// </summary>
        private void NextButton_OnClick(object sender, RoutedEventArgs e) {
            _monthModel.Year += 1;
        }

        /// <summary>
        ///     设置日期
        /// </summary>
        private void ResetDateTime() {
            // Starts at 31, so any unlisted month, including 0 or values outside 1–12, gets 31.
            // February follows the Gregorian leap rule: 2024 gives 29, 1900 gives 28 (divisible by
            // 100 but not by 400), and 2000 gives 29.
            var monthDays = 31;
            switch (_monthModel.Month) {
                case 2:
                    if ((_monthModel.Year%400 == 0) ||
                        ((_monthModel.Year%4 == 0) && (_monthModel.Year%100 != 0))) {
                        monthDays = 29;
                    }
                    else {
                        monthDays = 28;
                    }
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    monthDays = 30;
                    break;
            }
            _monthModel.EndDay = monthDays;
        }
    }

    /// <summary>
    ///     Model
    /// </summary>
    public class MonthModel : common.model.NotifyPropertyChangedModel {
        private int _endDay;
        private int _month;
        private int _year;

        public MonthModel() {
            // Only Year is seeded; Month and EndDay stay 0 until the first month click.
            _year = DateTime.Now.Year;
        }

        public int Year {
            get { return _year; }

            set {
                _year = value;
                OnPropertyChanged("Year");
            }
        }

        public int Month {
            get { return _month; }

            set {
                _month = value;
                OnPropertyChanged("Month");
            }
        }

        public int EndDay {
            get { return _endDay; }

            set {
                _endDay = value;
                OnPropertyChanged("EndDay");
            }
        }
    }

    /// <summary>
    /// 路由事件参数
    /// </summary>
    public class MonthEventArgs : RoutedEventArgs {
        private MonthModel pm;

        public MonthEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) {
        }

        /// <summary>
        /// Left null by the constructor; MonthButton_OnClick sets it through an object initializer.
        /// </summary>
        public MonthModel MonthModel {
            get { return pm; }
            set { pm = value; }
        }
    }
}
