using RstUtils;

namespace RstViewModels.Common
{
    /// <summary>
    /// Wraps one item of a list with the check box state the view binds to.
    /// </summary>
    public class CheckableViewModel<T> : NotifyPropertyChanged
    {
        private bool? _isChecked;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        public CheckableViewModel(T content)
        {
            Content = content;
        }

        public T Content { get; }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }
    }
}
