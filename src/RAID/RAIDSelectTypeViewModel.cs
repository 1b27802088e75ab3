/*
 * Runs the first RAID step, where the user picks a bus type, a RAID level and a volume name. The
 * constructor builds the selection model from the config, creates four level entries and enables
 * each one against the model, builds a checkable entry for each available bus, and pre-selects the
 * model's current level and bus where they are enabled. Changing the bus writes it to the model,
 * recomputes which levels are enabled, and may move the selection to the first enabled level. Next
 * requires a checked bus, a selected level and a valid name, then passes the model's updated
 * config to the config context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RST.Types;
using RstInterfaces.Base;
using RstInterfaces.RAID;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstUtils;
using RstUtils.Verifiers;
using RstViewModels.Common;
using System.Windows.Input;
using Autofac.Features.AttributeFilters;

namespace RstViewModels.RAID
{
    public class RAIDSelectTypeViewModel : NotifyPropertyChanged, IRAIDContext
    {
        #region Members
        private const string _dataTemplateResourceName = "RAIDSelectTypeTemplate";
        private bool _isSelectedRaidInfoVisible;

        private IContextSwitcher<RAIDContextEnum, IRAIDDataModel> _contextSwitcher;
        /// <summary>
        /// Autofac's KeyFilter attribute makes the container inject the verifier registered under
        /// the VolumeNameVerifier key.
        /// </summary>
        private IVerifier<string> _nameVerifier;
        private IRAIDSelectionModel _selectionModel;
        private RAIDInfoViewModel _selectedRaidInfo;
        private IResourceFetcher _resourceFetcher;
        #endregion

        #region Ctors
        public RAIDSelectTypeViewModel(
            IContextSwitcher<RAIDContextEnum, IRAIDDataModel> switcher,
            IRAIDDataModel config,
            Func<IRAIDDataModel, IRAIDSelectionModel> modelCreationFunc,
            [KeyFilter(VerifiersEnum.VolumeNameVerifier)] IVerifier<string> nameVerifier,
            IResourceFetcher resourceFetcher)
        {
            _selectionModel = modelCreationFunc(config);
            _nameVerifier = nameVerifier;
            _isSelectedRaidInfoVisible = false;
            _contextSwitcher = switcher;
            _resourceFetcher = resourceFetcher;
            // Levels are initialized before buses, so the first SetRaidSupport call sees whatever
            // bus the model already holds.
            InitRaidLevels();
            InitBusTypes();
            // The value equals the model's own name, so the setter's guard skips validation and
            // notifications here; the name is first verified only when the user changes it.
            VolumeName = _selectionModel.VolumeName;
          
        }
        #endregion

        #region IRAIDContext Members
        public RAIDContextEnum Context => RAIDContextEnum.SelectContext;
        public string DataTemplateResourceName => _dataTemplateResourceName;
        #endregion

        #region Commands

        public string VolumeName
        {
            get
            {
                return _selectionModel.VolumeName;
            }
            set
            {
                // The name is stored, then validated so NameVerifier.HasError is current for
                // CanNext, and only then is NextCommand re-announced.
                if (_selectionModel.VolumeName != value)
                {
                    _selectionModel.VolumeName = value;
                    _nameVerifier.Validate(_selectionModel.VolumeName);
                    OnPropertyChanged("NextCommand");
                    OnPropertyChanged("VolumeName");
                }
            }
        }

        public bool IsSelectedRaidInfoVisible
        {
            get
            {
                return _isSelectedRaidInfoVisible;
            }
            set
            {
                if (_isSelectedRaidInfoVisible != value)
                {
                    _isSelectedRaidInfoVisible = value;
                    OnPropertyChanged("IsSelectedRaidInfoVisible");
                }
            }
        }

        /// <summary>
        /// A fresh command is created on each get; raising PropertyChanged for "NextCommand" makes
        /// bindings pick up a new one and re-check CanNext.
        /// </summary>
        public ICommand NextCommand => new RelayCommand(Next, CanNext);

        /// <summary>
        /// The "as" cast turns a parameter of any other type into null.
        /// </summary>
        public ICommand RaidSelectedCommand => new RelayCommand(x=> RaidSelectedChanged(x as RAIDInfoViewModel));

        public ICommand BusSelectedCommand => new RelayCommand(x => BusSelectedChange(x as CheckableViewModel<DiskTypeEnum>));

        public IVerifier<string> NameVerifier => _nameVerifier;

        public List<CheckableViewModel<DiskTypeEnum>> BusTypes { get; private set; }
        public List<RAIDInfoViewModel> AvailableRaids { get; private set; }

        public RAIDInfoViewModel SelectedRaidInfo
        {
            get
            {
                return _selectedRaidInfo;
            }
            set
            {
                if(_selectedRaidInfo != value)
                {
                    _selectedRaidInfo = value;
                    // The info panel is visible exactly when a level is selected.
                    IsSelectedRaidInfoVisible = _selectedRaidInfo != null;
                    OnPropertyChanged("SelectedRaidInfo");
                }
            }
        }
        #endregion 

        #region Methods
        private void OnControllerUpdate(object sender, EventArgs e)
        {
            _contextSwitcher.SetDefaultContext();
        }

        private void InitRaidLevels()
        {
            var supportedRaids = _selectionModel.SupportedRaidLevels;

            AvailableRaids = new List<RAIDInfoViewModel> {
                new RAIDInfoViewModel(RaidLevelEnum.Raid0, _resourceFetcher),
                new RAIDInfoViewModel(RaidLevelEnum.Raid1, _resourceFetcher),
                new RAIDInfoViewModel(RaidLevelEnum.Raid10, _resourceFetcher),
                new RAIDInfoViewModel(RaidLevelEnum.Raid5, _resourceFetcher)
            };

            SetRaidSupport(supportedRaids);

            SetInitialRaidLevel();
        }

        private void InitBusTypes()
        {
            var supportedTypes = _selectionModel.AvailableBuses;

            BusTypes = new List<CheckableViewModel<DiskTypeEnum>>();
           
            foreach (var item in supportedTypes)
            {
                BusTypes.Add(new CheckableViewModel<DiskTypeEnum>(item)
                {
                    IsEnabled = _selectionModel.IsBusSupported(item)
                });
            }

            SetInitialBusTypeValue(_selectionModel.BusType);
        }

        private void SetRaidSupport(IEnumerable<RaidLevelEnum> supportedRaids)
        {
            foreach (var item in AvailableRaids)
            {
                // A level is enabled only if it appears in the supported list and the model's
                // IsRaidEnable also accepts it; every other entry is disabled.
                if (supportedRaids.Contains(item.RaidLevel))
                {
                    if(_selectionModel.IsRaidEnable(item.RaidLevel))
                    {
                        item.IsEnabled = true;
                    }
                    else
                    {
                        item.IsEnabled = false;
                    }
                }
                else
                {
                    item.IsEnabled = false;
                }
            }
        }

        private void SetInitialRaidLevel()
        {
            // The model's level is pre-selected only if its entry is enabled; otherwise
            // SelectedRaidInfo stays null and the info panel stays hidden.
            SelectedRaidInfo = AvailableRaids.Where(x => x.RaidLevel == _selectionModel.SelectedRaidLevel && x.IsEnabled).FirstOrDefault();
            if (SelectedRaidInfo != null)
            {
                SelectedRaidInfo.IsSelected = true;
            }
        }


        private void SetInitialBusTypeValue(DiskTypeEnum busType)
        {
            // The first enabled bus is the fallback when the model's bus is absent or disabled. If
            // no bus is enabled, nothing is checked and CanNext stays false.
            var defaultValue = BusTypes.Where(x => x.IsEnabled).FirstOrDefault();
            var initialValue = BusTypes.Where(x => x.Content == busType && x.IsEnabled).FirstOrDefault();
            if (initialValue != null)
            {
                initialValue.IsChecked = true;
            }
            else if(defaultValue != null)
            {
                defaultValue.IsChecked = true;
            }
        }

        private void BusSelectedChange(CheckableViewModel<DiskTypeEnum> busType)
        {
            // The bus is written to the model before SupportedRaidLevels is read again, so the
            // enabled flags are recomputed after the change.
            _selectionModel.BusType = busType.Content;
            SetRaidSupport(_selectionModel.SupportedRaidLevels);

            // Example: Raid5 is selected and the new bus disables it. Raid5 is deselected and the
            // first enabled entry in list order (Raid0, Raid1, Raid10, Raid5) becomes selected. If
            // none is enabled, the selection and the model's level both become null.
            var defaultRaid = AvailableRaids.FirstOrDefault(x => x.IsEnabled);
            if (SelectedRaidInfo != null && SelectedRaidInfo.IsEnabled == false)
            {
                SelectedRaidInfo.IsSelected = false;
                SelectedRaidInfo = defaultRaid;
            }
            else if (SelectedRaidInfo == null)
            {
                SelectedRaidInfo = defaultRaid;
            }
            
            if (SelectedRaidInfo != null)
            {
                SelectedRaidInfo.IsSelected = true;
            }
            _selectionModel.SelectedRaidLevel = SelectedRaidInfo?.RaidLevel;
            // An empty property name signals, by the INotifyPropertyChanged convention, that every
            // property may have changed, so all command bindings refresh.
            OnPropertyChanged(string.Empty);
        }

        private void RaidSelectedChanged(RAIDInfoViewModel raidInfo)
        {
            // Only the reference and the model's level are updated here; the entries' IsSelected
            // flags are not changed.
            SelectedRaidInfo = raidInfo;
            _selectionModel.SelectedRaidLevel = SelectedRaidInfo.RaidLevel;
            OnPropertyChanged(string.Empty);
        }

        private bool CanNext()
        {
            // Only an explicit true counts as checked.
            var isBusTypeSelected = BusTypes.Any(x => x.IsChecked == true);
            var isRaidSelected = SelectedRaidInfo != null;

            return isBusTypeSelected && isRaidSelected && NameVerifier.HasError == false;
        }

        private void Next()
        {
            // Relies on CanNext having ensured that a bus is checked; FirstOrDefault would
            // otherwise return null before Content is read.
            var busType = BusTypes.Where(x => x.IsChecked == true).FirstOrDefault().Content;
            _selectionModel.BusType = busType;
            // UpdateConfig produces the data model that the config context receives.
            var model = _selectionModel.UpdateConfig();
            _contextSwitcher.SwitchContext(RAIDContextEnum.ConfigContext, model);
        }
        #endregion
    }
}
