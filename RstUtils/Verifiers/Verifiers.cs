using System;
using System.Collections.Generic;
using System.Linq;
using RST.Types;
using RstInterfaces.Components;
using RstInterfaces.Exceptions;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;

namespace RstUtils.Verifiers
{
    /// <summary>
    /// Base of the verifiers: after each Validate, HasError tells whether the value broke a rule
    /// and ErrorMessage holds the text of the first rule it broke.
    /// </summary>
    public abstract class Verifier<T> : IVerifier<T>
    {
        private readonly IResourceFetcher _resourceFetcher;

        protected Verifier(IResourceFetcher resourceFetcher)
        {
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            _resourceFetcher = resourceFetcher;
        }

        public bool HasError { get; private set; }

        public string ErrorMessage { get; private set; } = string.Empty;

        public bool Validate(T value) => Validate(value, out _);

        public bool Validate(T value, out IEnumerable<ErrorCode> errorCodes)
        {
            var codes = Check(value).ToList();
            errorCodes = codes;
            HasError = codes.Count > 0;
            ErrorMessage = HasError ? _resourceFetcher.GetEnumString(codes[0]) : string.Empty;
            return !HasError;
        }

        /// <summary>
        /// The rules the value breaks; none when it is valid.
        /// </summary>
        protected abstract IEnumerable<ErrorCode> Check(T value);
    }

    /// <summary>
    /// A volume name: not empty, at most 16 characters, of letters, digits, spaces, '-' and '_'.
    /// </summary>
    public class VolumeNameVerifier : Verifier<string>
    {
        public const int MaxLength = 16;

        public VolumeNameVerifier(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        protected override IEnumerable<ErrorCode> Check(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                yield return ErrorCode.NameEmpty;
                yield break;
            }
            if (value.Length > MaxLength)
            {
                yield return ErrorCode.NameTooLong;
            }
            if (value.Any(c => !char.IsLetterOrDigit(c) && c != ' ' && c != '-' && c != '_'))
            {
                yield return ErrorCode.NameInvalidCharacters;
            }
        }
    }

    /// <summary>
    /// A spare candidate is a free disk that is not the system disk.
    /// </summary>
    public class SpareDiskVerifier : Verifier<IDiskModel>
    {
        public SpareDiskVerifier(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        protected override IEnumerable<ErrorCode> Check(IDiskModel disk)
        {
            if (disk.Usage != DiskUsageEnum.Free)
            {
                yield return ErrorCode.DiskNotFree;
            }
            if (disk.IsSystemDisk)
            {
                yield return ErrorCode.DiskIsSystemDisk;
            }
        }
    }

    /// <summary>
    /// A rebuild target is a free or spare disk of the volume's disk type, at least as large as
    /// the smallest disk left in the volume's array.
    /// </summary>
    public class DiskForVolumeRebuildVerifier : Verifier<(IDiskModel, IVolumeModel)>
    {
        public DiskForVolumeRebuildVerifier(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        protected override IEnumerable<ErrorCode> Check((IDiskModel, IVolumeModel) value)
        {
            var (disk, volume) = value;
            if (disk.Usage == DiskUsageEnum.ArrayMember || disk.IsSystemDisk)
            {
                yield return ErrorCode.DiskNotFree;
            }
            if (disk.Type != volume.Array.DiskType)
            {
                yield return ErrorCode.DiskOnOtherBus;
            }
            var members = volume.Array.Disks.ToList();
            if (members.Count > 0 && disk.TotalSize < members.Min(d => d.TotalSize))
            {
                yield return ErrorCode.DiskTooSmall;
            }
        }
    }

