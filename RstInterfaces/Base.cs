/*
 * Holds the shared contracts of the UI layer. IActivity pairs a support check with an async run,
 * contexts name the resource used to present them, and switchers move a view to a context chosen
 * from one of the enums here, together with a model of the matching type. It also declares the
 * storage service's error codes and base exception, and the contract that input validators follow.
 */
using System.Threading.Tasks;

namespace RstInterfaces
{
    /// <summary>One action of the storage service: whether it is offered, and running it.</summary>
    public interface IActivity<TArgs>
    {
        bool IsSupported { get; }

        Task<bool> InvokeAsyc(TArgs args);
    }
}

namespace RstInterfaces.Base
{
    public interface IContext
    {
        string DataTemplateResourceName { get; }
    }

    public interface IContextWithReload : IContext
    {
        void Reload();
    }

    public interface IContextSwitcher
    {
        void SetDefaultContext();
    }

    /// <summary>
    /// A type can implement this more than once with different enum and model types, as
    /// IManageViewModel does for volumes and disks. SwitchContext then resolves by argument type,
    /// while the single SetDefaultContext is shared.
    /// </summary>
    public interface IContextSwitcher<TContext, TModel> : IContextSwitcher
    {
        void SwitchContext(TContext context, TModel model);
    }

    public interface IMainContextSwitcher
    {
        void SwitchMainContext(MainContextEnum context);
    }

    public enum MainContextEnum { Info, Settings }

    public enum StorageContextEnum { Default }

    public enum VolumeContextEnum { RenameVolume, DeleteVolume, InitializeVolume, VerifyVolume, ChangeCacheMode, IncreaseVolumeSize, ChangeRaidType, RebuildVolume }

    public enum DiskContextEnum { MarkAsSpareDisk, ClearMetadata }

    public enum ArrayContextEnum { AddDiskToArray, AddVolumeToArray }

    /// <summary>
    /// Aliases share numbers: Default and MainSettingsContext are 0, and VMDRemapping,
    /// VMDRemappingSettingsContext and SingleAdapter are all 1. They compare equal, so a switch can
    /// list only one name from each group.
    /// </summary>
    public enum SettingsContextEnum
    {
        Default,
        MainSettingsContext = Default,
        VMDRemapping,
        VMDRemappingSettingsContext = VMDRemapping,
        SingleAdapter = VMDRemapping
    }
}

namespace RstInterfaces.ViewModels
{
    /// <summary>A page of the main window.</summary>
    public interface ITabViewModel
    {
        string Title { get; }

        bool IsSelected { get; set; }
    }

    public interface IRAIDViewModel : Base.IContext
    {
    }

    public interface IOptaneViewModel : Base.IContext, ITabViewModel
    {
    }
}

namespace RstInterfaces.Main
{
    using RstInterfaces.Base;
    using RstInterfaces.Settings;

    public interface IMainViewModel : IMainContextSwitcher
    {
        ISettingsMainViewModel SettingsMainViewModel { get; }

        bool IsInformationViewOpened { get; set; }
    }
}

namespace RstInterfaces.Exceptions
{
    using System;

    public enum ErrorCode { NameEmpty, NameTooLong, NameInvalidCharacters, DiskNotFree, DiskIsSystemDisk, DiskOnOtherBus, DiskTooSmall, VolumeNotNormal, VolumeNotDegraded, VolumeNotFailed, NoRebuildDisk, NoFreeSpace, NoOtherLevel, NoDiskPair }

    /// <summary>An error reported by the storage service.</summary>
    public class HsaExceptionBase : Exception
    {
        public HsaExceptionBase(string message) : base(message) { }
    }
}

namespace RstInterfaces.Verifiers
{
    using System.Collections.Generic;
    using RstInterfaces.Exceptions;

    /// <summary>
    /// No entry has an explicit value, so each takes its position counting from 0; inserting one in
    /// the middle renumbers every entry after it.
    /// </summary>
    public enum VerifiersEnum
    {
        VolumeNameVerifier,
        SpareDiskVerifier,
        DiskForVolumeRebuildVerifier,
        VerifierIncreaseVolumeSize,
        VerifierChangeRaidType,
        VerifierMarkAsNormalVolume,
        VerifierRebuildVolume,
        IsOptaneSupportedInDisk,
        MailNotifierSenderAddress_MinLength10,
        MailNotifierPortNumber_ZeroOrGreater,
        MailNotifierHostname_NoEmpty
    }

    public interface IVerifier<T>
    {
        bool HasError { get; }

        string ErrorMessage { get; }

        bool Validate(T value);

        bool Validate(T value, out IEnumerable<ErrorCode> errorCodes);
    }
}
