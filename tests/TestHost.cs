/*
 * Builds the program through its composition root over a JSON layout written to a temporary file,
 * then gives tests the main view model, the storage model and the toast sink from that container.
 * The constructor parses the base layout, lets the caller edit the parsed tree, writes it to disk
 * and only then builds the container. The helpers find a volume, disk or array row on the storage
 * overview page and run its SwitchToViewCommand. Eventually polls for the effects of running
 * operations. Dispose disposes the container and deletes the layout file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Windows.Input;
using Autofac;
using RstInterfaces.Base;
using RstInterfaces.Main;
using RstStubs;
using RstUI;
using RstViewModels.Components.Array;
using RstViewModels.Components.Disk;
using RstViewModels.Components.Volume;
using RstViewModels.Main;
using RstViewModels.Manage;
using Xunit;

namespace RstTests
{
    /// <summary>
    /// The program composed by its composition root over a layout the test writes: the base
    /// layout below, changed by the test.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        /// <summary>
        /// Arrays, acceleratedPairs and hybridDisks name disks by the id field of the disks
        /// entries. A test that renames or removes a disk in its change callback must also update
        /// these references.
        /// </summary>
        const string BaseLayout = @"{
  ""operationStepMilliseconds"": 1, ""driverVersion"": ""18.7.6.1010"", ""installerVersion"": ""17.11.0.1000"",
  ""controllers"": [ { ""type"": ""SATA"", ""raidLevels"": [ ""Raid0"", ""Raid1"", ""Raid10"", ""Raid5"" ] },
                   { ""type"": ""PCIe"", ""raidLevels"": [ ""Raid0"", ""Raid1"" ] } ],
  ""disks"": [
    { ""id"": ""s0"", ""model"": ""SSD A"", ""type"": ""SSD"", ""sizeGiB"": 238, ""port"": 0, ""systemDisk"": true, ""usage"": ""ArrayMember"" },
    { ""id"": ""s1"", ""model"": ""SSD B"", ""type"": ""SSD"", ""sizeGiB"": 238, ""port"": 1, ""usage"": ""ArrayMember"" },
    { ""id"": ""h0"", ""model"": ""HDD A"", ""type"": ""HDD"", ""sizeGiB"": 931, ""port"": 2, ""usage"": ""ArrayMember"" },
    { ""id"": ""h1"", ""model"": ""HDD B"", ""type"": ""HDD"", ""sizeGiB"": 931, ""port"": 3, ""usage"": ""ArrayMember"" },
    { ""id"": ""h2"", ""model"": ""HDD C"", ""type"": ""HDD"", ""sizeGiB"": 931, ""port"": 4, ""usage"": ""Free"" },
    { ""id"": ""h3"", ""model"": ""HDD D"", ""type"": ""HDD"", ""sizeGiB"": 931, ""port"": 5, ""usage"": ""Spare"" },
    { ""id"": ""h4"", ""model"": ""HDD E"", ""type"": ""HDD"", ""sizeGiB"": 465, ""port"": 6, ""usage"": ""Free"" },
    { ""id"": ""h5"", ""model"": ""HDD F"", ""type"": ""HDD"", ""sizeGiB"": 931, ""port"": 11, ""usage"": ""ArrayMember"" },
    { ""id"": ""s2"", ""model"": ""SSD C"", ""type"": ""SSD"", ""sizeGiB"": 119, ""port"": 12, ""usage"": ""ArrayMember"" },
    { ""id"": ""s3"", ""model"": ""SSD D"", ""type"": ""SSD"", ""sizeGiB"": 119, ""port"": 13, ""usage"": ""ArrayMember"" },
    { ""id"": ""n0"", ""model"": ""NVMe A"", ""type"": ""NVMe"", ""controller"": ""PCIe"", ""sizeGiB"": 27, ""port"": 20, ""usage"": ""Free"" },
    { ""id"": ""n1"", ""model"": ""NVMe B"", ""type"": ""NVMe"", ""controller"": ""PCIe"", ""sizeGiB"": 27, ""port"": 21, ""usage"": ""ArrayMember"" },
    { ""id"": ""n2"", ""model"": ""NVMe C"", ""type"": ""NVMe"", ""controller"": ""PCIe"", ""sizeGiB"": 476, ""port"": 22, ""usage"": ""ArrayMember"" } ],
  ""arrays"": [
    { ""name"": ""A0"", ""disks"": [ ""s0"", ""s1"" ], ""volumes"": [ { ""name"": ""System"", ""level"": ""Raid1"", ""sizeGiB"": 238, ""systemVolume"": true, ""writeCacheBufferFlushing"": true } ] },
    { ""name"": ""A1"", ""disks"": [ ""h0"", ""h1"" ], ""volumes"": [ { ""name"": ""Data"", ""level"": ""Raid0"", ""sizeGiB"": 1000, ""initialized"": false, ""writeCacheBufferFlushing"": false } ] },
    { ""name"": ""A2"", ""disks"": [ ""h5"" ], ""volumes"": [ { ""name"": ""Mirror"", ""level"": ""Raid1"", ""state"": ""VSTE_DEGRADED"", ""sizeGiB"": 931 } ] },
    { ""name"": ""A3"", ""disks"": [ ""s2"", ""s3"" ], ""volumes"": [ { ""name"": ""Scratch"", ""level"": ""Raid0"", ""state"": ""VSTE_FAILED"", ""sizeGiB"": 238 } ] } ],
  ""emptyPorts"": [ { ""port"": 7 }, { ""port"": 8, ""external"": true } ],
  ""atapiDevices"": [ { ""model"": ""DVD"", ""port"": 9 } ],
  ""acceleratedPairs"": [ { ""fastDisk"": ""n1"", ""slowDisk"": ""n2"" } ],
  ""hybridDisks"": [ { ""name"": ""Hybrid"", ""fastDisk"": ""n1"", ""slowDisk"": ""n2"", ""accelerated"": true } ],
  ""persistentEvents"": [ ""PinningFeatureRemoved"" ],
  ""acceleration"": { ""status"": ""IDLE"", ""support"": { } },
  ""vmdAvailable"": true, ""vmdRemapScheduled"": false, ""lpm"": false, ""rebuildOnHotPlug"": true, ""informationWindow"": true, ""toastNotifications"": true
}";

        /// <summary>
        /// A new GUID for each host gives every instance its own layout file, so hosts running in
        /// parallel tests never read or delete each other's file.
        /// </summary>
        readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        public TestHost(Action<JsonObject> change = null)
        {
            // Each host parses the layout again, so a change callback only edits this host's tree
            // and never the shared constant.
            var layout = JsonNode.Parse(BaseLayout).AsObject();
            // With a null callback the base layout is written unchanged.
            change?.Invoke(layout);
            File.WriteAllText(_path, layout.ToJsonString());
            // The file must already exist here, because Build receives only its path.
            Container = CompositionRoot.Build(_path);
            // The resolved interface is cast to MainViewModel because tests need its Pages. The
            // cast throws InvalidCastException if another implementation is registered.
            Main = (MainViewModel)Container.Resolve<IMainViewModel>();
            Storage = Container.Resolve<StorageSystem>();
            Toast = Container.Resolve<ConsoleToast>();
        }

        public IContainer Container { get; }
        public MainViewModel Main { get; }
        public StorageSystem Storage { get; }
        public ConsoleToast Toast { get; }
        /// <summary>
        /// Unlike the stored properties, System is resolved from the container on every access.
        /// </summary>
        public HostSystem System => Container.Resolve<HostSystem>();
        /// <summary>
        /// This relies on the first page being the manage page.
        /// </summary>
        public ManageViewModel Manage => (ManageViewModel)Main.Pages[0];
        /// <summary>
        /// This only works while the manage page shows the storage overview. After an Open*Screen
        /// call, SelectedContent is that screen and this cast throws.
        /// </summary>
        public ManageStorageViewModel Overview => (ManageStorageViewModel)Manage.SelectedContent;
        /// <summary>
        /// Last throws InvalidOperationException if no toast has been sent yet.
        /// </summary>
        public string LastToast => Toast.Sent.Last().message;

        /// <summary>
        /// Single throws if no volume has this name or if several do.
        /// </summary>
        public VolumeModel Volume(string name) => Storage.Volumes.Single(v => v.Name == name);
        public DiskModel Disk(string id) => Storage.FindDisk(id);

        /// <summary>
        /// A volume row is matched by its ToString text, which is compared with the volume name.
        /// </summary>
        public VolumeActionsViewModel VolumeActions(string name)
            => (VolumeActionsViewModel)Overview.Volumes.OfType<VolumeViewModel>().Single(v => v.ToString() == name).Actions;

        public DiskActionsViewModel DiskActions(string id)
            => (DiskActionsViewModel)Overview.Disks.OfType<DiskViewModel>().Single(d => d.GetModel().Id == id).Actions;

        public ArrayActionsViewModel ArrayActions(string name)
            => (ArrayActionsViewModel)Overview.Arrays.OfType<ArrayViewModel>().Single(a => a.Name == name).Actions;

        /// <summary>
        /// Runs a volume action's SwitchToViewCommand and answers the screen it opened.
        /// </summary>
        public T OpenVolumeScreen<T>(string volume, VolumeContextEnum context)
        {
            // Running the command replaces Manage.SelectedContent, so Overview cannot be used
            // again until the overview is shown.
            VolumeActions(volume).SwitchToViewCommand.Execute(context);
            // IsType fails the test unless the opened screen has exactly type T, and returns it
            // already cast.
            return Assert.IsType<T>(Manage.SelectedContent);
        }

        public T OpenDiskScreen<T>(string disk, DiskContextEnum context)
        {
            DiskActions(disk).SwitchToViewCommand.Execute(context);
            return Assert.IsType<T>(Manage.SelectedContent);
        }

        public T OpenArrayScreen<T>(string array, ArrayContextEnum context)
        {
            ArrayActions(array).SwitchToViewCommand.Execute(context);
            return Assert.IsType<T>(Manage.SelectedContent);
        }

        /// <summary>
        /// GetProperty returns null for a missing or non-public name, which ends in a
        /// NullReferenceException instead of a clear assertion.
        /// </summary>
        public static ICommand Command(object viewModel, string name) => (ICommand)viewModel.GetType().GetProperty(name).GetValue(viewModel);

        /// <summary>
        /// Waits up to ten seconds for a condition that a running operation brings about.
        /// </summary>
        public static void Eventually(Func<bool> condition)
        {
            // The deadline is fixed once at the start, so slow checks of the condition count
            // toward the ten seconds.
            var end = DateTime.UtcNow.AddSeconds(10);
            // The condition is checked before each sleep, so a condition that is already true
            // returns without waiting.
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(5);
            }
            // The condition is evaluated once more, so it can still pass if it became true right
            // after the deadline.
            Assert.True(condition());
        }

        public void Dispose()
        {
            // The container is disposed before the file is deleted.
            Container.Dispose();
            File.Delete(_path);
        }
    }
}
