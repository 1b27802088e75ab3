/*
 * Shows a hybrid disk as its two member disks and, when present, its Optane volume. The
 * constructor builds these once from the model with the injected factories. A member that is null
 * gets a missing-disk view model in its slot. Only the name is read from the model again, on each
 * access. Dispose passes down to each disk view and to the volume when there is one.
 */
using System;
using System.Collections.Generic;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Components.HybridDisk;
using RstInterfaces.Components.Optane;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Components.HybridDisk
{
    /// <summary>
    /// A disk that holds a fast and a slow part: its two disks, a missing one shown as such, and
    /// its accelerated volume while the pair is accelerated.
    /// </summary>
    public class HybridDiskViewModel : NotifyPropertyChanged, IHybridDiskViewModel
    {
        private readonly IHybridDiskModel _model;
        private bool _isSelected;

        public HybridDiskViewModel(IResourceFetcher resourceFetcher, IHybridDiskModel model,
                                   Func<IOptaneControllerModel, IOptaneVolumeViewModel> optaneVolumeViewModelFunc,
                                   Func<IDiskModel, IDiskViewModel> diskViewModelFunc,
                                   Func<IDiskViewModel> missingDiskViewModelFunc)
        {
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            model.ThrowOnNull(nameof(model));
            _model = model;
            // There are always two entries, fast disk first and slow disk second, whether or not
            // each member exists.
            Disks = new List<IDiskViewModel>
            {
                model.FastDisk.IsNotNull() ? diskViewModelFunc(model.FastDisk) : missingDiskViewModelFunc(),
                model.SlowDisk.IsNotNull() ? diskViewModelFunc(model.SlowDisk) : missingDiskViewModelFunc()
            };
            // Without an Optane controller there is no volume, and Volume stays null.
            Volume = model.OptaneController.IsNotNull() ? optaneVolumeViewModelFunc(model.OptaneController) : null;
        }

        public string PropertiesTemplateResourcesName => "HybridDiskPropertiesDataTemplate";
        public string DataTemplateResourcesName => "HybridDiskDataTemplate";

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string Name => _model.Name;

        public List<IDiskViewModel> Disks { get; }

        public IOptaneVolumeViewModel Volume { get; }

        public override string ToString() => Name;

        public void Dispose()
        {
            Disks.ForEach(d => d.Dispose());
            // Null-conditional, because Volume is null for a pair with no controller.
            Volume?.Dispose();
        }
    }
}
