/*
 * Decides whether to show a note that the pinning feature was removed, by checking the persistent
 * events of the first system info model. It also decides whether to show a re-enable hint, by
 * running a keyed verifier on the first Optane controller. Both checks run again on each property
 * read, because the models come from factory functions. When the dialog closes, a reset of the
 * persistent event is requested, and the outcome is only logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using NLog;
using RST.Types;
using RstInterfaces.Components;
using RstInterfaces.Informations;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Verifiers;
using RstUtils;
using RstUtils.Verifiers;
using System.Collections.Generic;

namespace RstViewModels.Informations.Notes
{
    public class PinningFeatureRemovedNote : NotifyPropertyChanged, INoteViewModel, IInformationCloseHandler
    {
        #region fields

        private const string _dataTemplate = "PinningFeatureRemovedDataTemplate";

        private readonly ILogger _logger;
        private readonly Func<IEnumerable<IOptaneControllerModel>> _optaneControllersFunc;
        private readonly Func<IEnumerable<ISystemInfoModel>> _systemInfoFunc;
        private readonly ISystemActions _systemActions;
        private readonly IVerifier<IOptaneControllerModel> _reEnableVerifier;
        private readonly INotesPriorities _priorities;

        #endregion

        /// <summary>
        /// The verifier is picked by key through Autofac, so the container supplies the one
        /// registered under IsOptaneSupportedInDisk.
        /// </summary>
        public PinningFeatureRemovedNote(ILogger logger,
            Func<IEnumerable<IOptaneControllerModel>> optaneControllersFunc,
            Func<IEnumerable<ISystemInfoModel>> systemInfoFunc,
            ISystemActions systemActions, 
            [KeyFilter(VerifiersEnum.IsOptaneSupportedInDisk)] IVerifier<IOptaneControllerModel> reEnableVerifier,
            INotesPriorities priorities)
        {
            _logger = logger;
            _optaneControllersFunc = optaneControllersFunc;
            _systemInfoFunc = systemInfoFunc;
            _systemActions = systemActions;
            _reEnableVerifier = reEnableVerifier;
            _priorities = priorities;
        }

        /// <summary>
        /// Looked up on each read in the shared priorities table, keyed by this type.
        /// </summary>
        public uint Priority => _priorities.GetPriority<PinningFeatureRemovedNote>();

        public bool ShouldBeDisplayed => CheckShouldBeDisplayed();

        public string DataTemplateResourceName => _dataTemplate;

        public bool IsReEnableNoteVisible => CheckOptaneReEnable();

        /// <summary>
        /// Returns false when the factory returns null or no controller; otherwise the verifier's
        /// result on the first controller decides.
        /// </summary>
        private bool CheckOptaneReEnable()
        {
            var optaneControllerModel = _optaneControllersFunc()?.FirstOrDefault();
            return optaneControllerModel.IsNotNull() &&
                _reEnableVerifier.Validate(optaneControllerModel);
        }

        /// <summary>
        /// Only the first system info model is checked; a null model or a null event list gives
        /// false. Each call that returns true writes an info log line.
        /// </summary>
        public bool CheckShouldBeDisplayed()
        {
            var systemInfoModel = _systemInfoFunc().FirstOrDefault();
            if (systemInfoModel.IsNotNull() &&
                systemInfoModel.PersistentEvents.IsNotNull() &&
                systemInfoModel.PersistentEvents.Contains(PersistentEventsEnum.PinningFeatureRemoved))
            {
                _logger.Info("Pinning feature removed information decalred for display.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The reset result is logged either way; a false result is not turned into an exception.
        /// </summary>
        public async Task OnDialogClosingAsync()
        {
            if (await _systemActions.ResetPerisitentEventAction.InvokeAsyc(PersistentEventsEnum.PinningFeatureRemoved))
            {
                _logger.Info("PinningFeatureRemoved event successfully reset in presistent events.");
            }
            else
            {
                _logger.Info("PinningFeatureRemoved event failed reset in presistent events.");
            }
        }
    }
}
