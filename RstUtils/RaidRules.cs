using RST.Types;

namespace RstUtils
{
    /// <summary>
    /// How many disks a RAID level takes and how much of them it can use.
    /// </summary>
    public static class RaidRules
    {
        public const ulong GiB = 1024UL * 1024 * 1024;

        public static bool IsLevelAllowed(RaidLevelEnum level, int diskCount)
        {
            switch (level)
            {
                case RaidLevelEnum.Raid0: return diskCount >= 2;
                case RaidLevelEnum.Raid1: return diskCount == 2;
                case RaidLevelEnum.Raid10: return diskCount == 4;
                case RaidLevelEnum.Raid5: return diskCount >= 3;
                default: return false;
            }
        }

        /// <summary>
        /// The disks whose capacity holds data: all for RAID 0, one for RAID 1, half for RAID 10
        /// and all but one for RAID 5.
        /// </summary>
        public static int DataDisks(RaidLevelEnum level, int diskCount)
        {
            switch (level)
            {
                case RaidLevelEnum.Raid1: return 1;
                case RaidLevelEnum.Raid10: return diskCount / 2;
                case RaidLevelEnum.Raid5: return diskCount - 1;
                default: return diskCount;
            }
        }

        public static ulong MaxVolumeSize(RaidLevelEnum level, int diskCount, ulong smallestDiskSize)
            => (ulong)DataDisks(level, diskCount) * smallestDiskSize;
    }
}
