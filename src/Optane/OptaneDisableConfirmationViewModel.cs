/*
 * Asks the user to confirm disabling Optane, with header and message text fetched from
 * caller-given resource keys. For a hybrid disk, disabling is allowed at once; otherwise it is
 * allowed only after the user ticks a last-disable checkbox. Confirming moves to the disabling
 * state and calls the model, while cancelling restores the default context.
 */
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Exceptions;
using RstInterfaces.Optane.Models;
using RstInterfaces.Utils;

using RstUtils;

namespace RstViewModels.Optane
{
    public class OptaneDisableConfirmationViewModel : AbstractOptaneViewModel
    {


        private IContextSwitcher<OptaneStatusEnum, IOptaneModel> _contextSwitcher;

        private IDiskActions _diskActions;

        private bool? _lastDisableChecked;

        public OptaneDisableConfirmationViewModel(IOptaneModel model, ResourceKeys confirmHeaderKey, ResourceKeys confirmMessageKey, IResourceFetcher resourceFetcher, IContextSwitcher<OptaneStatusEnum, IOptaneModel> contextSwitcher)
            : base(model)
        {
            ShouldSwitch = false;
            _contextSwitcher = contextSwitcher;

            DisableCommand = new RelayCommand(DisableOptane);
            CancelCommand = new RelayCommand(contextSwitcher.SetDefaultContext);

            ConfirmationHeader = resourceFetcher.Fetch(confirmHeaderKey);
            ConfirmationMessage = resourceFetcher.Fetch(confirmMessageKey);

            _lastDisableChecked = false;
        }

        public RelayCommand DisableCommand { get; }

        public RelayCommand CancelCommand { get; }

        public string ConfirmationHeader { get; }

        public string ConfirmationMessage { get; }

        public bool ShouldSwitch { get; set; }

        public bool IsHybrid => Model.HybridDiskModel.IsNotNull();

        public bool? IsLastDisableChecked
        {
            get => _lastDisableChecked;
            set
            {
                if (_lastDisableChecked != value)
                {
                    _lastDisableChecked = value;
                    // An empty property name signals that all properties changed, so bindings
                    // re-read CanDisable, which depends on this flag.
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        public bool CanDisable => IsHybrid || IsLastDisableChecked == true;

        public override string DataTemplateResourceName => "OptaneDisableConfirmationView";

        private async void DisableOptane()
        {
            // The context switches to disabling before the model is called. If the call throws an
            // HsaExceptionBase, the view falls back to the default context; other exceptions are
            // not caught here.
            _contextSwitcher.SwitchContext(OptaneStatusEnum.DISABLING, Model);
            try
            {
                Model.DisableOptane(ShouldSwitch);
            }
            catch (HsaExceptionBase)
            {
                _contextSwitcher.SetDefaultContext();
            }
        }
    }
}
