/*
 * A note that is shown while the settings model reports VMD as available. Its command takes the
 * user to the single-adapter settings page and closes the information view.
 */
using System;
using System.Windows.Input;

using RstInterfaces.Base;
using RstInterfaces.Informations;
using RstInterfaces.Main;
using RstInterfaces.Settings;

using RstUtils;

namespace RstViewModels.Informations.Notes
{
    public class VMDRemappingNoteViewModel : NotifyPropertyChanged, INoteViewModel
    {
        #region fields

        private const string _dataTemplateResourceName = "VMDRemappingNoteDataTemplate";

        private readonly INotesPriorities _priorities;
        private readonly ISettingsModel _settingsModel;
        private readonly Func<IMainViewModel> _mainViewModelFunc;

        #endregion

        /// <exception cref="ArgumentNullException">
        /// Parameter <param name="mainViewModelFunc"> cannot be null.
        /// or
        /// Parameter <param name="settingsModel"> cannot be null.
        /// </exception>
        public VMDRemappingNoteViewModel(ISettingsModel settingsModel, Func<IMainViewModel> mainViewModelFunc, INotesPriorities priorities)
        {
            // All three arguments are checked before any of them is stored.
            priorities.ThrowOnNull(nameof(priorities));
            settingsModel.ThrowOnNull(nameof(settingsModel));
            mainViewModelFunc.ThrowOnNull(nameof(mainViewModelFunc));

            _priorities = priorities;
            _settingsModel = settingsModel;
            _mainViewModelFunc = mainViewModelFunc;
        }

        public uint Priority => _priorities.GetPriority<VMDRemappingNoteViewModel>();

        /// <summary>
        /// Nullable comparison: both null and false hide the note.
        /// </summary>
        public bool ShouldBeDisplayed =>
                                _settingsModel.IsVMDAvailable == true;

        public string DataTemplateResourceName => _dataTemplateResourceName;

        /// <summary>
        /// Each read builds a new command instance.
        /// </summary>
        public ICommand VMDRemappingCommand => new RelayCommand(VMDRemap);

        /// <summary>
        /// The main view model is resolved only when the command runs. The main context switches to
        /// Settings first, then the settings view switches to the single-adapter page with this
        /// settings model, and the information view is closed last.
        /// </summary>
        private void VMDRemap()
        {
            var main = _mainViewModelFunc();
            main.SwitchMainContext(MainContextEnum.Settings);
            main.SettingsMainViewModel.SwitchContext(SettingsContextEnum.SingleAdapter, _settingsModel);
            main.IsInformationViewOpened = false;
        }
    }
}
