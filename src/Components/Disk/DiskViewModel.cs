/*
 * Wraps one disk slot of the storage views in one of three shapes. The first is a missing disk,
 * built from only a resource fetcher. The second is a disk with properties, from an own or a
 * third-party model. The third is an own disk that also gets actions through a context switcher.
 * Each richer constructor chains to a simpler one, so the fetcher check and assignment always run
 * first. Properties and Actions are set once and stay null when the constructor used does not make
 * them.
 */
using System;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Components.Disk
{
    /// <summary>
    /// One disk of the storage overview, with its properties and, when it has a switcher, its
    /// actions. Built without a model it stands for a missing disk.
    /// </summary>
    public class DiskViewModel : NotifyPropertyChanged, IDiskViewModel
    {
        private const string _propertiesTemplateResourceName = "DiskPropertiesDataTemplate";
        private const string _dataTemplateResourceName = "DiskDataTemplate";

        private readonly IDiskModel _model;
        private readonly IResourceFetcher _resourceFetcher;
        private bool _isSelected;

        /// <summary>
        /// A missing disk: no model, no properties and no actions.
        /// </summary>
        public DiskViewModel(IResourceFetcher resourceFetcher)
        {
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            _resourceFetcher = resourceFetcher;
        }

        public DiskViewModel(IDiskModel model, Func<IDiskModel, IDiskPropertiesViewModel> propertiesFunc, IResourceFetcher resourceFetcher)
            : this(resourceFetcher)
        {
            model.ThrowOnNull(nameof(model));
            propertiesFunc.ThrowOnNull(nameof(propertiesFunc));
            _model = model;
            Properties = propertiesFunc(model);
        }

        /// <summary>
        /// Only the properties are kept; _model stays null, so GetModel returns null for a
        /// third-party disk.
        /// </summary>
        public DiskViewModel(IThirdPartyDiskModel model, Func<IThirdPartyDiskModel, IDiskPropertiesViewModel> propertiesFunc, IResourceFetcher resourceFetcher)
            : this(resourceFetcher)
        {
            model.ThrowOnNull(nameof(model));
            propertiesFunc.ThrowOnNull(nameof(propertiesFunc));
            Properties = propertiesFunc(model);
        }

        public DiskViewModel(IDiskModel model, IContextSwitcher<DiskContextEnum, IDiskModel> contextSwitcher,
                             Func<IDiskModel, IDiskPropertiesViewModel> propertiesFunc,
                             Func<IDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IDiskActionsViewModel> actionsFunc,
                             IResourceFetcher resourceFetcher)
            : this(model, propertiesFunc, resourceFetcher)
        {
            contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
            actionsFunc.ThrowOnNull(nameof(actionsFunc));
            Actions = actionsFunc(model, contextSwitcher);
        }

        public virtual string PropertiesTemplateResourcesName => _propertiesTemplateResourceName;
        public virtual string DataTemplateResourcesName => _dataTemplateResourceName;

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

        /// <summary>
        /// True whenever Properties is null, as the resource-only constructor leaves it, and as a
        /// factory returning null would too.
        /// </summary>
        public bool IsMissing => Properties.IsNull();

        public IDiskPropertiesViewModel Properties { get; }

        public IDiskActionsViewModel Actions { get; }

        public IDiskModel GetModel() => _model;

        /// <summary>
        /// A missing disk has no name, so its text is the missing-disk resource; otherwise it is
        /// the name from the properties.
        /// </summary>
        public override string ToString() => IsMissing ? _resourceFetcher.Fetch(ResourceKeys.MissingDisk) : Properties.Name;

        /// <summary>
        /// Disposes the properties when they are disposable, which detaches their model handler; a
        /// missing disk has none, and the null-conditional call skips it.
        /// </summary>
        public void Dispose()
        {
            (Properties as IDisposable)?.Dispose();
        }
    }
}
