/*
 * Wraps a volume model as a selectable list item, building its properties and actions view models
 * through factory delegates and exposing template resource names for the view. The full
 * constructor checks the volume state once. In five in-progress states it starts model polling and
 * sets InProgress when polling reports running; in any other state it stops polling. The
 * single-argument constructor builds only Properties, leaving the model, Actions and InProgress
 * unset. Dispose disposes Properties only.
 */
using Types = RST.Types;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Volume;
using RstUtils;
using System;

namespace RstViewModels.Components.Volume
{
    public class VolumeViewModel : NotifyPropertyChanged, IVolumeViewModel
    {
        /// <summary>
        /// Both names are exposed through virtual properties, so a derived class can return other
        /// template names.
        /// </summary>
        private const string _propertiesTemplateResourceName = "VolumePropertiesDataTemplate2";
        private const string _dataTemplateResourceName = "VolumeDataTemplate";

        private bool _isSelected;
        private readonly IVolumeModel _model;

        public VolumeViewModel(Func<IVolumePropertiesViewModel> propertiesFunc)
        {
            propertiesFunc.ThrowOnNull(nameof(propertiesFunc));
            Properties = propertiesFunc();
            // The factory's result is checked as well, so a factory returning null throws here.
            Properties.ThrowOnNull(nameof(Properties));
        }

        public VolumeViewModel(IVolumeModel model, IContextSwitcher<VolumeContextEnum, IVolumeModel> contextSwitcher,
                               Func<IVolumeModel, IVolumePropertiesViewModel> propertiesFunc,
                               Func<IVolumeModel, IContextSwitcher<VolumeContextEnum, IVolumeModel>, IVolumeActionsViewModel> actionsFunc)
        {
            propertiesFunc.ThrowOnNull(nameof(propertiesFunc));
            actionsFunc.ThrowOnNull(nameof(actionsFunc));
            model.ThrowOnNull(nameof(model));
            contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
            _model = model;
            // SetInProgress runs only here; InProgress is not recomputed later in this class when
            // the volume state changes.
            SetInProgress();
            Properties = propertiesFunc(model);
            Properties.ThrowOnNull(nameof(Properties));
            Actions = actionsFunc(model, contextSwitcher);
            Actions.ThrowOnNull(nameof(Actions));
        }

        public virtual string PropertiesTemplateResourcesName => _propertiesTemplateResourceName;
        public virtual string DataTemplateResourcesName => _dataTemplateResourceName;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // notifies once.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public IVolumePropertiesViewModel Properties { get; private set; }
        public IVolumeActionsViewModel Actions { get; private set; }
        public bool InProgress { get; private set; }

        private void SetInProgress()
        {
            var volumeState = _model.State;
            if (volumeState == Types.VolumeStateEnum.VSTE_LOCK_AUTHORIZATION ||
                volumeState == Types.VolumeStateEnum.VSTE_INITIALIZED ||
                volumeState == Types.VolumeStateEnum.VSTE_REBUILDING ||
                volumeState == Types.VolumeStateEnum.VSTE_VERIFIED_REPAIR ||
                volumeState == Types.VolumeStateEnum.VSTE_MIGRATION)
            {
                // If polling does not report running after StartPolling, the method returns with
                // InProgress left at its default false.
                _model.StartPolling();
                if (_model.IsPollingRunning)
                {
                    InProgress = true;
                    return;
                }
            }
            else
            {
                _model.StopPolling();
                InProgress = false;
            }
        }

        public override string ToString() => _model.Name;

        public void Dispose()
        {
            // Only Properties is disposed, which unhooks its model subscription; Actions is not
            // disposed here.
            Properties.Dispose();
        }
    }
}
