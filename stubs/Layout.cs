// Stand-in: the storage layout that the storage service would report, read from a JSON file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using RST.Types;
using RstInterfaces.Optane.Models;

namespace RstStubs
{
    public class Layout
    {
        public int OperationStepMilliseconds { get; set; } = 200;
        public string DriverVersion { get; set; }
        public string InstallerVersion { get; set; }
        public List<ControllerLayout> Controllers { get; set; } = new List<ControllerLayout>();
        public List<DiskLayout> Disks { get; set; } = new List<DiskLayout>();
        public List<ArrayLayout> Arrays { get; set; } = new List<ArrayLayout>();
        public List<PortLayout> EmptyPorts { get; set; } = new List<PortLayout>();
        public List<AtapiLayout> AtapiDevices { get; set; } = new List<AtapiLayout>();
        public List<PairLayout> AcceleratedPairs { get; set; } = new List<PairLayout>();
        public List<HybridLayout> HybridDisks { get; set; } = new List<HybridLayout>();
        public List<PersistentEventsEnum> PersistentEvents { get; set; } = new List<PersistentEventsEnum>();
        public AccelerationLayout Acceleration { get; set; } = new AccelerationLayout();
        public bool? VmdAvailable { get; set; }
        public bool? VmdRemapScheduled { get; set; }
        public bool Lpm { get; set; }
        public bool? RebuildOnHotPlug { get; set; }
        public bool? InformationWindow { get; set; }
        public bool? ToastNotifications { get; set; }

        public static Layout Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            options.Converters.Add(new JsonStringEnumConverter());
            return JsonSerializer.Deserialize<Layout>(File.ReadAllText(path), options);
        }
    }

    public class ControllerLayout
    {
        public ControllerTypeEnum Type { get; set; }
        public bool? AhciMode { get; set; }
        public List<RaidLevelEnum> RaidLevels { get; set; } = new List<RaidLevelEnum>();
    }

    public class DiskLayout
    {
        public string Id { get; set; }
        public string Model { get; set; }
        public string Serial { get; set; }
        public DiskTypeEnum Type { get; set; }
        public ControllerTypeEnum Controller { get; set; }
        public double SizeGiB { get; set; }
        public int Port { get; set; }
        public bool SystemDisk { get; set; }
        public DiskUsageEnum Usage { get; set; }
    }

    public class ArrayLayout
    {
        public string Name { get; set; }
        public List<string> Disks { get; set; } = new List<string>();
        public List<VolumeLayout> Volumes { get; set; } = new List<VolumeLayout>();
    }

    public class VolumeLayout
    {
        public string Name { get; set; }
        public RaidLevelEnum Level { get; set; }
        public VolumeStateEnum State { get; set; }
        public double SizeGiB { get; set; }
        public StripSizeEnum Strip { get; set; } = StripSizeEnum.Size16KB;
        public VolumeCachePolicyEnum CachePolicy { get; set; }
        public bool Initialized { get; set; } = true;
        public uint Progress { get; set; }
        public ulong BadBlocks { get; set; }
        public uint? PhysicalSectorSize { get; set; }
        public uint? LogicalSectorSize { get; set; }
        public bool? WriteCacheBufferFlushing { get; set; }
        public bool SystemVolume { get; set; }
    }

    public class PortLayout
    {
        public int Port { get; set; }
        public bool External { get; set; }
    }

    public class AtapiLayout
    {
        public string Model { get; set; }
        public int Port { get; set; }
    }

    public class PairLayout
    {
        public string FastDisk { get; set; }
        public string SlowDisk { get; set; }
        public OptaneVolumeConcatStateEnum State { get; set; }
        public bool? SystemVolume { get; set; }
        public uint? PhysicalSectorSize { get; set; }
        public uint? LogicalSectorSize { get; set; }
    }

    public class HybridLayout
    {
        public string Name { get; set; }
        public string FastDisk { get; set; }
        public string SlowDisk { get; set; }
        public bool Accelerated { get; set; }
    }

    /// <summary>
    /// The acceleration as the service reports it; without Support the service could not tell
    /// whether it is supported.
    /// </summary>
    public class AccelerationLayout
    {
        public OptaneStatusEnum Status { get; set; } = OptaneStatusEnum.IDLE;
        public bool RequiresVmdRemap { get; set; }
        public SupportLayout Support { get; set; }
    }

    public class SupportLayout
    {
        public bool Cpu { get; set; } = true;
        public bool Os { get; set; } = true;
        public bool Pch { get; set; } = true;
        public bool PreOs { get; set; } = true;
        public bool VolumeSlots { get; set; } = true;
    }
}
