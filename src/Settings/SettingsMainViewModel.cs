using RstInterfaces.Base;
using RstInterfaces.Settings;
using RstUtils;
using System;
using Autofac.Features.Indexed;

namespace RstViewModels.Settings
{
    /// <summary>
    /// Represents a viewModel for the settings page
    /// </summary>
    public class SettingsMainViewModel : NotifyPropertyChanged, ISettingsMainViewModel
    {
        #region Private members

        /// <summary>
        /// Holds the page shown inside the settings view; it always comes from one of the factories
        /// in the context index, never from outside callers directly except through
        /// SelectedContent.
        /// </summary>
        private IContext _selectedContext;
        private Func<IContextSwitcher<SettingsContextEnum, ISettingsModel>, ISettingsModel, IContext> _settingsContext;
        private Func<IContextSwitcher<SettingsContextEnum, ISettingsModel>, ISettingsModel, IContext> _vmdRemappingContext;
        private ISettingsModel _settingsModel;
        private IIndex<SettingsContextEnum, Func<IContextSwitcher<SettingsContextEnum, ISettingsModel>, ISettingsModel, IContext>> _settingsContextDict;
        private bool _isSelected;
        private bool _isVisible;

        #endregion //Private members

        #region Constructor

        /// <summary>
        /// Creates an instance of the <see cref="SettingsMainViewModel"/> class
        /// </summary>
        /// <param name="settingsModel">A <see cref="ISettingsModel"/> associated with the current view.</param>
        /// <param name="settingsContextDic">The factories for the settings contexts, indexed by context</param>
        public SettingsMainViewModel(ISettingsModel settingsModel,
            IIndex<SettingsContextEnum, Func<IContextSwitcher<SettingsContextEnum, ISettingsModel>, ISettingsModel, IContext>> settingsContextDic)
        {
            _settingsModel = settingsModel;
            _settingsContextDict = settingsContextDic;
            // The constructor must leave a page selected, so the main settings page is built
            // before the view ever binds to SelectedContent.
            SetDefaultContext();
        }

        #endregion //Constructor

        #region Public Members

        /// <summary>
        /// Get or sets the selected page in the Inner View of Main Settings.
        /// </summary>
        public IContext SelectedContent
        {
            get
            {
                return _selectedContext;
            }
            set
            {
                // Only a real change raises PropertyChanged, so assigning the same page again does
                // not make the view rebuild its content. The page it replaces is disposed.
                if (_selectedContext != value)
                {
                    (_selectedContext as IDisposable)?.Dispose();
                    _selectedContext = value;
                    OnPropertyChanged(nameof(SelectedContent));
                }
            }
        }

        /// <summary>
        /// Gets is the title for the Settings View Model.
        /// </summary>
        public string Title
        {
            get
            {
                return "Settings";
            }
        }

        /// <summary>
        /// Gets or sets is the SettingsViewModel is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // Leaving the settings tab resets it to the main page, so returning to the tab
                    // never lands on a sub-page such as VMD remapping.
                    if(_isSelected == false)
                    {
                        SetDefaultContext();
                    }
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility status of the page.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// The datatemplate for the Unselected view.
        /// </summary>
        public string DataTemplateResourceName
        {
            get
            {
               return "SettingsTemplate";
            }
        }

        /// <summary>
        /// Sets the selected context to the default context
        /// </summary>
        public void SetDefaultContext()
        {
                // Builds a fresh page each time, passing this instance as the switcher so the page
                // can navigate back or onward.
                SelectedContent = _settingsContextDict[SettingsContextEnum.MainSettingsContext](this, _settingsModel);
        }

        /// <summary>
        /// Sets the selected context based on the provided action.
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <param name="model">The model to work on</param>
        public void SwitchContext(SettingsContextEnum action, ISettingsModel model)
        {
                // The model argument is not used; the page is always built with the model given to
                // the constructor. An action with no registered factory makes the index lookup
                // throw.
                SelectedContent = _settingsContextDict[action](this, _settingsModel);
        }

        public override string ToString()
        {
            // Returns an empty string rather than the type name, so a binding that falls back to
            // ToString shows nothing.
            return string.Empty;
        }

        #endregion //Public Members
    }
}
