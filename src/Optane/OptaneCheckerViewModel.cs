/*
 * Builds the list of failed prerequisite checks shown when Optane cannot be used, and rebuilds it
 * from scratch each time the model reports a status change. Messages and suggestions come from the
 * resource fetcher. The two supplied functions are called on each rebuild to inspect the current
 * statuses and controllers. When the model has no Optane status yet, one most-likely reason is
 * shown; otherwise one entry appears for each failed capability flag.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using RstInterfaces.Components;
using RstInterfaces.Optane.Models;
using RstInterfaces.Utils;

using RstUtils;

namespace RstViewModels.Optane
{
    public class OptaneCheckerViewModel : AbstractOptaneViewModel
    {

        private IResourceFetcher _resourceFetcher;

        /// <summary>
        /// Both functions are invoked on every rebuild rather than once, so each rebuild sees the
        /// controllers and statuses current at that moment.
        /// </summary>
        private System.Func<IEnumerable<IControllerModel>> _controllersFunc;

        private System.Func<IEnumerable<IOptaneStatus>> _optaneStatusFunc;

       

        

        

        /// <summary>
        /// Initializes a new instance of the <see cref="OptaneCheckerViewModel"/> class.
        /// </summary>
        /// <param name="model">An <see cref="IOptaneModel"/> <c>Model</c></param>
        public OptaneCheckerViewModel(IOptaneModel model, IResourceFetcher resourceFetcher, System.Func<IEnumerable<IControllerModel>> controllersFunc, System.Func<IEnumerable<IOptaneStatus>> optaneStatusFunc)
            : base(model)
        {
            _resourceFetcher = resourceFetcher;
            _controllersFunc = controllersFunc;
            _optaneStatusFunc = optaneStatusFunc;

            CheckViewModels = new ObservableCollection<CheckViewModel>();
            // Filling the list once before subscribing gives the view content immediately. The
            // handler never reads its arguments, so passing null here is harmless.
            ModelOnStatusChanged(this, null);
            Model.StatusChanged += ModelOnStatusChanged;
        }

        public ObservableCollection<CheckViewModel> CheckViewModels { get; }

        public override string DataTemplateResourceName => "OptaneCheckerView";

        

        private void ModelOnStatusChanged(object sender, IOptaneStatusChangedEventArgs optaneStatusChangedEventArgs)
        {
            // Clearing first makes the list reflect only the latest status. If every flag in the
            // else branch passes, the list ends up empty.
            CheckViewModels.Clear();

            // If the model has hit this point without checking for an optane status. 
            if (Model.OptaneStatus.IsNull())
            {
                // Disks with a VMD need remap before they can work with 
                // optane.
                if (_optaneStatusFunc().Any(s => s.RequiresVMDRemap))
                {
                    // This branch adds exactly one entry, chosen in priority order: a pending
                    // remap on any status comes first, then any controller in AHCI mode, and
                    // otherwise a generic controller failure that points to computer management.
                    // For example, if no status needs remap but one controller reports AHCI mode,
                    // only AHCI_CHECK_FAILED appears.
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.vmdCheckFailedMessage), 
                        _resourceFetcher.Fetch(ResourceKeys.vmdCheckFailedSuggestion), 
                        "VMD_CHECK_FAILED"));
                }

                // If a controller runs in AHCI mode
                else if (_controllersFunc().Any(x => x.IsAHCIMode == true))
                { 
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.driverCheckFailedMessage), 
                        _resourceFetcher.Fetch(ResourceKeys.driverCheckFailedSuggestion), 
                        "AHCI_CHECK_FAILED"));
                }

                // Last resort.
                else
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.controllerCheckFailedMessage),
                        _resourceFetcher.Fetch(ResourceKeys.computerManagementSuggestion),
                        "CONTROLLER_CHECK_FAILED"));
                }

            }

            else
            {
                // These checks are independent ifs, so several entries can appear together in this
                // fixed order. For example, a status failing both the CPU and OS checks yields
                // CPU_CHECK_FAILED followed by OS_CHECK_FAILED.
                if (!Model.OptaneStatus.IsSupported_CPU)
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.cpuCheckFailedMessage), _resourceFetcher.Fetch(ResourceKeys.cpuCheckFailedSuggestion), "CPU_CHECK_FAILED"));
                }

                if (!Model.OptaneStatus.IsSupported_OS)
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.osCheckFailedMessage), _resourceFetcher.Fetch(ResourceKeys.osCheckFailedSuggestion), "OS_CHECK_FAILED"));
                }

                if (!Model.OptaneStatus.IsSupported_PCH)
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.pchCheckFailedMessage), _resourceFetcher.Fetch(ResourceKeys.pchCheckFailedSuggestion), "PCH_CHECK_FAILED"));
                }

                if (!Model.OptaneStatus.IsSupported_PreOs)
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.preosCheckFailedMessage), _resourceFetcher.Fetch(ResourceKeys.preosCheckFailedSuggestion), "PREOS_CHECK_FAILED"));
                }

                if (!Model.OptaneStatus.HasSupported_DiskPairs)
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.diskpairCheckFailedMessage), _resourceFetcher.Fetch(ResourceKeys.diskpairCheckFailedSuggestion), "DISKPAIR_CHECK_FAILED"));
                }

                if (!Model.OptaneStatus.HasEnoughVolumeSlots)
                {
                    CheckViewModels.Add(new CheckViewModel(_resourceFetcher.Fetch(ResourceKeys.noVolumeSlotsStatusMessage), _resourceFetcher.Fetch(ResourceKeys.noVolumeSlotsStatusMessage), "VOLUME_COUNT_CHECK_FAILED"));
                }
            }
        }
    }
}
