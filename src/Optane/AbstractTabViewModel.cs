using RstInterfaces.Base;

using RstUtils;

namespace RstViewModels.Optane
{
    /// <summary>
    /// A <c>View Model</c> that abstracts away the process
    /// of raising events and deals directly with the concern
    /// of maintaining the right alert state as well as
    /// what tab is selected.
    /// </summary>
    public abstract class AbstractTabViewModel : NotifyPropertyChanged
    {


        private bool _isSelected;

        private AlertLevels _alertLevel;

        /// <summary>
        /// Setting the level also raises ShowAlertIcon, because that value is derived from
        /// AlertLevel.
        /// </summary>
        public AlertLevels AlertLevel
        {
            get => _alertLevel;
            set
            {
                _alertLevel = value;
                OnPropertyChanged(nameof(AlertLevel));
                OnPropertyChanged(nameof(ShowAlertIcon));
            }
        }

        public virtual bool ShowAlertIcon
        {
            get => AlertLevel != AlertLevels.Empty;
            // The empty setter discards values; ShowAlertIcon depends only on AlertLevel.
            protected set { }
        }

        public virtual bool IsSelected
        {
            get => _isSelected;

            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public abstract string Title { get; }
    }
}
