/*
 * Exposes a toggle for the model's LPM setting, enabled only when some disk is an SSD on a SATA
 * controller. Flipping the toggle locks it and sends the new status to the model asynchronously.
 * It then unlocks the toggle and re-announces IsLPMOn so the view shows the model's actual state.
 */
using System.Collections.Generic;
using System.Linq;


using RST.Types;

using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Performance;

using RstUtils;

namespace RstViewModels.Performance
{
    public class PerformanceViewModel : NotifyPropertyChanged, IPerformanceViewModel, IContext
    {
        


        private const string _dataTemplate = "PerformanceTemplate";

        private IPerformanceModel _performanceModel;

        private bool _isLPMStatusSuccessfullyChanged;

        private bool _isLPMSwitchEnabled;

        public PerformanceViewModel(IPerformanceModel performanceModel, System.Func<IEnumerable<IDiskModel>> diskModelFunc)
        {
            _performanceModel = performanceModel;
            _isLPMStatusSuccessfullyChanged = false;

            diskModelFunc.ThrowOnNull(nameof(diskModelFunc));

            // The disk list is read only once, here, so later disk changes do not update whether
            // the switch is enabled.
            _isLPMSwitchEnabled = diskModelFunc().Any(d => d.Type == DiskTypeEnum.SSD
                && d.ControllerType == ControllerTypeEnum.SATA);
        }        

        public bool IsLPMOn
        {
            get => _performanceModel.IsLPMOn;
            set
            {
                // Locking the switch first stops another toggle while the model call is pending.
                IsLPMSwitchEnabled = false;
                SetLPMStatus(value);
            }
        }

        public bool IsLPMSwitchEnabled
        {
            get => _isLPMSwitchEnabled;
            set
            {
                _isLPMSwitchEnabled = value;
                OnPropertyChanged(nameof(IsLPMSwitchEnabled));
            }
        }

        public bool IsLPMStatusSuccessfullyChanged
        {
            get => _isLPMStatusSuccessfullyChanged;
            set
            {
                if (_isLPMStatusSuccessfullyChanged != value)
                {
                    _isLPMStatusSuccessfullyChanged = value;
                    OnPropertyChanged(nameof(IsLPMStatusSuccessfullyChanged));
                }
            }
        }

        public string DataTemplateResourceName => _dataTemplate;

        public override string ToString() => string.Empty;

        private async void SetLPMStatus(bool status)
        {
            if (await _performanceModel.SetLPMStatus(status))
            {
                IsLPMStatusSuccessfullyChanged = true;
            }

            // These lines run whether or not the call succeeded. Re-reading IsLPMOn makes the
            // toggle show the model's value, which may differ from the requested one when the call
            // returned false.
            IsLPMSwitchEnabled = true;
            OnPropertyChanged(nameof(IsLPMOn));
        }
    }
}
