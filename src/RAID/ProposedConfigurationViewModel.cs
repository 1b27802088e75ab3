namespace RstViewModels.RAID
{
    using Components.Disk;
    using RstInterfaces.Components;
    using RstInterfaces.Components.Disk;
    using RstUtils;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents the proposed configuration object.
    /// </summary>
    public class ProposedConfigurationViewModel : NotifyPropertyChanged
    {
        #region private members

        /// <summary>
        /// Name of the proposedConfiguration
        /// </summary>
        private string _name;

        /// <summary>
        /// Type of the proposedConfiguration
        /// </summary>
        private string _type;

        /// <summary>
        /// Size of the proposedConfiguration
        /// </summary>
        private string _size;

        /// <summary>
        /// Selected disks for the proposed array
        /// </summary>
        private ObservableCollection<IDiskViewModel> _selectedDisks;

        #endregion //private members

        #region public properties

        /// <summary>
        /// Gets or sets the selected disks
        /// </summary>
        public ObservableCollection<IDiskViewModel> SelectedDisks
        {
            // Replacing the collection raises PropertyChanged, but adding or removing items relies
            // on the collection's own change events.
            get
            {
                return _selectedDisks;
            }
            set
            {
                _selectedDisks = value;
                OnPropertyChanged(nameof(SelectedDisks));
            }
        }

        /// <summary>
        /// Gets or sets the proposed configuration name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Every set raises PropertyChanged, even when the value is unchanged.
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the proposed configuration type
        /// </summary>
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Gets or sets the proposed configuration size
        /// </summary>
        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                // Holds formatted text, not a byte count; the RAID configuration page sets it from
                // the volume size text.
                _size = value;
                OnPropertyChanged(nameof(Size));
            }
        }
        
        #endregion //public properties
    }
}
