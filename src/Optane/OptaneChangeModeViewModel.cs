/*
 * Lets the user choose between the performance-enhanced and responsiveness-enhanced file cache
 * modes before Optane is enabled. The two nullable selection flags start from the selected disk
 * pair's recommended mode and decide whether Next is available. Next writes the chosen mode to the
 * shared model and then has the context switcher move to the enabling state. Back returns to idle
 * without touching the model.
 */
using System.Windows.Input;

using RST.Types;

using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Optane.Models;

using RstUtils;

namespace RstViewModels.Optane
{
    public class OptaneChangeModeViewModel : AbstractOptaneViewModel
    {
        private readonly IContextSwitcher<OptaneStatusEnum, IOptaneModel> _contextSwitcher;



        private const string _dataTemplateResourceName = "OptaneChangeModeView";

        private bool? _isPerformanceModeSelected;

        private bool? _isResponsivenessModeSelected;

        public OptaneChangeModeViewModel(IContextSwitcher<OptaneStatusEnum, IOptaneModel> contextSwitcher, IOptaneModel model)
            : base(model)
        {
            model.ThrowOnNull(nameof(model));
            contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
            _contextSwitcher = contextSwitcher;

            // With no selected disk pair, both comparisons see null, so both flags start false and
            // Next stays unavailable until the user picks a mode. Otherwise at most one flag
            // starts true.
            IsPerformanceModeSelected = model.SelectedDiskPair?.FileCacheModeRecommended == NgsaFileCacheModeEnum.PerformanceEnhanced;
            IsResponsivenessModeSelected = model.SelectedDiskPair?.FileCacheModeRecommended == NgsaFileCacheModeEnum.ResponsivenessEnhanced;
        }

        public override string DataTemplateResourceName => _dataTemplateResourceName;

        public bool? IsPerformanceModeSelected
        {
            get => _isPerformanceModeSelected;

            set
            {
                if (_isPerformanceModeSelected != value)
                {
                    _isPerformanceModeSelected = value;
                    OnPropertyChanged(nameof(IsPerformanceModeSelected));
                    // NextCommand builds a new command on each read, so announcing it makes a
                    // bound view fetch a fresh one whose CanNext sees the new selection.
                    OnPropertyChanged(nameof(NextCommand));
                }
            }
        }

        public bool? IsResponsivenessModeSelected
        {
            get => _isResponsivenessModeSelected;

            set
            {
                if (_isResponsivenessModeSelected != value)
                {
                    _isResponsivenessModeSelected = value;
                    OnPropertyChanged(nameof(IsResponsivenessModeSelected));
                    OnPropertyChanged(nameof(NextCommand));
                }
            }
        }

        public ICommand NextCommand => new RelayCommand(Next, CanNext);

        public ICommand BackCommand => new RelayCommand(Back);

        private void Next()
        {
            // Only true counts, so null and false both mean unselected. Performance is checked
            // first if both flags are true.
            if (_isPerformanceModeSelected == true)
            {
                Model.SetEnableMode(NgsaFileCacheModeEnum.PerformanceEnhanced);
            }
            else if (_isResponsivenessModeSelected == true)
            {
                Model.SetEnableMode(NgsaFileCacheModeEnum.ResponsivenessEnhanced);
            }

            _contextSwitcher.SwitchContext(OptaneStatusEnum.ENABLING, Model);
        }

        private bool CanNext() => _isPerformanceModeSelected == true || _isResponsivenessModeSelected == true;
        
        private void Back() => _contextSwitcher.SwitchContext(OptaneStatusEnum.IDLE, Model);
    }
}
