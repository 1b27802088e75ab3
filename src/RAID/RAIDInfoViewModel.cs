/*
 * Holds the display data for one RAID level choice: localized short and long descriptions plus
 * three 0 to 100 ratings for performance, protection and capacity. All of these are fixed at
 * construction by a switch on the level. Selection and enabled state start false, are set by the
 * owning screen, and raise change notifications only when their value changes.
 */
using RST.Types;
using RstInterfaces.Utils;
using RstInterfaces.ViewModels;
using RstUtils;

namespace RstViewModels.RAID
{
    public class RAIDInfoViewModel : NotifyPropertyChanged
    {
 private readonly IResourceFetcher _resourceFetcher;
        private bool _isEnabled;
        private bool _isSelected;

        public RAIDInfoViewModel(RaidLevelEnum raidLevel, IResourceFetcher resourceFetcher)
        {
            RaidLevel = raidLevel;
            // Must be assigned before BuildRaidDescription, which fetches every string through it.
            _resourceFetcher = resourceFetcher;
            BuildRaidDescription(raidLevel);
            // The backing fields already default to false, so these setters hit their equality
            // guard and raise no notifications.
            IsSelected = false;
            IsEnabled = false;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }

            }
        }

        public string ShortDescription
        {
            get; private set;
        }
        public string LongDescription
        {
            get;private set;
        }
        public RaidLevelEnum RaidLevel {
            get;private set;
        }
        /// <summary>
        /// These three counts are set only by BuildRaidDescription and range from 0 to 100 in every
        /// case.
        /// </summary>
        public int PerformanceCount
        {
            get; private set;
        }
        public int ProtectionCount
        {
            get; private set;
        }
        public int CapacityCount
        {
            get; private set;
        }

        /// <summary>
        /// Each of the four listed levels gets its own resource strings and fixed ratings; for
        /// example, Raid10 yields 75 performance, 100 protection and 66 capacity. Any other value
        /// takes the default branch, with NotSupported text for both descriptions and zero for all
        /// three ratings.
        /// </summary>
        private void BuildRaidDescription(RaidLevelEnum raidLevel)
        {
            switch (raidLevel)
            {
                case RaidLevelEnum.Raid0:
                    ShortDescription = _resourceFetcher.Fetch(ResourceKeys.Raid0ShortDescription);
                    LongDescription = _resourceFetcher.Fetch(ResourceKeys.Raid0LongDescription);
                    PerformanceCount = 100;
                    ProtectionCount = 0;
                    CapacityCount = 100;
                    break;
                case RaidLevelEnum.Raid1:
                    ShortDescription = _resourceFetcher.Fetch(ResourceKeys.Raid1ShortDescription);
                    LongDescription = _resourceFetcher.Fetch(ResourceKeys.Raid1LongDescription);
                    PerformanceCount = 25;
                    ProtectionCount = 100;
                    CapacityCount = 50;
                    break;
                case RaidLevelEnum.Raid10:
                    ShortDescription = _resourceFetcher.Fetch(ResourceKeys.Raid10ShortDescription);
                    LongDescription = _resourceFetcher.Fetch(ResourceKeys.Raid10LongDescription);
                    PerformanceCount = 75;
                    ProtectionCount = 100;
                    CapacityCount = 66;
                    break;
                case RaidLevelEnum.Raid5:
                    ShortDescription = _resourceFetcher.Fetch(ResourceKeys.Raid5ShortDescription);
                    LongDescription = _resourceFetcher.Fetch(ResourceKeys.Raid5LongDescription);
                    PerformanceCount = 100;
                    ProtectionCount = 100;
                    CapacityCount = 50;
                    break;
                default:
                    ShortDescription = _resourceFetcher.Fetch(ResourceKeys.NotSupported);
                    LongDescription = _resourceFetcher.Fetch(ResourceKeys.NotSupported);
                    PerformanceCount = 0;
                    ProtectionCount = 0;
                    CapacityCount = 0;
                    break;

            }
        }
    }
}
