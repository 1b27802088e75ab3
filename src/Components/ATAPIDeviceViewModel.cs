using RstInterfaces.Components;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Components
{
    /// <summary>
    /// An optical or other ATAPI device: its model and port.
    /// </summary>
    public class ATAPIDeviceViewModel : NotifyPropertyChanged, IATAPIDeviceViewModel
    {
        private readonly IATAPIDeviceModel _model;
        private readonly IResourceFetcher _resourceFetcher;
        private bool _isSelected;

        public ATAPIDeviceViewModel(IATAPIDeviceModel model, IResourceFetcher resourceFetcher)
        {
            model.ThrowOnNull(nameof(model));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            _model = model;
            _resourceFetcher = resourceFetcher;
        }

        public string PropertiesTemplateResourcesName => "ATAPIDevicePropertiesDataTemplate";
        public string DataTemplateResourcesName => "ATAPIDeviceDataTemplate";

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

        public string Model => _model.Model;

        public string Port => $"{_resourceFetcher.Fetch(ResourceKeys.Port)} {_model.Port}";

        public override string ToString() => Model;
    }
}
