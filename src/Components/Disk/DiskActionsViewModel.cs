/*
 * Decides which disk actions a view may show, and opens the screen of a chosen action. Both
 * visibility flags are computed on each read from the action support flags and the current model.
 * The command passes its parameter, converted to a disk context, to the switcher along with this
 * disk's model.
 */
using System.Windows.Input;
using Autofac.Features.AttributeFilters;
using RST.Types;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Verifiers;
using RstUtils;

namespace RstViewModels.Components.Disk
{
    /// <summary>
    /// The actions a disk offers: mark as spare while the spare-disk verifier accepts it, and
    /// clear the metadata of a spare disk. Each opens its screen through the switcher.
    /// </summary>
    public class DiskActionsViewModel : NotifyPropertyChanged, IDiskActionsViewModel
    {
        private readonly IDiskModel _model;
        private readonly IDiskActions _diskActions;
        private readonly IContextSwitcher<DiskContextEnum, IDiskModel> _contextSwitcher;
        private readonly IVerifier<IDiskModel> _spareDiskVerifier;

        public DiskActionsViewModel(IDiskModel model, IDiskActions diskActions, IContextSwitcher<DiskContextEnum, IDiskModel> contextSwitcher,
            [KeyFilter(VerifiersEnum.SpareDiskVerifier)] IVerifier<IDiskModel> spareDiskVerifier)
        {
            model.ThrowOnNull(nameof(model));
            diskActions.ThrowOnNull(nameof(diskActions));
            contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
            spareDiskVerifier.ThrowOnNull(nameof(spareDiskVerifier));
            _model = model;
            _diskActions = diskActions;
            _contextSwitcher = contextSwitcher;
            _spareDiskVerifier = spareDiskVerifier;
        }

        /// <summary>
        /// A new command is made on each read; its parameter names the screen to open.
        /// </summary>
        public ICommand SwitchToViewCommand => new RelayCommand(x => SwitchToView(x));

        /// <summary>
        /// Needs both support for marking spares and the spare-disk verifier's acceptance of this
        /// disk.
        /// </summary>
        public bool IsMarkAsSpareVisible => _diskActions.MarkAsSpare.IsSupported && _spareDiskVerifier.Validate(_model);

        /// <summary>
        /// Only a disk whose usage is already Spare offers clearing its metadata.
        /// </summary>
        public bool IsClearMetadataVisible => _diskActions.ClearMetadata.IsSupported && _model.Usage == DiskUsageEnum.Spare;

        private void SwitchToView(object contextObj)
        {
            // A parameter that does not convert to a disk context is ignored, and no screen opens.
            if (contextObj.TryToEnum(out DiskContextEnum context))
            {
                _contextSwitcher.SwitchContext(context, _model);
            }
        }
    }
}
