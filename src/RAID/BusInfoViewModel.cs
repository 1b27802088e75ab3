namespace RstViewModels.RAID
{
    using RstUtils;
    using RST.Types;

    /// <summary>
    /// A container class for bus
    /// </summary>
    public class BusInfoViewModel : NotifyPropertyChanged
    {
        #region constructor

        /// <summary>
        /// Initializes an instance of <c>BusInfoViewModel</c> class
        /// <param name="busType">the bus type</param>
        /// </summary>
        public BusInfoViewModel(DiskTypeEnum busType)
        {
            // Every bus starts unselected and disabled; the owner enables and selects buses
            // afterwards.
            BusType = busType;
            IsSelected = false;
            IsEnabled = false;
        }
        
        #endregion // constructor

        #region public properties

        /// <summary>
        /// Gets the bus type.
        /// </summary>
        public DiskTypeEnum BusType { get; set; }

        /// <summary>
        /// Gets the value indicating of the bus type is selected
        /// </summary>
        public bool? IsSelected { get; set; }

        /// <summary>
        /// Gets the enable state of the bus type
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion // public properties
    }
}
