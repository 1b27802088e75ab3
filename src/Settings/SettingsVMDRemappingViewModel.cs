using RstInterfaces.Base;
using RstInterfaces.Settings;
using RstInterfaces.Utils;
using System;
using RstUtils;
using System.Windows.Input;

namespace RstViewModels.Settings
{
    /// <summary>
    /// ViewModel for the VMD Remapping page
    /// </summary>
    public class SettingsVMDRemappingViewModel: NotifyPropertyChanged, IContext
    {
        #region Private Members

        private ISettingsModel _settingsModel;
        private IResourceFetcher _resourceFetcher;
        private bool _isVMDCheckboxEnabled;
        private IContextSwitcher<SettingsContextEnum, ISettingsModel> _contextSwitcher;

        #endregion //Private Members

        #region Constructor

        /// <summary>
        /// Creates an instance of the <see cref="SettingsVMDRemappingViewModel"/> class
        /// </summary>
        /// <param name="settingsModel">A <see cref="ISettingsModel"/> associated with the current view</param>
        public SettingsVMDRemappingViewModel(IContextSwitcher<SettingsContextEnum, ISettingsModel> contextSwitcher, 
            ISettingsModel settingsModel,IResourceFetcher resourceFetcher)
        {
            _contextSwitcher = contextSwitcher;
            _settingsModel = settingsModel;
            _resourceFetcher = resourceFetcher;
            // The checkbox starts enabled and is disabled only while a remap change is running.
            IsVMDCheckboxEnabled = true;
        }

        #endregion //Constructor

        #region Public Members

        /// <summary>
        /// Gets the DataTemplateResourceName for this ViewModel
        /// </summary>
        public string DataTemplateResourceName
        {
            get
            {
                return "SettingsVMDRemappingTemplate";
            }
        }

        /// <summary>
        /// Gets the BackCommand for this ViewModel
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(Back, null);
            }
        }

        /// <summary>
        /// Gets the RestartCommand for this ViewModel
        /// </summary>
        public ICommand RestartCommand
        {
            get
            {
                return new RelayCommand(Restart,null);
            }
        }

        private void Restart()
        {
            // Restart is offered on this page because a scheduled remap takes effect only after a
            // reboot.
            _settingsModel.Reboot();
        }

        private void Back()
        {

            // Returns to the main settings page through the owning switcher rather than keeping a
            // reference to it.
            _contextSwitcher.SetDefaultContext();
        }

        /// <summary>
        /// Gets or sets the VMD checkbox state
        /// </summary>
        public bool IsVMDCheckboxEnabled 
        { 
            get
            {
                return _isVMDCheckboxEnabled;
            }
            set
            {
                _isVMDCheckboxEnabled = value;
                OnPropertyChanged(nameof(IsVMDCheckboxEnabled));
            } 
        }

        /// <summary>
        /// Gets or sets if the remapping is checked or not
        /// </summary>
        public bool? VMDRemappingChecked 
        { 
            get
            {
                return _settingsModel.IsVMDRemapScheduled;
            }
            set
            {
                // Acts only when the value really changes and neither the current nor the new
                // value is null, so an unknown state never triggers a remap action.
                if(_settingsModel.IsVMDRemapScheduled != value && _settingsModel.IsVMDRemapScheduled.IsNotNull() && value.IsNotNull())
                { 
                    PerformVMDAction(value);
                    // Raised straight away so the checkbox reflects the model again while the
                    // asynchronous action is still running.
                    OnPropertyChanged(nameof(VMDRemappingChecked));
                }
            }
        }

        /// <summary>
        /// async void so it can start from the setter; the checkbox is disabled while the call runs
        /// to stop a second toggle.
        /// </summary>
        private async void PerformVMDAction(bool? enableVMD)
        {
            IsVMDCheckboxEnabled = false;
            if (await _settingsModel.PerformVMDAction(enableVMD == true))
            {
                // Raised only on success; after a failure the earlier notification already shows
                // the model's unchanged value.
                OnPropertyChanged(nameof(VMDRemappingChecked));
            }

            IsVMDCheckboxEnabled = true;
        }
        #endregion //Public Members
    }
}
