/*
 * Shows the header and message for a finished Optane enable or disable, fetched from resource keys
 * given by the caller, and offers a reboot. On construction it sends an informational toast chosen
 * by the model's status. Reboot disables the reset control and then asks the model to reboot.
 */
using RstInterfaces.Components;
using RstInterfaces.Optane.Models;
using RstInterfaces.Utils;

using RstUtils;

namespace RstViewModels.Optane
{
    public class OptaneCompletedViewModel : AbstractOptaneViewModel
    {
        private readonly IToast _toast;

        private readonly IResourceFetcher _resourceFetcher;

        private readonly IOptaneModel _model;

        private bool _isResetEnabled;

        public OptaneCompletedViewModel(IOptaneModel model, ResourceKeys completedHeaderKey, ResourceKeys completedMessageKey, IResourceFetcher resourceFetcher, IToast toast)
            : base(model)
        {
            IsResetEnabled = false;
            _model = model;
            _toast = toast;
            _resourceFetcher = resourceFetcher;

            RebootCommand = new RelayCommand(Reboot);

            CompletedHeader = resourceFetcher.Fetch(completedHeaderKey);
            CompletedMessage = resourceFetcher.Fetch(completedMessageKey);

            IsResetEnabled = true;

            // Only the two completed statuses raise a toast. Any other status passes through the
            // switch silently, and the view model is still built normally.
            switch (model.Status)
            {
                case OptaneStatusEnum.DISABLE_COMPLETED:
                    _toast.SendInfo(resourceFetcher.Fetch(ResourceKeys.successfullyEnabledOptaneCaption), resourceFetcher.Fetch(ResourceKeys.successfullyDisabledOptaneMessage));
                    break;

                case OptaneStatusEnum.ENABLE_COMPLETED:
                    _toast.SendInfo(resourceFetcher.Fetch(ResourceKeys.successfullyEnabledOptaneCaption), resourceFetcher.Fetch(ResourceKeys.successfullyEnabledOptaneMessage));
                    break;
            }
        }
        
        public RelayCommand RebootCommand { get; }

        public string CompletedHeader { get; }

        public string CompletedMessage { get; }

        public bool IsResetEnabled
        {
            get => _isResetEnabled;
            set
            {
                _isResetEnabled = value;
                OnPropertyChanged(nameof(IsResetEnabled));
            }
        }
        
        public override string DataTemplateResourceName => "OptaneCompletedView";

        private void Reboot()
        {
            // Turning the control off before calling the model keeps a bound button from sending a
            // second reboot request.
            IsResetEnabled = false;
            Model.Reboot();
        }
    }
}
