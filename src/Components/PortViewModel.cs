/*
 * Wraps a port model as display text made of a location word, chosen by whether the port is
 * external, and the port number. Update can be called again with a new model, and it refreshes
 * every binding with one notice instead of one per property.
 */
using System;
using RstInterfaces.Components.Port;
using RstUtils;
using RstInterfaces.Utils;

namespace RstViewModels.Components
{
    public class PortViewModel : NotifyPropertyChanged, IPortViewModel
    {
        #region fields
        private const string _propertiesTemplateResourcesName = "PortPropertiesDataTemplate";
        private const string _dataTemplateResourcesName = "PortDataTemplate";

        private bool _isSelected;
        private string _portLocation;
        private string _portNumber;

        private IPortModel _model;
        private IResourceFetcher _resourceFetcher;
        #endregion

        #region ctor

        /// <exception cref="ArgumentNullException">
        /// <param name="model"/> should not be null.
        /// <param name="resourceFetcher"/> should not be null.
        /// </exception>
        public PortViewModel(IPortModel model, IResourceFetcher resourceFetcher)
        {

            // Both arguments are checked before use. The fetcher is stored before Update because
            // Update reads it.
            model.ThrowOnNull(nameof(model));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));

            _resourceFetcher = resourceFetcher;

            Update(model);
        }
        #endregion

        #region properties

        /// <summary>
        /// Only a real change raises a notice.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if(_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }


        public string PropertiesTemplateResourcesName => _propertiesTemplateResourcesName;
        public string  DataTemplateResourcesName => _dataTemplateResourcesName;

        /// <summary>
        /// These setters raise no notice themselves. Update covers them with its all-properties
        /// notice, so setting them from anywhere else does not refresh bindings.
        /// </summary>
        public string PortLocation
        {
            get => _portLocation;
            set
            {
                if(_portLocation != value)
                {
                    _portLocation = value;
                }
            }
        }

        public string PortNumber
        {
            get => _portNumber;
            set
            {
                if(_portNumber != value)
                {
                    _portNumber = value;
                }
            }
        }

        /// <summary>
        /// Example: an internal port at PHY address 3 gives the downstream text, the localized Port
        /// word and 3, separated by single spaces.
        /// </summary>
        public string Name => $"{PortLocation} {_resourceFetcher.Fetch(ResourceKeys.Port)} {PortNumber}"; 
        /// <summary>
        /// Same shape as Name, but the middle text is fixed and not localized, so it does not
        /// change with the UI language.
        /// </summary>
        public string AutomationId => $"{PortLocation} {"empty port"} {PortNumber}";
        #endregion

        public void Update(IPortModel model)
        {
            _model = model;

            PortLocation = _model.IsExternal ? _resourceFetcher.Fetch(ResourceKeys.UpstreamPort) : _resourceFetcher.Fetch(ResourceKeys.DownstreamPort);
            PortNumber =  _model.PhyAddressPort.ToString();

            // An empty property name tells listeners that all properties changed, which also
            // refreshes the computed Name and AutomationId.
            OnPropertyChanged(string.Empty);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
