/*
 * Exercises each feature of the program through the composed program that TestHost builds. Each
 * test reads the view models the container produces, executes their commands as the view would,
 * and checks both the view models and the storage objects underneath. Every test creates its own
 * host and disposes it with using, sometimes editing the layout first through the lambda passed to
 * the constructor. Results are read back from host.Storage, host.Toast and host.System. Operations
 * that the stub storage runs on a background task in delayed steps are waited for through
 * Eventually, not asserted straight after the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using RST.Types;
using RstInterfaces.Base;
using RstInterfaces.Optane.Models;
using RstInterfaces.Settings;
using RstStubs;
using RstViewModels.About;
using RstViewModels.Components;
using RstViewModels.Components.HybridDisk;
using RstViewModels.Informations.Notes;
using RstViewModels.Manage;
using RstViewModels.Optane;
using RstViewModels.Performance;
using RstViewModels.RAID;
using RstViewModels.Settings;
using RstUtils;
using Xunit;
using static RstTests.TestHost;

namespace RstTests
{
    /// <summary>
    /// One test a job of the program, run through the composed program.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void MainWindow_SelectsOnePageAtATime()
        {
            using var host = new TestHost();
            // Six pages are expected, with the manage page selected at start.
            Assert.Equal(6, host.Main.Pages.Count);
            Assert.True(host.Manage.IsSelected);

            // Switching context moves the selection, so the manage page must report itself
            // unselected afterwards.
            host.Main.SwitchMainContext(MainContextEnum.Settings);
            Assert.Same(host.Main.SettingsMainViewModel, host.Main.SelectedPage);
            Assert.False(host.Manage.IsSelected);

            // Info has no page of its own here: the manage page is expected to become the selected
            // page again.
            host.Main.SwitchMainContext(MainContextEnum.Info);
            Assert.Same(host.Manage, host.Main.SelectedPage);
        }

        [Fact]
        public void InformationView_ShowsTheNotesByPriority_AndTheVmdNoteOpensItsSettings()
        {
            using var host = new TestHost();
            Assert.True(host.Main.IsInformationViewOpened);
            var notes = host.Main.Notes.ToList();
            // The order of Notes is part of the check: the pinning note comes first and the VMD
            // note second.
            Assert.IsType<PinningFeatureRemovedNote>(notes[0]);
            var vmdNote = Assert.IsType<VMDRemappingNoteViewModel>(notes[1]);

            // The note's command is expected to open settings on the VMD remapping screen, close
            // the information view and clear the persistent events. The pinning note goes away
            // with those events, which leaves only the VMD note.
            vmdNote.VMDRemappingCommand.Execute(null);

            Assert.Same(host.Main.SettingsMainViewModel, host.Main.SelectedPage);
            Assert.IsType<SettingsVMDRemappingViewModel>(((SettingsMainViewModel)host.Main.SettingsMainViewModel).SelectedContent);
            Assert.False(host.Main.IsInformationViewOpened);
            Assert.Empty(host.Storage.PersistentEvents);
            Assert.IsType<VMDRemappingNoteViewModel>(Assert.Single(host.Main.Notes));
        }

        [Fact]
        public void Alerts_ShowTheDriverMismatchUntilTheVersionsMatch()
        {
            using (var host = new TestHost())
            {
                // The alert is compared whole through its ToString text, which the default layout
                // gives as a mismatch with driver version 18.
                Assert.Equal("The installed driver (version 18) does not match this application. Install the matching driver.", Assert.Single(host.Main.Alerts).ToString());
            }
            using (var host = new TestHost(l => l["installerVersion"] = "18.1.0.1"))
            {
                Assert.Empty(host.Main.Alerts);
            }
        }

        [Fact]
        public void StorageStatus_TellsTheWorstVolumeState()
        {
            using (var host = new TestHost())
            {
                // With the default layout, the worst volume state gives the error icon and
                // message.
                Assert.Equal("[X]", host.Main.StorageStatus.StatusIcon);
                Assert.Equal("Your storage has an error. See the information for details.", host.Main.StorageStatus.StatusMessage);
            }
            // Removing the array at index 3 is expected to lower the status only to a warning, so
            // the error comes from that array and a milder state remains elsewhere.
            using (var host = new TestHost(l => l["arrays"].AsArray().RemoveAt(3)))
            {
                Assert.Equal("[!]", host.Main.StorageStatus.StatusIcon);
            }
        }

        [Fact]
        public void Overview_ListsTheStorage_AndReloadsWhenItChanges()
        {
            using var host = new TestHost();
            var overview = host.Overview;
            Assert.Equal(new[] { "A0", "A1", "A2", "A3" }, overview.Arrays.Select(a => a.ToString()));
            Assert.Equal(new[] { "System", "Data", "Mirror", "Scratch" }, overview.Volumes.Select(v => v.ToString()));
            Assert.Equal(13, overview.Disks.Count);
            Assert.Equal(2, overview.EmptyPorts.Count);
            Assert.Single(overview.OptaneArrays);
            Assert.Single(overview.HybridDisks);
            Assert.Single(overview.ATAPIDevices);
            Assert.True(overview.SelectedItem.IsSelected);

            // The action is invoked on the storage directly, not through a view. The stub's
            // activity runs synchronously through Task.FromResult and raises Reload, so the change
            // is visible at once without waiting.
            host.Storage.DeleteVolumeAction.InvokeAsyc(host.Volume("Scratch"));

            // The same overview instance is expected to refresh its volumes in place rather than
            // be replaced.
            Assert.Same(overview, host.Overview);
            Assert.Equal(3, overview.Volumes.Count);

            // The slow disk of both the hybrid disk and the accelerated pair is pointed at an id
            // that no disk has, so FindDisk gives null for it. The views are expected to show N/A
            // for the capacity and to count only the one disk that was found.
            using var noSlowDisk = new TestHost(l => { l["hybridDisks"][0]["slowDisk"] = "gone"; l["acceleratedPairs"][0]["slowDisk"] = "gone"; });
            var hybrid = (HybridDiskViewModel)Assert.Single(noSlowDisk.Overview.HybridDisks);
            Assert.Equal("N/A", ((OptaneVolumeViewModel)hybrid.Volume).UsableDriveCapacity);
            var optaneArray = (OptaneArrayViewModel)Assert.Single(noSlowDisk.Overview.OptaneArrays);
            Assert.Equal(("N/A", 1), (optaneArray.TotalSize, optaneArray.Disks.Count));
        }

        [Fact]
        public void VolumeActions_OfferWhatTheStateAllows_AndMarkAFailedVolumeAsNormal()
        {
            using var host = new TestHost();
            var actions = host.VolumeActions("Scratch");
            // Scratch is expected to be failed, so mark-as-normal is offered and rename is not.
            Assert.True(actions.IsMarkAsNormalVisible);
            Assert.False(actions.IsRenameVolumeVisible);

            // The stub allows this change only while the volume is in the failed state, and it
            // sets the state to normal at once.
            actions.MarkAsNormalCommand.Execute(null);

            Assert.Equal(VolumeStateEnum.VSTE_NORMAL, host.Volume("Scratch").State);
            Assert.Equal("Volume Scratch was marked as normal.", host.LastToast);
            // Once Scratch is normal, the rename screen is expected to open for it.
            host.OpenVolumeScreen<RenameVolumeViewModel>("Scratch", VolumeContextEnum.RenameVolume);
        }

        [Fact]
        public void RenameVolume_GivesTheVolumeTheNewName()
        {
            using var host = new TestHost();
            var screen = host.OpenVolumeScreen<RenameVolumeViewModel>("Data", VolumeContextEnum.RenameVolume);
            screen.NewName = "Archive";
            screen.ActionCommand.Execute(null);

            // The volume is read by position, index 1 of the flattened volume list, because it no
            // longer carries the name Data.
            Assert.Equal("Archive", host.Storage.Volumes.ElementAt(1).Name);
            Assert.Equal("Volume Data was renamed.", host.LastToast);
            // After the action, the manage page is expected to return to its storage view.
            Assert.IsType<ManageStorageViewModel>(host.Manage.SelectedContent);
        }

        [Fact]
        public void DeleteVolume_RemovesItAndFreesItsDisks()
        {
            using var host = new TestHost();
            host.OpenVolumeScreen<DeleteVolumeViewModel>("Scratch", VolumeContextEnum.DeleteVolume).ActionCommand.Execute(null);

            Assert.DoesNotContain(host.Storage.Volumes, v => v.Name == "Scratch");
            // s2 is expected to belong to the Scratch array. The stub removes an array when its
            // last volume is deleted and marks every disk of that array free.
            Assert.Equal(DiskUsageEnum.Free, host.Disk("s2").Usage);
            Assert.Equal("Volume Scratch was deleted.", host.LastToast);
        }

        [Fact]
        public void InitializeVolume_RunsToAnInitializedVolume()
        {
            using var host = new TestHost();
            Assert.True(host.VolumeActions("Data").IsInitializeVolumeVisible);
            host.OpenVolumeScreen<InitializeVolumeViewModel>("Data", VolumeContextEnum.InitializeVolume).ActionCommand.Execute(null);

            // Initialization runs in ten delayed steps on a background task, so the test waits
            // until the volume is both initialized and normal again. The stub sets both under one
            // lock at the end, so the two are seen together.
            Eventually(() => host.Volume("Data").IsInitialized && host.Volume("Data").State == VolumeStateEnum.VSTE_NORMAL);
            // The first toast sent is checked, the one given when the action starts.
            Assert.Equal("Volume Data is being initialized.", host.Toast.Sent[0].message);
        }

        [Fact]
        public void VerifyVolume_RunsThroughTheVerification()
        {
            using var host = new TestHost();
            host.OpenVolumeScreen<VerifyVolumeViewModel>("System", VolumeContextEnum.VerifyVolume).ActionCommand.Execute(null);

            // The toast is checked straight after the command, while the verification may still be
            // running; the wait then covers its return to normal.
            Assert.Equal("Volume System is being verified.", host.LastToast);
            Eventually(() => host.Volume("System").State == VolumeStateEnum.VSTE_NORMAL);
        }

        [Fact]
        public void ChangeCacheMode_SetsTheChosenPolicy()
        {
            using var host = new TestHost();
            var screen = host.OpenVolumeScreen<ChangeCacheModeViewModel>("System", VolumeContextEnum.ChangeCacheMode);
            // The action is expected to be disabled until a different policy is chosen.
            Assert.False(screen.IsActionEnabled);
            screen.SelectedCachePolicy = VolumeCachePolicyEnum.WriteBack;
            screen.ActionCommand.Execute(null);

            Assert.Equal(VolumeCachePolicyEnum.WriteBack, host.Volume("System").CachePolicy);
        }

        [Fact]
        public void IncreaseVolumeSize_GrowsTheVolumeIntoTheFreeSpace()
        {
            using var host = new TestHost();
            var screen = host.OpenVolumeScreen<IncreaseVolumeSizeViewModel>("Data", VolumeContextEnum.IncreaseVolumeSize);
            // The maximum is expected to be 1862 GiB. After the change the array's free size is
            // expected to be zero, so the maximum takes up all of the array's free space.
            Assert.Equal(1862 * RaidRules.GiB, screen.MaxVolumeSize);
            // No size is set, so the value the screen starts with, which is expected to be the
            // maximum, is the one applied.
            screen.ActionCommand.Execute(null);

            Eventually(() => host.Volume("Data").TotalSize == 1862 * RaidRules.GiB);
            Assert.Equal(0UL, host.Volume("Data").ArrayModel.FreeSize);
        }

        [Fact]
        public void ChangeRaidType_MigratesTheVolume()
        {
            using var host = new TestHost();
            var screen = host.OpenVolumeScreen<ChangeRaidTypeViewModel>("System", VolumeContextEnum.ChangeRaidType);
            // Only RAID 0 is expected for System. The stub allows a level change only when
            // RaidRules accepts the level for the array's disk count and a controller that is not
            // in AHCI mode supports it.
            Assert.Equal(new[] { RaidLevelEnum.Raid0 }, screen.AvailableRaidLevels);
            // No level is picked, so the only one offered is applied.
            screen.ActionCommand.Execute(null);

            Eventually(() => host.Volume("System").RaidLevel == RaidLevelEnum.Raid0 && host.Volume("System").State == VolumeStateEnum.VSTE_NORMAL);
        }

        [Fact]
        public void RebuildVolume_RebuildsOntoAFittingDisk()
        {
            using var host = new TestHost();
            Assert.True(host.VolumeActions("Mirror").IsRebuildVisible);
            var screen = host.OpenVolumeScreen<RebuildVolumeViewModel>("Mirror", VolumeContextEnum.RebuildVolume);
            // The stub accepts a rebuild disk that is not an array member, has the array's disk
            // type and is at least as large as the smallest member. That is why h2, which is free,
            // and h3, which is a spare, are both listed.
            Assert.Equal(new[] { "h2", "h3" }, screen.DiskToRebuildTo.Select(d => d.GetModel().Id));
            Assert.True(screen.IsRebuildEnabled);

            screen.RebuildVolumeCommand.Execute(null);

            Assert.Equal("The volume is being rebuilt.", host.LastToast);
            Eventually(() => host.Volume("Mirror").State == VolumeStateEnum.VSTE_NORMAL);
            // The stub adds the disk to the array as soon as the rebuild starts, so h2 is a member
            // by the time the volume is normal again.
            Assert.Contains(host.Disk("h2"), host.Volume("Mirror").ArrayModel.DiskList);
        }

        [Fact]
        public void DiskActions_OfferSpareForAFreeDisk_AndClearingForASpare()
        {
            using var host = new TestHost();
            // h2 is free and so can become a spare but has nothing to clear. s0 is expected not to
            // qualify for a spare, and h3, already a spare, can be cleared.
            Assert.True(host.DiskActions("h2").IsMarkAsSpareVisible);
            Assert.False(host.DiskActions("h2").IsClearMetadataVisible);
            Assert.False(host.DiskActions("s0").IsMarkAsSpareVisible);
            Assert.True(host.DiskActions("h3").IsClearMetadataVisible);
        }

        [Fact]
        public void MarkAsSpare_MakesTheDiskASpare()
        {
            using var host = new TestHost();
            host.OpenDiskScreen<MarkAsSpareDiskViewModel>("h2", DiskContextEnum.MarkAsSpareDisk).MarkAsSpareCommand.Execute(null);

            Assert.Equal(DiskUsageEnum.Spare, host.Disk("h2").Usage);
            // The toast names the disk by its model, HDD C, not by its id.
            Assert.Equal("Disk HDD C was marked as spare.", host.LastToast);
        }

        [Fact]
        public void ClearMetadata_FreesTheDisk()
        {
            using var host = new TestHost();
            host.OpenDiskScreen<ClearMetadataViewModel>("h3", DiskContextEnum.ClearMetadata).ActionCommand.Execute(null);

            // The stub allows clearing only for a spare, and clearing sets the disk back to free.
            Assert.Equal(DiskUsageEnum.Free, host.Disk("h3").Usage);
        }

        [Fact]
        public void ArrayActions_OfferWhatTheArrayHasRoomFor()
        {
            using var host = new TestHost();
            // A1 is expected to have room for both a disk and a volume, and A0 for neither. In the
            // stub a volume needs fewer than two volumes in the array and enough free space, and a
            // disk needs every volume's level to allow one more member.
            Assert.True(host.ArrayActions("A1").IsAddDiskVisible);
            Assert.True(host.ArrayActions("A1").IsAddVolumeVisible);
            Assert.False(host.ArrayActions("A0").IsAddDiskVisible);
            Assert.False(host.ArrayActions("A0").IsAddVolumeVisible);
        }

        [Fact]
        public void AddDiskToArray_AddsTheChosenDisk()
        {
            using var host = new TestHost();
            var screen = host.OpenArrayScreen<AddDiskToArrayViewModel>("A1", ArrayContextEnum.AddDiskToArray);
            // The stub lets a disk join only when it is free, is not a system disk and has the
            // array's type; h2 and h4 are expected to meet that.
            Assert.Equal(new[] { "h2", "h4" }, screen.Disks.Select(d => d.GetModel().Id));
            screen.ActionCommand.Execute(null);

            // The disk joins at once, raising the count to three, but the migration of each volume
            // that follows runs in the background, hence the wait.
            Assert.Equal(3, host.Volume("Data").ArrayModel.DiskList.Count);
            Eventually(() => host.Volume("Data").State == VolumeStateEnum.VSTE_NORMAL);
        }

        [Fact]
        public void AddVolumeToArray_CreatesTheVolumeInTheFreeSpace()
        {
            using var host = new TestHost();
            var screen = host.OpenArrayScreen<AddVolumeToArrayViewModel>("A1", ArrayContextEnum.AddVolumeToArray);
            screen.VolumeName = "Backup";
            screen.SelectedRaidLevel = RaidLevelEnum.Raid1;
            // Choosing RAID 1 is expected to set the size to 431 GiB, the largest that the array's
            // free space allows at that level.
            Assert.Equal(431 * RaidRules.GiB, screen.VolumeSize);
            screen.ActionCommand.Execute(null);

            Assert.Equal(RaidLevelEnum.Raid1, host.Volume("Backup").RaidLevel);
            Assert.Equal("Volume Backup was created.", host.LastToast);
        }

        [Fact]
        public void CreateRaidWizard_CreatesTheVolumeAndReturnsToTheStorage()
        {
            using var host = new TestHost();
            // Pages[1] is the RAID page; selecting it shows its first screen, where the type is
            // chosen.
            var page = (RAIDViewModel)host.Main.Pages[1];
            host.Main.SelectedPage = page;
            var selectType = Assert.IsType<RAIDSelectTypeViewModel>(page.SelectedContent);
            // Only the first bus type is expected to be enabled.
            Assert.Equal(new[] { true, false }, selectType.BusTypes.Select(b => b.IsEnabled));
            selectType.VolumeName = "Fast";
            // AvailableRaids[1] is expected to be RAID 1, as the level of the created volume
            // shows.
            selectType.RaidSelectedCommand.Execute(selectType.AvailableRaids[1]);
            selectType.NextCommand.Execute(null);

            var configuration = Assert.IsType<RAIDConfigurationViewModel>(page.SelectedContent);
            // Each disk is checked and then passed to SelectionCommand, so the configuration
            // screen counts it as selected.
            foreach (var disk in configuration.AvailableDisks)
            {
                disk.IsChecked = true;
                configuration.SelectionCommand.Execute(disk);
            }
            // 465 GiB is expected as the largest RAID 1 volume over the selected disks.
            Assert.Equal(465 * RaidRules.GiB, configuration.MaxVolumeSize);
            configuration.IsWriteBackCacheChecked = true;
            configuration.NextCommand.Execute(null);

            // Going back and then forward again must lead to a working confirmation screen, which
            // is why it is looked up anew.
            var confirmation = Assert.IsType<RAIDConfirmationViewModel>(page.SelectedContent);
            confirmation.BackCommand.Execute(null);
            Assert.IsType<RAIDConfigurationViewModel>(page.SelectedContent).NextCommand.Execute(null);
            confirmation = Assert.IsType<RAIDConfirmationViewModel>(page.SelectedContent);
            // Creation stays blocked until the loss of data on the disks is confirmed.
            Assert.False(confirmation.CreateVolumeCommand.CanExecute(null));
            confirmation.DeleteDataChecked = true;
            confirmation.CreateVolumeCommand.Execute(null);

            var volume = host.Volume("Fast");
            Assert.Equal((RaidLevelEnum.Raid1, 465 * RaidRules.GiB, VolumeCachePolicyEnum.WriteBack), (volume.RaidLevel, volume.TotalSize, volume.CachePolicy));
            // Write-back was asked for, so after creating the volume the wizard also sets the
            // cache policy, and the two toasts arrive in this order.
            Assert.Equal(new[] { "Volume Fast was created.", "The cache mode changed from Off to Write back." }, host.Toast.Sent.Select(t => t.message));
            Assert.Same(host.Manage, host.Main.SelectedPage);
            // After creation the manage page is selected and the RAID page goes back to its first
            // screen.
            Assert.IsType<RAIDSelectTypeViewModel>(page.SelectedContent);
        }

        [Fact]
        public void Acceleration_EnablesWithProgress_AndDisablesAfterTheReboot()
        {
            // A 20 ms step keeps the stub's ten progress steps to about 200 ms.
            using var host = new TestHost(l => l["operationStepMilliseconds"] = 20);
            var page = (OptaneViewModel)host.Main.Pages[2];
            var changeMode = Assert.IsType<OptaneChangeModeViewModel>(page.SelectedContent);
            // Performance mode is expected to be preselected. The stub recommends it when the slow
            // disk of the pair is not the system disk.
            Assert.True(changeMode.IsPerformanceModeSelected);
            changeMode.NextCommand.Execute(null);
            Assert.Equal("OptaneEnableWarningView", page.SelectedContent.DataTemplateResourceName);
            Command(page.SelectedContent, "ProceedEnabling").Execute(null);
            // The progress screen is kept so that its last value can be checked after the page
            // moves on.
            var progress = Assert.IsType<OptaneProgressViewModel>(page.SelectedContent);

            Eventually(() => page.SelectedContent is OptaneCompletedViewModel);
            // The progress ends at 100, the value the stub sends together with the completed
            // status.
            Assert.Equal(100u, progress.Progress);
            Assert.Equal("The acceleration was enabled.", host.LastToast);
            ((OptaneCompletedViewModel)page.SelectedContent).RebootCommand.Execute(null);

            // The stub's reboot turns the completed enabling into the enabled state, after which
            // the page is expected to offer the disable confirmation.
            var disable = Assert.IsType<OptaneDisableConfirmationViewModel>(page.SelectedContent);
            disable.IsLastDisableChecked = true;
            disable.DisableCommand.Execute(null);
            Eventually(() => page.SelectedContent is OptaneCompletedViewModel);
            Assert.Equal("The acceleration was disabled.", host.LastToast);
            // Disabling frees both disks of the pair, and n0 is expected to be its fast disk.
            Assert.Equal(DiskUsageEnum.Free, host.Disk("n0").Usage);
        }

        [Fact]
        public void Performance_SwitchesLinkPowerManagement()
        {
            using var host = new TestHost();
            var page = (PerformanceViewModel)host.Main.Pages[3];
            Assert.True(page.IsLPMSwitchEnabled);
            // Setting the property alone is expected to write Lpm to the layout, report success
            // and leave the switch usable.
            page.IsLPMOn = true;

            Assert.True(host.Storage.Layout.Lpm);
            Assert.True(page.IsLPMStatusSuccessfullyChanged);
            Assert.True(page.IsLPMSwitchEnabled);
        }

        [Fact]
        public void Settings_ChangeThePreferences_AndOpenVmdRemapping()
        {
            using var host = new TestHost();
            var settings = (SettingsMainViewModel)host.Main.SettingsMainViewModel;
            var page = Assert.IsType<SettingsViewModel>(settings.SelectedContent);
            Assert.Equal("Notifications are on", page.NotificationStatus);
            page.IsAutomaticRebuildOnHotPlugEnabled = false;
            page.IsInformationWindowEnabled = false;
            // Opening the notification settings is expected only to record a request on
            // host.System.
            page.OpenNotificationsSettings.Execute(null);
            page.VMDRemappingCommand.Execute(null);

            Assert.False(host.Storage.Layout.RebuildOnHotPlug);
            Assert.False(host.Storage.Layout.InformationWindow);
            Assert.Equal("notification settings opened", Assert.Single(host.System.Requests));
            Assert.IsType<SettingsVMDRemappingViewModel>(settings.SelectedContent);

            // Switching to settings and back must not subscribe the page again: the private event
            // field is read through reflection and has to hold exactly one handler.
            host.Main.SwitchMainContext(MainContextEnum.Settings);
            host.Main.SwitchMainContext(MainContextEnum.Info);
            var statusHandlers = (Delegate)typeof(SettingsModel).GetField(nameof(SettingsModel.SettingsStatusUpdated), BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(host.Container.Resolve<ISettingsModel>());
            Assert.Single(statusHandlers.GetInvocationList());

            // A null rebuildOnHotPlug makes the setting unknown. Assigning true is then expected
            // to raise PropertyChanged but leave the value null.
            using var unknown = new TestHost(l => l["rebuildOnHotPlug"] = null);
            var unknownPage = (SettingsViewModel)((SettingsMainViewModel)unknown.Main.SettingsMainViewModel).SelectedContent;
            var changed = new List<string>();
            unknownPage.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            unknownPage.IsAutomaticRebuildOnHotPlugEnabled = true;
            Assert.Contains(nameof(SettingsViewModel.IsAutomaticRebuildOnHotPlugEnabled), changed);
            Assert.Null(unknownPage.IsAutomaticRebuildOnHotPlugEnabled);
        }

        [Fact]
        public void VmdRemapping_SchedulesTheRemappingAndRestarts()
        {
            using var host = new TestHost();
            var settings = (SettingsMainViewModel)host.Main.SettingsMainViewModel;
            settings.SwitchContext(SettingsContextEnum.VMDRemapping, null);
            var page = Assert.IsType<SettingsVMDRemappingViewModel>(settings.SelectedContent);
            // The remapping is checked before the restart. The expected requests show that the
            // scheduling is recorded before the reboot.
            page.VMDRemappingChecked = true;
            page.RestartCommand.Execute(null);
            page.BackCommand.Execute(null);

            Assert.True(host.Storage.Layout.VmdRemapScheduled);
            Assert.Equal(new[] { "VMD remapping scheduled", "reboot" }, host.System.Requests);
            // Back is expected to return to the main settings page.
            Assert.IsType<SettingsViewModel>(settings.SelectedContent);
        }

        [Fact]
        public void About_ShowsTheVersionsAndOpensANoticesLicence()
        {
            using var host = new TestHost();
            var about = (AboutViewModel)host.Main.Pages[5];
            var application = Assert.IsType<AboutApplicationViewModel>(about.SelectedContent);
            Assert.Equal(("Storage Management", "1.0.0", "18.7.6.1010"), (application.FullName, application.ProductVersion, application.DriverVersion));
            Assert.StartsWith("Copyright", application.Copyright);
            // The notices are expected in this order; the first one, Autofac, is the one opened
            // below.
            Assert.Equal(new[] { "Autofac", "NLog" }, application.CopyrightNotices.Select(n => n.ComponentName));

            application.ShowLicenceDetailsCommand.Execute(application.CopyrightNotices.First());
            var licence = Assert.IsType<LicenceDetailsViewModel>(about.SelectedContent);
            Assert.Equal("Autofac", licence.Name);
            // Back is expected to return from the licence to the application page.
            licence.BackCommand.Execute(null);
            Assert.IsType<AboutApplicationViewModel>(about.SelectedContent);
        }
    }
}
