/*
 * Presents one storage array for display. The constructor copies display strings and counts from
 * the model, and gets the array's actions from the injected factory together with the given
 * context switcher. The model's Updated event re-runs the same copy, so the display values change
 * only when the model raises it. Dispose detaches that handler; until then the model keeps a
 * reference to this view model.
 */
using System;
using System.Linq;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Array;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Components.Array
{
    /// <summary>
    /// One array of the storage overview: its properties, refreshed on Updated, and its actions.
    /// </summary>
    public class ArrayViewModel : NotifyPropertyChanged, IArrayViewModel, IDisposable
    {
        private const string _propertiesTemplateResourceName = "ArrayPropertiesDataTemplate";
        private const string _dataTemplateResourceName = "ArrayDataTemplate";

        private readonly IArrayModel _model;
        private readonly IResourceFetcher _resourceFetcher;
        private bool _isSelected;

        public ArrayViewModel(IArrayModel model, IArrayContextSwitcher contextSwitcher,
                              Func<IArrayModel, IContextSwitcher<ArrayContextEnum, IArrayModel>, IArrayActionsViewModel> actionsFunc,
                              IResourceFetcher resourceFetcher)
        {
            model.ThrowOnNull(nameof(model));
            contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
            actionsFunc.ThrowOnNull(nameof(actionsFunc));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            _model = model;
            _resourceFetcher = resourceFetcher;
            // Subscribing before the first copy means any update raised from here on refreshes the
            // values; the handler stays attached until Dispose.
            _model.Updated += OnModelUpdate;
            Actions = actionsFunc(model, contextSwitcher);
            SetProperties();
        }

        public string PropertiesTemplateResourcesName => _propertiesTemplateResourceName;
        public string DataTemplateResourcesName => _dataTemplateResourceName;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The change is raised only when the value differs, so setting the same selection
                // twice sends no notification.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public IArrayActionsViewModel Actions { get; }
        public string Name { get; private set; }
        public string DiskType { get; private set; }
        public string Size { get; private set; }
        public string AvailableSpace { get; private set; }
        public int DiskCount { get; private set; }
        public int VolumeCount { get; private set; }

        public override string ToString() => Name;

        public void Dispose()
        {
            _model.Updated -= OnModelUpdate;
        }

        private void OnModelUpdate(object sender, EventArgs e)
        {
            SetProperties();
        }

        private void SetProperties()
        {
            Name = _model.Name;
            DiskType = _resourceFetcher.GetEnumString(_model.DiskType);
            Size = _model.TotalSize.Format();
            AvailableSpace = _model.FreeSize.Format();
            // The disk and volume counts enumerate the model's sequences again on every update.
            DiskCount = _model.Disks.Count();
            VolumeCount = _model.Volumes.Count();
            // An empty property name is the INotifyPropertyChanged convention for all properties
            // at once; all six values were just replaced.
            OnPropertyChanged(string.Empty);
        }
    }
}
