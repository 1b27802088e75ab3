/*
 * Declares the contracts behind the pages of the interface: resource text and toasts, the storage
 * snapshot whose Reload event signals changes, the three steps of the Create RAID volume wizard,
 * alerts, notes, power management, settings with mail notification, the About page and Optane
 * acceleration. The wizard steps share one IRAIDDataModel. Selection writes bus and level into it,
 * configuration fills in disks, kept disk, size, strip size, cache and parity, and confirmation
 * creates the volume from it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.ViewModels;

namespace RstInterfaces.Utils
{
    public interface IResourceFetcher
    {
        string Fetch(ResourceKeys key);
        string GetEnumString(Enum value);
        (bool found, string text) TryGetEnumString(Enum value);
        (object resource, bool found) GetAppResourceObject(string name);
    }

    public interface IToast
    {
        void SendInfo(string title, string message);
    }
}

namespace RstInterfaces.Manage
{
    using RstInterfaces.Components.HybridDisk;
    using RstInterfaces.Components.Port;

    /// <summary>The storage as the service reports it; Reload is raised whenever it changes.</summary>
    public interface IManageModel
    {
        /// <summary>
        /// RAIDConfirmationModel subscribes in its constructor and forwards each raise as
        /// RefreshRaised until it is disposed.
        /// </summary>
        event EventHandler Reload;
        IEnumerable<IArrayModel> Arrays { get; }
        IEnumerable<IDiskModel> Disks { get; }
        IEnumerable<IPortModel> EmptyPorts { get; }
        IEnumerable<IOptaneControllerModel> OptaneControllers { get; }
        IEnumerable<IHybridDiskModel> HybridDisks { get; }
        IEnumerable<IATAPIDeviceModel> ATAPIDevices { get; }
    }

    /// <summary>
    /// Switches between volume and disk contexts through two SwitchContext overloads, picked by
    /// argument type.
    /// </summary>
    public interface IManageViewModel : IContextSwitcher<VolumeContextEnum, IVolumeModel>, IContextSwitcher<DiskContextEnum, IDiskModel>, IContext, ITabViewModel
    {
    }
}

namespace RstInterfaces.RAID
{
    /// <summary>
    /// Each step has three names for one value: SelectType is 0, Configuration is 1 and
    /// Confirmation is 2, each followed by two aliases.
    /// </summary>
    public enum RAIDContextEnum
    {
        SelectType,
        SelectContext = SelectType,
        RAIDCreation = SelectType,
        Configuration,
        ConfigContext = Configuration,
        RAIDConfiguration = Configuration,
        Confirmation,
        ConfimationContext = Confirmation,
        RAIDProposedConfiguration = Confirmation
    }

    public interface IRAIDContext : IContext
    {
        RAIDContextEnum Context { get; }
    }

    /// <summary>
    /// One instance is passed through every wizard step, so a change made in one step is what the
    /// next step sees. RAIDDataModel starts with a default name and a 16 KB strip size.
    /// </summary>
    public interface IRAIDDataModel
    {
        string VolumeName { get; set; }
        DiskTypeEnum BusType { get; set; }
        RaidLevelEnum RaidLevel { get; set; }
        /// <summary>
        /// Get-only: the steps clear and refill this list in place rather than replacing it.
        /// </summary>
        IList<IDiskModel> SelectedDisks { get; }
        IDiskModel PreservationDisk { get; set; }
        ulong Size { get; set; }
        StripSizeEnum StripSize { get; set; }
        /// <summary>
        /// Nullable; the configuration step stores false whenever too few disks are chosen,
        /// whatever value is requested.
        /// </summary>
        bool? EnableWriteBackCache { get; set; }
        bool InitializeParity { get; set; }
    }

    public interface IRAIDSelectionModel
    {
        string VolumeName { get; set; }
        IEnumerable<DiskTypeEnum> AvailableBuses { get; }
        DiskTypeEnum BusType { get; set; }
        IEnumerable<RaidLevelEnum> SupportedRaidLevels { get; }
        RaidLevelEnum? SelectedRaidLevel { get; set; }
        bool IsBusSupported(DiskTypeEnum bus);
        bool IsRaidEnable(RaidLevelEnum level);
        /// <summary>
        /// When the bus or level differs from what the data holds, clears the chosen disks, the
        /// kept disk and the size before writing the new choices. A null level leaves the stored
        /// level as it is.
        /// </summary>
        IRAIDDataModel UpdateConfig();
    }

    public interface IRAIDConfigurationModel
    {
        string VolumeName { get; }
        RaidLevelEnum SelectedRaidLevel { get; }
        IEnumerable<IDiskModel> AvailableDisks { get; }
        IEnumerable<IDiskModel> SelectedDisks { get; }
        /// <summary>
        /// True for a disk already chosen. Otherwise the count must stay under the level's limit (2
        /// for RAID 1, 4 for RAID 10, no limit for the others), and a second system disk is
        /// refused.
        /// </summary>
        bool CanBeSelected(IDiskModel disk);
        void SelectDisk(IDiskModel disk);
        void DeselectDisk(IDiskModel disk);
        bool IsNotEnoughDisks { get; }
        bool IsDataPreservationEnabled { get; }
        IEnumerable<IDiskModel> PreservableDisks { get; }
        IDiskModel PreservedDisk { get; }
        void SetPreservedDisk(IDiskModel disk);
        bool IsSystemDiskSelected { get; }
        /// <summary>
        /// True when enough disks are chosen and the maximum exceeds the minimum, so there is a
        /// range to pick from.
        /// </summary>
        bool IsVolumeSizeChangeEnable { get; }
        ulong VolumeSize { get; }
        ulong MaxVolumeSize { get; }
        /// <summary>
        /// The kept disk's size when one is kept, otherwise one step, either capped at
        /// MaxVolumeSize; 0 while too few disks are chosen.
        /// </summary>
        ulong MinVolumeSize { get; }
        /// <summary>
        /// Clamps the size to MinVolumeSize..MaxVolumeSize; with a minimum of 500 and a maximum of
        /// 2000, 3000 gives 2000 and 100 gives 500.
        /// </summary>
        void SetVolumeSize(ulong size);
        bool IsStripSizeSupported { get; }
        bool IsStripSizeEnabled { get; }
        IEnumerable<StripSizeEnum> AvailableStripSizes { get; }
        StripSizeEnum SelectedStripSize { get; }
        void SetStripSize(StripSizeEnum stripSize);
        bool IsWriteBackCacheSupported { get; }
        bool? IsWriteBackCacheChecked { get; }
        void SetWriteBackCache(bool? enable);
        bool IsInitializationParitySupported { get; }
        /// <summary>
        /// Only for RAID 5 with enough disks and no kept disk; in every other case
        /// SetVolumeInitialization stores false.
        /// </summary>
        bool IsInitializationParityEnable { get; }
        bool IsInitializationParityChecked { get; }
        void SetVolumeInitialization(bool initialize);
        /// <summary>
        /// Needs enough disks, a non-blank name and a non-zero size within the range. If a system
        /// disk is chosen, that disk must also be the kept one.
        /// </summary>
        bool CanGetConfig();
        IRAIDDataModel GetConfig();
        /// <summary>
        /// Clears the disks, the kept disk and the size; the name, bus, level, strip size, cache
        /// and parity choices stay.
        /// </summary>
        IRAIDDataModel ResetConfig();
    }

    /// <summary>
    /// CreateVolume keeps the volume it gets back, and the later steps act on it. They answer false
    /// with a null volume when none was created, and CanCreateVolume turns false once a volume
    /// exists. Dispose unsubscribes from IManageModel.Reload.
    /// </summary>
    public interface IRAIDConfirmationModel : IDisposable
    {
        event EventHandler RefreshRaised;
        bool CanCreateVolume();
        /// <summary>
        /// The bool tells whether the step succeeded; for creation, whether a volume came back.
        /// </summary>
        Task<(bool, IVolumeModel)> CreateVolume();
        Task<(bool, IVolumeModel)> SetWriteBackCache();
        Task<(bool, IVolumeModel)> InitializeParity();
    }
}

namespace RstInterfaces.Alerts
{
    public interface IAlertModel
    {
        bool Dismissed { get; }
    }

    public interface IAlertDriverMismatchModel : IAlertModel
    {
        string DriverMajorVersion { get; }
    }

    public interface IAlertViewModel : IContext
    {
        bool Dismissed { get; }
    }
}

namespace RstInterfaces.Informations
{
    public interface INoteViewModel : IContext
    {
        uint Priority { get; }
        bool ShouldBeDisplayed { get; }
    }

    public interface IInformationCloseHandler
    {
        Task OnDialogClosingAsync();
    }

    public interface INotesPriorities
    {
        uint GetPriority<T>();
    }
}

namespace RstInterfaces.Performance
{
    public interface IPerformanceModel
    {
        bool IsLPMOn { get; }
        Task<bool> SetLPMStatus(bool status);
    }

    public interface IPerformanceViewModel : IContext
    {
    }
}

namespace RstInterfaces.Settings
{
    using RstMailServiceUtils;

    public interface ISettingsModel
    {
        event EventHandler SettingsStatusUpdated;
        bool? IsNotificationStatusEnabled { get; }
        bool? IsAutomaticRebuildOnHotPlugEnabled { get; }
        Task<bool> SetAutomaticRebuildOnHotPlugStatus(bool enabled);
        bool? CheckIfInfoWindowEnabled();
        void ChangeInfoWindowState(bool enabled);
        void OpenNotificationsSettings();
        bool? IsVMDAvailable { get; }
        bool? IsVMDRemapScheduled { get; }
        Task<bool> PerformVMDAction(bool schedule);
        void Reboot();
    }

    public interface ISettingsViewModel : IContext
    {
    }

    public interface ISettingsMainViewModel : IContextSwitcher<SettingsContextEnum, ISettingsModel>, IContext, ITabViewModel
    {
    }

    public interface ISettingsMailNotifierModel
    {
        string SenderAddress { get; set; }
        string Hostname { get; set; }
        string PortNumber { get; set; }
        List<string> Recipients { get; set; }
        int MaxRecipientsCapacity { get; }
        IEnumerable<DeviceTypeEnum> AvaiableDeviceTypes { get; }
        /// <summary>
        /// Stored as one flags value, so a selection of several device types is their bitwise or.
        /// </summary>
        DeviceTypeEnum DeviceTypes { get; set; }
        IEnumerable<SeverityEnum> AvaiableSeverities { get; }
        SeverityEnum Severities { get; set; }
        void SaveConfigToFile();
        Task InstallServiceIfNotExistsAsync();
        Task RestartServiceAsync();
        Task SendTestNotificationAsync(string sender, List<string> recipients);
    }
}

namespace RstInterfaces.About
{
    public enum AboutContextEnum { Default, LicenceDetails }

    public interface ICopyrightNotice
    {
        string ComponentName { get; }
    }

    public interface IAboutModel
    {
        string ProductVersion { get; }
        string DriverVersion { get; }
        string Copyright { get; }
        IEnumerable<ICopyrightNotice> CopyrightNotices { get; }
    }

    public interface IAboutViewModel : IContext
    {
    }
}

namespace RstInterfaces.Optane
{
    public interface ICheckViewModel
    {
        string FailedMessage { get; }
        string Suggestion { get; }
        string AutomationId { get; }
    }
}

namespace RstInterfaces.Optane.Models
{
    using RstInterfaces.Components.HybridDisk;

    /// <summary>
    /// The acceleration's statuses. Enable and Disable name the screens of the enabling run and of
    /// the enabled acceleration.
    /// </summary>
    public enum OptaneStatusEnum { NOT_SUPPORTED, IDLE, ENABLING, Enable, ENABLE_COMPLETED, ENABLED, Disable = ENABLED, DISABLING, DISABLE_COMPLETED }

    public interface IOptaneStatus
    {
        bool RequiresVMDRemap { get; }
        bool IsSupported_CPU { get; }
        bool IsSupported_OS { get; }
        bool IsSupported_PCH { get; }
        bool IsSupported_PreOs { get; }
        bool HasSupported_DiskPairs { get; }
        bool HasEnoughVolumeSlots { get; }
    }

    public interface IOptaneDiskPair
    {
        IDiskModel FastDisk { get; }
        NgsaFileCacheModeEnum FileCacheModeRecommended { get; }
    }

    public interface IOptaneStatusChangedEventArgs
    {
        OptaneStatusEnum Status { get; }
        uint? Progress { get; }
    }

    public interface IOptaneModel
    {
        event EventHandler<IOptaneStatusChangedEventArgs> StatusChanged;
        IOptaneStatus OptaneStatus { get; }
        OptaneStatusEnum Status { get; }
        IOptaneDiskPair SelectedDiskPair { get; }
        IHybridDiskModel HybridDiskModel { get; }
        void SetEnableMode(NgsaFileCacheModeEnum mode);
        void EnableOptane();
        void DisableOptane(bool shouldSwitch);
        bool CanChangeMode();
        void Reboot();
    }
}
