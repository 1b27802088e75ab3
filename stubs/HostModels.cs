// Stand-in: the operating system (toasts, reboot, notification settings, stored preferences) and
// the driver's settings (link power management, VMD remapping, rebuild on hot plug, versions).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces.Alerts;
using RstInterfaces.Performance;
using RstInterfaces.Settings;
using RstInterfaces.Utils;

namespace RstStubs
{
    /// <summary>
    /// Writes each toast to the console and keeps it.
    /// </summary>
    public class ConsoleToast : IToast
    {
        public List<(string title, string message)> Sent { get; } = new List<(string, string)>();

        public void SendInfo(string title, string message)
        {
            lock (Sent)
            {
                Sent.Add((title, message));
            }
            Console.WriteLine($"[toast] {title}: {message}");
        }
    }

    /// <summary>
    /// Records what is asked of the operating system (a reboot, the notification settings
    /// window) and prints it.
    /// </summary>
    public class HostSystem
    {
        public List<string> Requests { get; } = new List<string>();

        public void Record(string request)
        {
            Requests.Add(request);
            Console.WriteLine("[system] " + request);
        }
    }

    public class SettingsModel : ISettingsModel
    {
        private readonly Layout _layout;
        private readonly HostSystem _host;

        public SettingsModel(Layout layout, HostSystem host)
        {
            _layout = layout;
            _host = host;
        }

        public event EventHandler SettingsStatusUpdated;

        public bool? IsNotificationStatusEnabled => _layout.ToastNotifications;

        public bool? IsAutomaticRebuildOnHotPlugEnabled => _layout.RebuildOnHotPlug;

        public bool? IsVMDAvailable => _layout.VmdAvailable;

        public bool? IsVMDRemapScheduled => _layout.VmdRemapScheduled;

        /// <summary>
        /// The driver takes the setting only where it reports one.
        /// </summary>
        public Task<bool> SetAutomaticRebuildOnHotPlugStatus(bool enabled)
        {
            if (!_layout.RebuildOnHotPlug.HasValue)
            {
                return Task.FromResult(false);
            }
            _layout.RebuildOnHotPlug = enabled;
            return Task.FromResult(true);
        }

        public bool? CheckIfInfoWindowEnabled() => _layout.InformationWindow;

        public void ChangeInfoWindowState(bool enabled) => _layout.InformationWindow = enabled;

        public void OpenNotificationsSettings() => _host.Record("notification settings opened");

        /// <summary>
        /// Schedules or unschedules the remapping for the next start, while VMD is available.
        /// </summary>
        public Task<bool> PerformVMDAction(bool schedule)
        {
            if (_layout.VmdAvailable != true)
            {
                return Task.FromResult(false);
            }
            _layout.VmdRemapScheduled = schedule;
            _host.Record(schedule ? "VMD remapping scheduled" : "VMD remapping unscheduled");
            return Task.FromResult(true);
        }

        public void Reboot() => _host.Record("reboot");
    }

    public class PerformanceModel : IPerformanceModel
    {
        private readonly Layout _layout;
        private readonly StorageSystem _storage;

        public PerformanceModel(Layout layout, StorageSystem storage)
        {
            _layout = layout;
            _storage = storage;
        }

        public bool IsLPMOn => _layout.Lpm;

        /// <summary>
        /// Link power management applies to SATA SSDs; without one the driver refuses it.
        /// </summary>
        public Task<bool> SetLPMStatus(bool status)
        {
            if (!_storage.DiskList.Any(d => d.Type == DiskTypeEnum.SSD && d.ControllerType == ControllerTypeEnum.SATA))
            {
                return Task.FromResult(false);
            }
            _layout.Lpm = status;
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// The alert stays dismissed while the driver's major version matches the installer's.
    /// </summary>
    public class AlertDriverMismatchModel : IAlertDriverMismatchModel
    {
        private readonly Layout _layout;

        public AlertDriverMismatchModel(Layout layout)
        {
            _layout = layout;
        }

        public string DriverMajorVersion => Major(_layout.DriverVersion);

        public bool Dismissed => DriverMajorVersion == Major(_layout.InstallerVersion);

        private static string Major(string version) => (version ?? string.Empty).Split('.')[0];
    }
}
