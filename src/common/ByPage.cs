/*
 * Bindable pager state for a WPF list: setting Count derives TotalPage, and setting TotalPage or
 * PageIndex clamps the index, recomputes the previous and next flags and rebuilds the
 * "current/total" label, raising PropertyChanged for the bound values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using NordeTec.Properties;

namespace NordeTec.common
{
    public class ByPage : INotifyPropertyChanged
    {
        private long _pageIndex = 0;
        private long _count;
        private long _totalPage;
        private string _page;
        private bool _hasPreviousPage;
        private bool _hasNextPage;
        private Visibility _show = Visibility.Hidden;
        
        private int _pageSize = 15;

        /// <summary>
        /// Zero falls back to 15; set it before Count, since TotalPage is derived only when Count
        /// is assigned.
        /// </summary>
        public int PageSize {
            get => _pageSize;
            set {
                _pageSize = value;
                if (_pageSize == 0) {
                    _pageSize = 15;
                }
            }
        }
        


        public bool HasPreviousPage {
            get => _hasPreviousPage;
            set {
                _hasPreviousPage = value;
                OnPropertyChanged(nameof(HasPreviousPage));
            }
        }

        public bool HasNextPage {
            get => _hasNextPage;
            set {
                _hasNextPage = value;
                OnPropertyChanged(nameof(HasNextPage));
            }
        }

        public long Count {
            get => _count;
            set {
                _count = value;
                // TotalPage is the ceiling of Count / PageSize: 31 items at 15 per page gives 31 /
                // 15 = 2, plus 1 for the remainder, so 3 pages; 0 items gives 0 pages.
                if (value % PageSize == 0) {
                    TotalPage = value / PageSize;
                } else {
                    TotalPage = value / PageSize + 1;
                }

                OnPropertyChanged(nameof(Count));
            }
        }


        public long TotalPage {
            get => _totalPage;
            set {
                _totalPage = value;
                // The pager is shown only for more than one page. This setter raises no change
                // event for TotalPage itself, only for Show, the flags and Page.
                if (value > 1) {
                    Show = Visibility.Visible;
                } else {
                    Show = Visibility.Hidden;
                }

                SetPage();
                Page = _pageIndex + 1 + "/" + value;
            }
        }

        /// <summary>
        /// 从0开始，0 ~ _totalPage-1
        /// </summary>
        public long PageIndex {
            get => _pageIndex;
            set {
                // Out-of-range values are clamped by SetPage: with 3 pages, 5 becomes 2 and the
                // label reads "3/3".
                _pageIndex = value;
                SetPage();
                Page = _pageIndex + 1 + "/" + TotalPage;
            }
        }

        public string Page {
            get => _page;
            set {
                _page = value;
                OnPropertyChanged(nameof(Page));
            }
        }

        public Visibility Show {
            get => _show;
            set {
                _show = value;
                OnPropertyChanged(nameof(Show));
            }
        }


        private void SetPage() {
            // Clamps the index into 0..TotalPage-1, or to 0 when there are no pages; -1 becomes 0.
            if (_pageIndex <= 0) {
                _pageIndex = 0;
            } else if (_pageIndex + 1 >= TotalPage) {
                _pageIndex = TotalPage > 0 ? TotalPage - 1 : 0;
            }

            HasPreviousPage = true;
            HasNextPage = true;
            // With no pages both flags are off and the label reads "1/0"; otherwise Previous is
            // off on the first page and Next on the last, so a single page disables both.
            if (_totalPage == 0) {
                HasPreviousPage = false;
                HasNextPage = false;
            } else {
                if (_pageIndex == 0) {
                    HasPreviousPage = false;
                }

                if (_pageIndex == TotalPage - 1) {
                    HasNextPage = false;
                }

                if (_pageIndex == 0 && TotalPage == 1) {
                    HasPreviousPage = false;
                    HasNextPage = false;
                }
            }
        }


        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
