/*
 * Adds edit-mode view state to a Vip. Setting ReadOnly alone updates the edit button label and the
 * text box background, so a view only needs to flip one flag.
 */
using System.Windows.Media;

namespace NordeTec.vip.model {
    public class VipDetailModel:Vip {
        /// <summary>
        /// Starts read-only, which matches the initial label and the transparent background set
        /// below.
        /// </summary>
        private bool _readOnly = true;
        private string _editButtonText = "编辑";
        private Brush _textBoxBg = Brushes.Transparent;

        public string EditButtonText {
            get => _editButtonText;
            set {
                _editButtonText = value;
                OnPropertyChanged("EditButtonText");
            }
        }

        public bool ReadOnly {
            get => _readOnly;
            set {
                _readOnly = value;
                // Leaving read-only mode shows the second label on a white background. Returning
                // to read-only restores the first pair. Each of these assignments raises its own
                // change notification before the one for ReadOnly.
                if (!value) {
                    EditButtonText = "取消";
                    TextBoxBg = Brushes.White;
                } else {
                    EditButtonText = "编辑";
                    TextBoxBg = Brushes.Transparent;
                }
                OnPropertyChanged("ReadOnly");
            }
        }
        
        public Brush TextBoxBg {
            get => _textBoxBg;
            set {
                _textBoxBg = value;
                OnPropertyChanged("TextBoxBg");
            }
        }
    }
}
