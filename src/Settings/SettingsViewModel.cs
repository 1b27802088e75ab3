namespace RstViewModels.Settings
{
    using RstInterfaces.Base;
    using RstInterfaces.Settings;
    using RstInterfaces.Utils;
    using RstUtils;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Represents a viewModel for the settings page
    /// </summary>
    public class SettingsViewModel : NotifyPropertyChanged, ISettingsViewModel, IDisposable
    {
        #region Private Members

        private ISettingsModel _settingsModel;
        private IResourceFetcher _resourceFetcher;
        private bool _isAutomaticRebuildOnHotPlugSwitchEnabled;
        private IContextSwitcher<SettingsContextEnum, ISettingsModel> _contextSwitcher;

        #endregion //Private Members

        #region Constructor

        /// <summary>
        /// Creates an instance of the <see cref="SettingsViewModel"/> class
        /// </summary>
        /// <param name="settingsModel">A <see cref="ISettingsModel"/> associated with the current view.</param>
        public SettingsViewModel(IContextSwitcher<SettingsContextEnum, ISettingsModel> switcher, ISettingsModel settingsModel,
            IResourceFetcher resourceFetcher)
        {
            _contextSwitcher = switcher;
            _settingsModel = settingsModel;
            _resourceFetcher = resourceFetcher;
            // NotificationStatus is computed from the model, so it only refreshes in the view when
            // the model raises this event. Dispose removes the subscription.
            _settingsModel.SettingsStatusUpdated += OnNotificationStatusChanged;
            // The switch starts enabled; it is turned off only while a change to the rebuild
            // setting is in progress.
            IsAutomaticRebuildOnHotPlugSwitchEnabled = true;
        }

        #endregion //Constructor

        #region Public Members

        /// <summary>
        /// Gets is the componment notification status.
        /// </summary>
        public bool? IsNotificationsStatusEnabled
        {
            get
            {
                return _settingsModel.IsNotificationStatusEnabled;
            }
        }

        /// <summary>
        /// Gets or sets the automatic rebuild on hot plug status.
        /// </summary>
        public bool? IsAutomaticRebuildOnHotPlugEnabled
        {
            get 
            { 
                return _settingsModel.IsAutomaticRebuildOnHotPlugEnabled;
            }
            set 
            {
                // The setter returns before the asynchronous change finishes, so the getter may
                // still report the old value until the model call completes.
                SetAutomaticRebuildOnHotPlugStatus(value); 
            }
        }

        /// <summary>
        /// Gets is the automatic rebuild on hot plug supported.
        /// </summary>
        public bool IsAutomaticRebuildOnHotPlugAvailable
        {
            get
            {
                // A null value from the model means the platform cannot report the setting, which
                // is taken to mean the feature is not supported.
                return _settingsModel.IsAutomaticRebuildOnHotPlugEnabled.HasValue;
            }
        }

        /// <summary>
        /// Gets or sets whether the automatic rebuild on hot plug switch is enabled.
        /// </summary>
        public bool IsAutomaticRebuildOnHotPlugSwitchEnabled
        {
            get
            {
                return _isAutomaticRebuildOnHotPlugSwitchEnabled;
            }
            set
            {
                _isAutomaticRebuildOnHotPlugSwitchEnabled = value;
                OnPropertyChanged(nameof(IsAutomaticRebuildOnHotPlugSwitchEnabled));
            }
        }

        /// <summary>
        /// Gets is the notification status, returns a string according to the
        /// toast notification status.
        /// </summary>
        public string NotificationStatus
        {
            get
            {
                // Three outcomes: null gives the unknown text, false the off text, and true the on
                // text.
                if (IsNotificationsStatusEnabled.IsNull())
                {
                    return _resourceFetcher.Fetch(ResourceKeys.Unknown);
                }

                if (!IsNotificationsStatusEnabled.Value)
                {
                    return _resourceFetcher.Fetch(ResourceKeys.ToastOff);
                }

                return _resourceFetcher.Fetch(ResourceKeys.ToastOn);
            }
        }

        /// <summary>
        /// Gets or sets whether the information window is enabled.
        /// </summary>
        public bool? IsInformationWindowEnabled
        {
            get
            {
                return _settingsModel.CheckIfInfoWindowEnabled();
            }
            set
            {
                // A null value from the view is treated as false when passed to the model.
                _settingsModel.ChangeInfoWindowState(value == true);
                OnPropertyChanged(nameof(IsInformationWindowEnabled));
            }
        }

        /// <summary>
        /// Gets the OpenNotificationsSettings command.
        /// </summary>
        public ICommand OpenNotificationsSettings
        {
            get
            {
                // A new command is built on every read, so the view sees a fresh instance each
                // time it reads the property.
                return new RelayCommand(
                    (x) =>
                    {
                        _settingsModel.OpenNotificationsSettings();
                    },
                    null);
            }
        }

        /// <summary>
        /// Gets the command when VMD Remapping is clicked.
        /// </summary>
        public ICommand VMDRemappingCommand
        {
            get
            {
                return new RelayCommand(VMDRemap, CanVMDRemap);
            }
        }


        /// <summary>
        /// The datatemplate
        /// </summary>
        public string DataTemplateResourceName
        {
            get
            {
                return "SettingsViewTemplate";
            }
        }

        /// <summary>
        /// Returns current settings view as a string.
        /// </summary>
        /// <returns>Current settings view as a string.</returns>
        public override string ToString()
        {
            return _resourceFetcher.Fetch(ResourceKeys.Settings);
        }

        public void Dispose()
        {
            _settingsModel.SettingsStatusUpdated -= OnNotificationStatusChanged;
        }

        private void OnNotificationStatusChanged(object sender, object e)
        {
            OnPropertyChanged(nameof(NotificationStatus));
        }

        /// <summary>
        /// async void so it can be called from a property setter; exceptions from the model call
        /// are not observed by any caller.
        /// </summary>
        private async void SetAutomaticRebuildOnHotPlugStatus(bool? rebuildOnHotPlug)
        {
            // Disables the switch while the model call runs, so the user cannot start a second
            // change before the first completes.
            IsAutomaticRebuildOnHotPlugSwitchEnabled = false;
            // The view is notified whether or not the model reports success, so on failure the
            // switch goes back to the model's current value.
            await _settingsModel.SetAutomaticRebuildOnHotPlugStatus(rebuildOnHotPlug == true);
            OnPropertyChanged(nameof(IsAutomaticRebuildOnHotPlugEnabled));

            // Re-enabled whether or not the call succeeded.
            IsAutomaticRebuildOnHotPlugSwitchEnabled = true;
        }

        private bool CanVMDRemap()
        {
            // A null availability counts as not available, so the command stays disabled.
            return _settingsModel.IsVMDAvailable == true;
        }

        private void VMDRemap()
        {
            _contextSwitcher.SwitchContext(SettingsContextEnum.VMDRemappingSettingsContext, _settingsModel);
        }

        #endregion //Public Members
    }
}
