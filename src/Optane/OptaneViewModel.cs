/*
 * Drives the acceleration tab. It maps each OptaneStatusEnum value to a newly built screen view
 * model, exposes that screen through SelectedContent, and hands itself to the screens that need to
 * move on (change mode, enable warning, disable confirmation). It subscribes to the model's
 * StatusChanged in the constructor and unsubscribes in Dispose. Each status the model reports,
 * except ENABLING and DISABLING, rebuilds the screen, and a status with no case leaves the current
 * screen in place.
 */
using System;
using System.Collections.Generic;

using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Optane.Models;
using RstInterfaces.Utils;
using RstInterfaces.ViewModels;

using RstUtils;

namespace RstViewModels.Optane
{
    /// <summary>
    /// The cache acceleration page: it shows the screen for the model's status and is the
    /// switcher its screens move through. It follows the model to each status that no screen
    /// opens itself: the completed ones and those a reboot brings.
    /// </summary>
    public class OptaneViewModel : AbstractTabViewModel, IOptaneViewModel, IContextSwitcher<OptaneStatusEnum, IOptaneModel>, IDisposable
    {
        private readonly IOptaneModel _model;
        private readonly IResourceFetcher _resourceFetcher;
        private readonly IToast _toast;
        /// <summary>
        /// These two factories are not null-checked; they are only handed to the checker screen
        /// shown for NOT_SUPPORTED.
        /// </summary>
        private readonly Func<IEnumerable<IControllerModel>> _controllersFunc;
        private readonly Func<IEnumerable<IOptaneStatus>> _optaneStatusFunc;
        private IContext _selectedContent;

        public OptaneViewModel(IOptaneModel model, IResourceFetcher resourceFetcher, IToast toast,
            Func<IEnumerable<IControllerModel>> controllersFunc, Func<IEnumerable<IOptaneStatus>> optaneStatusFunc)
        {
            model.ThrowOnNull(nameof(model));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            toast.ThrowOnNull(nameof(toast));
            _model = model;
            _resourceFetcher = resourceFetcher;
            _toast = toast;
            _controllersFunc = controllersFunc;
            _optaneStatusFunc = optaneStatusFunc;
            // Subscribing before choosing the first screen means a status change arriving after
            // construction is not missed.
            _model.StatusChanged += OnStatusChanged;
            SetDefaultContext();
        }

        public override string Title => "Acceleration";

        public string DataTemplateResourceName => "OptaneTemplate";

        /// <summary>
        /// The setter compares references, and SwitchContext always builds a new instance, so every
        /// switch notifies even when the status is repeated.
        /// </summary>
        public IContext SelectedContent
        {
            get => _selectedContent;
            private set
            {
                if (_selectedContent != value)
                {
                    _selectedContent = value;
                    OnPropertyChanged(nameof(SelectedContent));
                }
            }
        }

        public void SetDefaultContext()
        {
            // A model already in ENABLING opens on the Enable case, which is the progress screen,
            // rather than on the ENABLING case, which is the warning. Example: opening the tab in
            // the middle of an enable shows its progress.
            SwitchContext(_model.Status == OptaneStatusEnum.ENABLING ? OptaneStatusEnum.Enable : _model.Status, _model);
        }

        public void SwitchContext(OptaneStatusEnum context, IOptaneModel model)
        {
            // Statuses without a case leave SelectedContent untouched.
            switch (context)
            {
                case OptaneStatusEnum.NOT_SUPPORTED:
                    SelectedContent = new OptaneCheckerViewModel(model, _resourceFetcher, _controllersFunc, _optaneStatusFunc);
                    break;
                case OptaneStatusEnum.IDLE:
                    SelectedContent = new OptaneChangeModeViewModel(this, model);
                    break;
                case OptaneStatusEnum.ENABLING:
                    SelectedContent = new OptaneEnableWarningViewModel(this, model);
                    break;
                case OptaneStatusEnum.Enable:
                    SelectedContent = new OptaneProgressViewModel(model, ResourceKeys.OptaneEnablingProcess, true, _resourceFetcher);
                    break;
                case OptaneStatusEnum.DISABLING:
                    SelectedContent = new OptaneProgressViewModel(model, ResourceKeys.OptaneDisablingProcess, true, _resourceFetcher);
                    break;
                case OptaneStatusEnum.ENABLE_COMPLETED:
                    SelectedContent = new OptaneCompletedViewModel(model, ResourceKeys.OptaneEnableCompletedHeader, ResourceKeys.OptaneEnableCompletedMessage, _resourceFetcher, _toast);
                    break;
                case OptaneStatusEnum.DISABLE_COMPLETED:
                    SelectedContent = new OptaneCompletedViewModel(model, ResourceKeys.OptaneDisableCompletedHeader, ResourceKeys.OptaneDisableCompletedMessage, _resourceFetcher, _toast);
                    break;
                case OptaneStatusEnum.ENABLED:
                    SelectedContent = new OptaneDisableConfirmationViewModel(model, ResourceKeys.OptaneDisableConfirmationHeader, ResourceKeys.OptaneDisableConfirmationMessage, _resourceFetcher, this);
                    break;
            }
        }

        public void Dispose()
        {
            // Without this, the model's event keeps a reference to this view model and goes on
            // switching its screens after the tab is gone.
            _model.StatusChanged -= OnStatusChanged;
        }

        public override string ToString() => Title;

        /// <summary>
        /// The running statuses are opened by the screens that start them.
        /// </summary>
        private void OnStatusChanged(object sender, IOptaneStatusChangedEventArgs e)
        {
            // A DISABLING reported here does not switch to the progress screen; only a screen that
            // calls SwitchContext itself shows it.
            if (e.Status != OptaneStatusEnum.ENABLING && e.Status != OptaneStatusEnum.DISABLING)
            {
                SwitchContext(e.Status, _model);
            }
        }
    }
}