    /// <summary>
    /// A normal volume can grow while its array has free space.
    /// </summary>
    public class VerifierIncreaseVolumeSize : Verifier<IVolumeModel>
    {
        public VerifierIncreaseVolumeSize(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        protected override IEnumerable<ErrorCode> Check(IVolumeModel volume)
        {
            if (volume.State != VolumeStateEnum.VSTE_NORMAL)
            {
                yield return ErrorCode.VolumeNotNormal;
            }
            if (volume.Array.FreeSize == 0)
            {
                yield return ErrorCode.NoFreeSpace;
            }
        }
    }

    /// <summary>
    /// A normal volume can change its RAID level when its disks allow another level: RAID 1 to
    /// RAID 0, RAID 0 on three or more disks to RAID 5, RAID 10 to RAID 5.
    /// </summary>
    public class VerifierChangeRaidType : Verifier<IVolumeModel>
    {
        public VerifierChangeRaidType(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        public static IEnumerable<RaidLevelEnum> TargetLevels(IVolumeModel volume)
        {
            var diskCount = volume.Array.Disks.Count();
            switch (volume.RaidLevel)
            {
                case RaidLevelEnum.Raid1:
                    return new[] { RaidLevelEnum.Raid0 };
                case RaidLevelEnum.Raid0:
                case RaidLevelEnum.Raid10:
                    return RaidRules.IsLevelAllowed(RaidLevelEnum.Raid5, diskCount) ? new[] { RaidLevelEnum.Raid5 } : new RaidLevelEnum[0];
                default:
                    return new RaidLevelEnum[0];
            }
        }

        protected override IEnumerable<ErrorCode> Check(IVolumeModel volume)
        {
            if (volume.State != VolumeStateEnum.VSTE_NORMAL)
            {
                yield return ErrorCode.VolumeNotNormal;
            }
            if (!TargetLevels(volume).Any())
            {
                yield return ErrorCode.NoOtherLevel;
            }
        }
    }

    /// <summary>
    /// Only a failed volume can be marked as normal.
    /// </summary>
    public class VerifierMarkAsNormalVolume : Verifier<IVolumeModel>
    {
        public VerifierMarkAsNormalVolume(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        protected override IEnumerable<ErrorCode> Check(IVolumeModel volume)
        {
            if (volume.State != VolumeStateEnum.VSTE_FAILED)
            {
                yield return ErrorCode.VolumeNotFailed;
            }
        }
    }

    /// <summary>
    /// A degraded volume can be rebuilt while a disk can take the missing member's place.
    /// </summary>
    public class VerifierRebuildVolume : Verifier<IVolumeModel>
    {
        private readonly IEnumerable<IDiskModel> _diskModels;
        private readonly DiskForVolumeRebuildVerifier _diskVerifier;

        public VerifierRebuildVolume(IResourceFetcher resourceFetcher, IEnumerable<IDiskModel> diskModels) : base(resourceFetcher)
        {
            _diskModels = diskModels;
            _diskVerifier = new DiskForVolumeRebuildVerifier(resourceFetcher);
        }

        protected override IEnumerable<ErrorCode> Check(IVolumeModel volume)
        {
            if (volume.State != VolumeStateEnum.VSTE_DEGRADED)
            {
                yield return ErrorCode.VolumeNotDegraded;
            }
            else if (!_diskModels.Any(d => _diskVerifier.Validate((d, volume))))
            {
                yield return ErrorCode.NoRebuildDisk;
            }
        }
    }

    /// <summary>
    /// An accelerated pair can be accelerated again while both its disks are present and the
    /// fast disk is the smaller one.
    /// </summary>
    public class IsOptaneSupportedInDisk : Verifier<IOptaneControllerModel>
    {
        public IsOptaneSupportedInDisk(IResourceFetcher resourceFetcher) : base(resourceFetcher) { }

        protected override IEnumerable<ErrorCode> Check(IOptaneControllerModel controller)
        {
            if (controller.FastDisk == null || controller.SlowDisk == null || controller.FastDisk.TotalSize >= controller.SlowDisk.TotalSize)
            {
                yield return ErrorCode.NoDiskPair;
            }
        }
    }
}
