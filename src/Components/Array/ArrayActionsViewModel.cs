using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RST.Types;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Array;
using RstUtils;

namespace RstViewModels.Components.Array
{
    /// <summary>
    /// The actions an array offers: add a disk while a free disk of its type is present, and add
    /// a volume while the array has free space and fewer than two volumes.
    /// </summary>
    public class ArrayActionsViewModel : NotifyPropertyChanged, IArrayActionsViewModel
    {
        public const int MaxVolumesPerArray = 2;

        private readonly IArrayModel _model;
        private readonly IArrayActions _arrayActions;
        private readonly IContextSwitcher<ArrayContextEnum, IArrayModel> _contextSwitcher;
        private readonly IEnumerable<IDiskModel> _diskModels;

        public ArrayActionsViewModel(IArrayModel model, IArrayActions arrayActions,
                                     IContextSwitcher<ArrayContextEnum, IArrayModel> contextSwitcher, IEnumerable<IDiskModel> diskModels)
        {
            model.ThrowOnNull(nameof(model));
            arrayActions.ThrowOnNull(nameof(arrayActions));
            contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
            diskModels.ThrowOnNull(nameof(diskModels));
            _model = model;
            _arrayActions = arrayActions;
            _contextSwitcher = contextSwitcher;
            _diskModels = diskModels;
        }

        public ICommand SwitchToViewCommand => new RelayCommand(x => SwitchToView(x));

        public bool IsAddDiskVisible => _arrayActions.AddDiskAction.IsSupported && _diskModels.Any(d => CanBeAdded(_model, d));

        public bool IsAddVolumeVisible => _arrayActions.AddVolumeAction.IsSupported
            && _model.FreeSize > 0 && _model.Volumes.Count() < MaxVolumesPerArray;

        /// <summary>
        /// A disk may join an array when it is free, not the system disk, and of the array's type.
        /// </summary>
        public static bool CanBeAdded(IArrayModel array, IDiskModel disk)
            => disk.Usage == DiskUsageEnum.Free && !disk.IsSystemDisk && disk.Type == array.DiskType;

        private void SwitchToView(object contextObj)
        {
            if (contextObj.TryToEnum(out ArrayContextEnum context))
            {
                _contextSwitcher.SwitchContext(context, _model);
            }
        }
    }
}
