/*
 * Checks the storage tool's rules and screens against stub data, using xUnit. VerifierTests gives
 * each verifier built models that pass and fail, and reads back the error codes and the resource
 * texts the verifiers and screens show. RaidModelTests walks the volume-creation models from bus
 * and level selection through disk choice, size and strip size to confirmation. ScreenTests runs
 * the view models inside a TestHost whose JSON layout each test can edit, then forces refusals,
 * backs, cancels and storage reloads and checks which screen and message follow. The Disk and
 * Volume helpers are shared, so their default sizes fix the arithmetic of several tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Exceptions;
using RstInterfaces.Optane.Models;
using RstInterfaces.Utils;
using RstModels;
using RstStubs;
using RstUtils;
using RstUtils.Verifiers;
using RstViewModels.Informations.Notes;
using RstViewModels.Manage;
using RstViewModels.Optane;
using RstViewModels.Performance;
using RstViewModels.RAID;
using RstViewModels.Settings;
using Autofac;
using Xunit;
using static RstTests.TestHost;

namespace RstTests
{
    /// <summary>
    /// The verifiers' rules, each with the ways a value fails it.
    /// </summary>
    public class VerifierTests
    {
        /// <summary>
        /// One fetcher serves every verifier here and supplies the texts asserted as error
        /// messages, such as the empty-name message.
        /// </summary>
        static readonly ResourceFetcher Fetcher = new ResourceFetcher();

        /// <summary>
        /// Builds a disk of the given usage and size, by default a 100 GiB HDD that is not the
        /// system disk. A missing id becomes a fresh GUID, so disks built without a name get
        /// distinct ids.
        /// </summary>
        internal static DiskModel Disk(DiskUsageEnum usage, double gib = 100, DiskTypeEnum type = DiskTypeEnum.HDD, bool system = false, string id = null)
            => new DiskModel { Id = id ?? System.Guid.NewGuid().ToString(), Usage = usage, TotalSize = (ulong)(gib * RaidRules.GiB), Type = type, IsSystemDisk = system };

        /// <summary>
        /// Builds a volume on an array of the given number of member disks, each a default 100 GiB
        /// HDD, so the array holds disks × 100 GiB. For example, two disks under a 200 GiB volume
        /// leave no room, which the grow test relies on.
        /// </summary>
        static VolumeModel Volume(RaidLevelEnum level, VolumeStateEnum state, int disks, double volumeGiB)
        {
            var array = new ArrayModel();
            array.DiskList.AddRange(Enumerable.Range(0, disks).Select(_ => Disk(DiskUsageEnum.ArrayMember)));
            var volume = new VolumeModel { RaidLevel = level, State = state, TotalSize = (ulong)(volumeGiB * RaidRules.GiB), ArrayModel = array };
            // The volume points to its array and is also added to the array's list, so code that
            // walks from the array back to its volumes finds it.
            array.VolumeList.Add(volume);
            return volume;
        }

        [Fact]
        public void VolumeName_IsShortAndOfPlainCharacters()
        {
            var verifier = new VolumeNameVerifier(Fetcher);
            // The default name of a fresh RAIDDataModel must pass, and a passing check leaves no
            // error and an empty message.
            Assert.True(verifier.Validate(new RAIDDataModel().VolumeName));
            Assert.Equal((false, ""), (verifier.HasError, verifier.ErrorMessage));
            Assert.True(verifier.Validate("Data 2-b_c"));

            // A blank name fails with HasError set and the user-facing message, and the overloads
            // with codes report one code for each broken rule.
            Assert.False(verifier.Validate(" "));
            Assert.Equal((true, "Enter a name."), (verifier.HasError, verifier.ErrorMessage));
            // Seventeen characters is past the length limit. "Data 2-b_c" above shows that spaces,
            // digits, hyphens and underscores are allowed, while a slash is not.
            Assert.False(verifier.Validate(new string('a', 17), out var codes));
            Assert.Equal(new[] { ErrorCode.NameTooLong }, codes);
            Assert.False(verifier.Validate("a/b", out codes));
            Assert.Equal(new[] { ErrorCode.NameInvalidCharacters }, codes);
        }

        [Fact]
        public void SpareDisk_IsFreeAndNotTheSystemDisk()
        {
            // A spare must be a free disk, and an array member or the system disk is each refused
            // with its own code.
            var verifier = new SpareDiskVerifier(Fetcher);
            Assert.True(verifier.Validate(Disk(DiskUsageEnum.Free)));
            Assert.False(verifier.Validate(Disk(DiskUsageEnum.ArrayMember), out var codes));
            Assert.Equal(new[] { ErrorCode.DiskNotFree }, codes);
            Assert.False(verifier.Validate(Disk(DiskUsageEnum.Free, system: true), out codes));
            Assert.Equal(new[] { ErrorCode.DiskIsSystemDisk }, codes);
        }

        [Fact]
        public void RebuildTarget_IsAFreeOrSpareDiskOfTheTypeAndLargeEnough()
        {
            var verifier = new DiskForVolumeRebuildVerifier(Fetcher);
            // A degraded RAID 1 with one remaining 100 GiB member and a 100 GiB volume. A 100 GiB
            // spare and a 200 GiB free disk both pass.
            var volume = Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_DEGRADED, 1, 100);
            Assert.True(verifier.Validate((Disk(DiskUsageEnum.Spare), volume)));
            Assert.True(verifier.Validate((Disk(DiskUsageEnum.Free, 200), volume)));

            Assert.False(verifier.Validate((Disk(DiskUsageEnum.ArrayMember), volume), out var codes));
            Assert.Equal(new[] { ErrorCode.DiskNotFree }, codes);
            // The members are HDDs, so an SSD counts as another bus. A 50 GiB free disk is below
            // the 100 GiB it must carry and fails as too small.
            Assert.False(verifier.Validate((Disk(DiskUsageEnum.Free, type: DiskTypeEnum.SSD), volume), out codes));
            Assert.Equal(new[] { ErrorCode.DiskOnOtherBus }, codes);
            Assert.False(verifier.Validate((Disk(DiskUsageEnum.Free, 50), volume), out codes));
            Assert.Equal(new[] { ErrorCode.DiskTooSmall }, codes);
        }

        [Fact]
        public void VolumeStates_DecideGrowingMarkingAsNormalAndRebuilding()
        {
            var increase = new VerifierIncreaseVolumeSize(Fetcher);
            // Two 100 GiB members hold 200 GiB, so a 100 GiB RAID 0 volume can grow, while a 200
            // GiB one has no free space left.
            Assert.True(increase.Validate(Volume(RaidLevelEnum.Raid0, VolumeStateEnum.VSTE_NORMAL, 2, 100)));
            Assert.False(increase.Validate(Volume(RaidLevelEnum.Raid0, VolumeStateEnum.VSTE_NORMAL, 2, 200), out var codes));
            Assert.Equal(new[] { ErrorCode.NoFreeSpace }, codes);
            // A degraded RAID 1 using only 50 of its 100 GiB still fails, and only on its state.
            Assert.False(increase.Validate(Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_DEGRADED, 2, 50), out codes));
            Assert.Equal(new[] { ErrorCode.VolumeNotNormal }, codes);

            var markAsNormal = new VerifierMarkAsNormalVolume(Fetcher);
            // Marking as normal is offered for a failed volume and refused for one that is already
            // normal.
            Assert.True(markAsNormal.Validate(Volume(RaidLevelEnum.Raid0, VolumeStateEnum.VSTE_FAILED, 2, 100)));
            Assert.False(markAsNormal.Validate(Volume(RaidLevelEnum.Raid0, VolumeStateEnum.VSTE_NORMAL, 2, 100)));

            // The rebuild verifier takes the candidate disks up front. One 100 GiB spare is enough
            // for a degraded 100 GiB mirror, but a failed volume is not rebuilt.
            var rebuild = new VerifierRebuildVolume(Fetcher, new[] { Disk(DiskUsageEnum.Spare) });
            Assert.True(rebuild.Validate(Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_DEGRADED, 1, 100)));
            Assert.False(rebuild.Validate(Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_FAILED, 1, 100)));
            // With only a 50 GiB free disk on offer, no candidate is large enough, so the code is
            // NoRebuildDisk rather than the per-disk DiskTooSmall.
            Assert.False(new VerifierRebuildVolume(Fetcher, new[] { Disk(DiskUsageEnum.Free, 50) }).Validate(Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_DEGRADED, 1, 100), out codes));
            Assert.Equal(new[] { ErrorCode.NoRebuildDisk }, codes);
        }

        [Fact]
        public void ChangeRaidType_NeedsANormalVolumeAndALevelItsDisksAllow()
        {
            var verifier = new VerifierChangeRaidType(Fetcher);
            // A normal two-disk RAID 1 has another level it can move to.
            Assert.True(verifier.Validate(Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_NORMAL, 2, 100)));
            // TargetLevels depends on the level and the disk count. A three-disk RAID 0 and a
            // four-disk RAID 10 may both become RAID 5, while a three-disk RAID 5 has nowhere to
            // go.
            Assert.Equal(new[] { RaidLevelEnum.Raid5 }, VerifierChangeRaidType.TargetLevels(Volume(RaidLevelEnum.Raid0, VolumeStateEnum.VSTE_NORMAL, 3, 100)));
            Assert.Equal(new[] { RaidLevelEnum.Raid5 }, VerifierChangeRaidType.TargetLevels(Volume(RaidLevelEnum.Raid10, VolumeStateEnum.VSTE_NORMAL, 4, 100)));
            Assert.Empty(VerifierChangeRaidType.TargetLevels(Volume(RaidLevelEnum.Raid5, VolumeStateEnum.VSTE_NORMAL, 3, 100)));

            // A two-disk RAID 0 has no target level and gives NoOtherLevel, while a mirror under
            // migration fails on its state instead.
            Assert.False(verifier.Validate(Volume(RaidLevelEnum.Raid0, VolumeStateEnum.VSTE_NORMAL, 2, 100), out var codes));
            Assert.Equal(new[] { ErrorCode.NoOtherLevel }, codes);
            Assert.False(verifier.Validate(Volume(RaidLevelEnum.Raid1, VolumeStateEnum.VSTE_MIGRATION, 2, 100), out codes));
            Assert.Equal(new[] { ErrorCode.VolumeNotNormal }, codes);
        }

        [Fact]
        public void AcceleratedPair_NeedsBothDisksWithTheSmallerOneFast()
        {
            var verifier = new IsOptaneSupportedInDisk(Fetcher);
            // An accelerated pair passes only when both disks are set and the fast disk is the
            // smaller, here 16 GiB against 500 GiB. A missing fast disk or swapped sizes fail.
            Assert.True(verifier.Validate(new OptaneControllerModel { FastDisk = Disk(DiskUsageEnum.ArrayMember, 16), SlowDisk = Disk(DiskUsageEnum.ArrayMember, 500) }));
            Assert.False(verifier.Validate(new OptaneControllerModel { SlowDisk = Disk(DiskUsageEnum.ArrayMember, 500) }));
            Assert.False(verifier.Validate(new OptaneControllerModel { FastDisk = Disk(DiskUsageEnum.ArrayMember, 500), SlowDisk = Disk(DiskUsageEnum.ArrayMember, 16) }));
        }

        [Fact]
        public void ResourceFetcher_HasEveryKeysText_AndTellsWhenAnEnumHasNone()
        {
            var keys = System.Enum.GetValues(typeof(ResourceKeys)).Cast<ResourceKeys>();
            // Every ResourceKeys value must map to non-empty text, so adding a key without text
            // breaks this test.
            Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(Fetcher.Fetch(k))));
            Assert.Equal((true, "RAID 5"), Fetcher.TryGetEnumString(RaidLevelEnum.Raid5));
            // When no text exists, TryGetEnumString returns false with the enum value's own name,
            // while GetEnumString throws KeyNotFoundException for the same value.
            Assert.Equal((false, "IDLE"), Fetcher.TryGetEnumString(OptaneStatusEnum.IDLE));
            Assert.Throws<KeyNotFoundException>(() => Fetcher.GetEnumString(OptaneStatusEnum.IDLE));
            // GetAppResourceObject returns the resource with true, or null with false for an
            // unknown key.
            Assert.Equal(((object)"[OK]", true), Fetcher.GetAppResourceObject("OkIcon"));
            Assert.Equal((null, false), Fetcher.GetAppResourceObject("NoIcon"));
        }
    }

    /// <summary>
    /// The rules of RAID volume creation: buses and levels, disks, preservation, sizes and strips.
    /// </summary>
    public class RaidModelTests
    {
        /// <summary>
        /// A SATA controller offering all four levels. The tests below reuse it, and its level
        /// order fixes the order of the expected booleans.
        /// </summary>
        static readonly ControllerModel Sata = new ControllerModel { Type = ControllerTypeEnum.SATA, SupportedRaidLevels = new[] { RaidLevelEnum.Raid0, RaidLevelEnum.Raid1, RaidLevelEnum.Raid10, RaidLevelEnum.Raid5 } };

        /// <summary>
        /// Free disks get ids d0, d1 and so on in the order of the sizes given, so tests can tell
        /// them apart and match them by position.
        /// </summary>
        static List<IDiskModel> FreeDisks(params double[] sizes) => sizes.Select((s, i) => (IDiskModel)VerifierTests.Disk(DiskUsageEnum.Free, s, id: "d" + i)).ToList();

        /// <summary>
        /// Creates a configuration for an HDD volume of the given level and selects every given
        /// disk in order. Any limit on how many disks are taken is left to the model.
        /// </summary>
        static RAIDConfigurationModel Configure(RaidLevelEnum level, List<IDiskModel> disks)
        {
            var configuration = new RAIDConfigurationModel(new RAIDDataModel { RaidLevel = level, BusType = DiskTypeEnum.HDD }, disks);
            disks.ForEach(configuration.SelectDisk);
            return configuration;
        }

        [Fact]
        public void Selection_OffersTheBusesAndTheLevelsTheirFreeDisksAllow()
        {
            var disks = FreeDisks(100, 100);
            // Adds a free NVMe disk on a PCIe controller and an SSD already in an array. The
            // expected buses leave out SSD, whose only disk is an array member.
            disks.Add(new DiskModel { Type = DiskTypeEnum.NVMe, ControllerType = ControllerTypeEnum.PCIe, Usage = DiskUsageEnum.Free });
            disks.Add(new DiskModel { Type = DiskTypeEnum.SSD, Usage = DiskUsageEnum.ArrayMember });
            var selection = new RAIDSelectionModel(new RAIDDataModel(), disks, new[] { Sata });
            Assert.Equal(new[] { DiskTypeEnum.HDD, DiskTypeEnum.NVMe }, selection.AvailableBuses);
            // The NVMe bus is listed but unsupported, since the only controller given is SATA.
            Assert.Equal((true, false), (selection.IsBusSupported(DiskTypeEnum.HDD), selection.IsBusSupported(DiskTypeEnum.NVMe)));
            // With two free HDDs, RAID 0 and 1 are enabled and RAID 10 and 5 are not, in the
            // controller's level order. Four free disks enable all four levels.
            Assert.Equal(new[] { true, true, false, false }, Sata.SupportedRaidLevels.Select(selection.IsRaidEnable));

            var four = new RAIDSelectionModel(new RAIDDataModel(), FreeDisks(100, 100, 100, 100), new[] { Sata });
            Assert.All(Sata.SupportedRaidLevels, l => Assert.True(four.IsRaidEnable(l)));

            // The same controller in AHCI mode supports no HDD RAID.
            var ahci = new ControllerModel { Type = ControllerTypeEnum.SATA, IsAHCIMode = true, SupportedRaidLevels = Sata.SupportedRaidLevels };
            Assert.False(new RAIDSelectionModel(new RAIDDataModel(), disks, new[] { ahci }).IsBusSupported(DiskTypeEnum.HDD));
        }

        [Fact]
        public void Selection_DropsTheChosenDisksWhenTheLevelChanges()
        {
            var disks = FreeDisks(100, 100);
            // The data already holds one chosen disk for RAID 1.
            var data = new RAIDDataModel { RaidLevel = RaidLevelEnum.Raid1, BusType = DiskTypeEnum.HDD };
            data.SelectedDisks.Add(disks[0]);
            var selection = new RAIDSelectionModel(data, disks, new[] { Sata });
            // UpdateConfig returns the shared data object itself and keeps the chosen disks while
            // the level is unchanged. Choosing another level empties the selection.
            Assert.Same(data, selection.UpdateConfig());
            Assert.Single(data.SelectedDisks);

            selection.SelectedRaidLevel = RaidLevelEnum.Raid0;
            selection.UpdateConfig();
            Assert.Empty(data.SelectedDisks);
        }

        [Theory]
        [InlineData(RaidLevelEnum.Raid0, new[] { 100.0, 200, 300 }, 300)]
        [InlineData(RaidLevelEnum.Raid1, new[] { 100.0, 200 }, 100)]
        [InlineData(RaidLevelEnum.Raid10, new[] { 100.0, 100, 200, 200 }, 200)]
        [InlineData(RaidLevelEnum.Raid5, new[] { 100.0, 200, 300 }, 200)]
        public void Configuration_SizeRangesFromOneGiBToWhatTheLevelMakesOfTheSmallestDisk(RaidLevelEnum level, double[] sizes, double maxGiB)
        {
            // The expected maxima are worked from the smallest disk. RAID 0 over 100, 200 and 300
            // gives 3 × 100 = 300. RAID 1 over 100 and 200 gives 100. RAID 10 over four disks with
            // a smallest of 100 gives 4 × 100 / 2 = 200. RAID 5 over three disks gives (3 − 1) ×
            // 100 = 200. The size starts at the maximum.
            var configuration = Configure(level, FreeDisks(sizes));
            Assert.Equal((ulong)(maxGiB * RaidRules.GiB), configuration.MaxVolumeSize);
            Assert.Equal(configuration.MaxVolumeSize, configuration.VolumeSize);
            Assert.Equal(RaidRules.GiB, configuration.MinVolumeSize);

            // A size of zero is raised to the one GiB minimum, and the configuration stays
            // complete.
            configuration.SetVolumeSize(0);
            Assert.Equal(RaidRules.GiB, configuration.VolumeSize);
            Assert.True(configuration.CanGetConfig());
        }

        [Fact]
        public void Configuration_TakesNoMoreDisksThanTheLevelUses()
        {
            var disks = FreeDisks(100, 100, 100);
            // One disk is too few for RAID 1, so the configuration cannot be finished and offers
            // no size.
            var configuration = Configure(RaidLevelEnum.Raid1, disks.Take(1).ToList());
            Assert.True(configuration.IsNotEnoughDisks);
            Assert.False(configuration.CanGetConfig());
            Assert.Equal(0UL, configuration.MaxVolumeSize);

            // Selecting all three disks for RAID 1 keeps only the first two. The third cannot be
            // added, while a disk already chosen stays selectable.
            configuration = new RAIDConfigurationModel(new RAIDDataModel { RaidLevel = RaidLevelEnum.Raid1, BusType = DiskTypeEnum.HDD }, disks);
            disks.ForEach(configuration.SelectDisk);
            Assert.Equal(2, configuration.SelectedDisks.Count());
            Assert.False(configuration.CanBeSelected(disks[2]));
            Assert.True(configuration.CanBeSelected(disks[0]));
        }

        [Fact]
        public void Configuration_KeepsTheSystemDisksData_AndThenInitializesNoParity()
        {
            // The first and smallest disk is made the system disk before the disks are selected.
            var disks = FreeDisks(100, 300, 300);
            ((DiskModel)disks[0]).IsSystemDisk = true;
            // Selecting the system disk makes it the preserved disk and the only preservable one,
            // and the minimum size rises to its whole 100 GiB.
            var configuration = Configure(RaidLevelEnum.Raid5, disks);
            Assert.Same(disks[0], configuration.PreservedDisk);
            Assert.Equal(new[] { disks[0] }, configuration.PreservableDisks);
            Assert.Equal(100 * RaidRules.GiB, configuration.MinVolumeSize);
            // With a preserved disk, parity initialization is off, and a request to turn it on is
            // ignored.
            Assert.False(configuration.IsInitializationParityEnable);
            configuration.SetVolumeInitialization(true);
            Assert.False(configuration.IsInitializationParityChecked);

            // Clearing the preserved disk does not release the system disk, and the configuration
            // is still complete.
            configuration.SetPreservedDisk(null);
            Assert.Same(disks[0], configuration.PreservedDisk);
            Assert.True(configuration.CanGetConfig());
        }

        [Fact]
        public void Configuration_OffersTheLevelsStripSizes()
        {
            // RAID 1 takes no strip size, while RAID 5 offers 16 to 128 KB.
            Assert.False(Configure(RaidLevelEnum.Raid1, FreeDisks(100, 100)).IsStripSizeSupported);
            var raid5 = Configure(RaidLevelEnum.Raid5, FreeDisks(100, 100, 100));
            Assert.Equal(new[] { StripSizeEnum.Size16KB, StripSizeEnum.Size32KB, StripSizeEnum.Size64KB, StripSizeEnum.Size128KB }, raid5.AvailableStripSizes);
            // A size outside the offered list, here 4 KB, is ignored and the earlier choice of 128
            // KB stays. With no system disk, RAID 5 allows parity initialization.
            raid5.SetStripSize(StripSizeEnum.Size128KB);
            raid5.SetStripSize(StripSizeEnum.Size4KB);
            Assert.Equal(StripSizeEnum.Size128KB, raid5.SelectedStripSize);
            Assert.True(raid5.IsInitializationParityEnable);
        }

        [Fact]
        public async Task Confirmation_AnswersFailureWhenTheServiceRefusesTheVolume()
        {
            // A TestHost builds the stub storage and screens and is disposed at the end of the
            // test.
            using var host = new TestHost();
            var data = new RAIDDataModel { RaidLevel = RaidLevelEnum.Raid1, Size = RaidRules.GiB };
            // The mirror uses the host's disks h0 and h1 at the one GiB minimum size.
            data.SelectedDisks.Add(host.Disk("h0"));
            data.SelectedDisks.Add(host.Disk("h1"));
            // The host storage is passed for both service parameters.
            using var confirmation = new RAIDConfirmationModel(data, host.Storage, host.Storage);
            // The model's own checks pass, so the failure below comes from the storage refusing
            // the creation.
            Assert.True(confirmation.CanCreateVolume());

            // A refused creation answers false with no volume, and the later write-back cache and
            // parity initialization steps answer false too.
            Assert.Equal((false, (IVolumeModel)null), await confirmation.CreateVolume());
            Assert.False((await confirmation.SetWriteBackCache()).Item1);
            Assert.False((await confirmation.InitializeParity()).Item1);
        }
    }

    /// <summary>
    /// The wizard's and the screens' paths off the straight road: back, refusal, reload.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// Drives the creation wizard to its confirmation screen. It chooses the second offered
        /// level, then checks and selects every offered disk. It goes back to the level screen and
        /// forward again, selects the disks on the configuration screen now shown, and moves on.
        /// The confirmation is returned with its delete-data box ticked.
        /// </summary>
        static RAIDConfirmationViewModel ToConfirmation(TestHost host, RAIDViewModel page)
        {
            var selectType = (RAIDSelectTypeViewModel)page.SelectedContent;
            selectType.RaidSelectedCommand.Execute(selectType.AvailableRaids[1]);
            selectType.NextCommand.Execute(null);
            var configuration = (RAIDConfigurationViewModel)page.SelectedContent;
            foreach (var disk in configuration.AvailableDisks)
            {
                disk.IsChecked = true;
                configuration.SelectionCommand.Execute(disk);
            }
            // Going back must land on the level screen, and the configuration screen shown after
            // Next is read again from the page rather than reused.
            configuration.BackCommand.Execute(null);
            Assert.IsType<RAIDSelectTypeViewModel>(page.SelectedContent);
            ((RAIDSelectTypeViewModel)page.SelectedContent).NextCommand.Execute(null);
            configuration = (RAIDConfigurationViewModel)page.SelectedContent;
            foreach (var disk in configuration.AvailableDisks)
            {
                disk.IsChecked = true;
                configuration.SelectionCommand.Execute(disk);
            }
            configuration.NextCommand.Execute(null);
            var confirmation = (RAIDConfirmationViewModel)page.SelectedContent;
            // The delete-data acknowledgement is set on the confirmation that is handed back.
            confirmation.DeleteDataChecked = true;
            return confirmation;
        }

        [Fact]
        public void Wizard_GoesBack_AndReportsAVolumeTheServiceRefused()
        {
            using var host = new TestHost();
            // The RAID wizard is the second page of the main view model.
            var page = (RAIDViewModel)host.Main.Pages[1];
            // Back from confirmation returns to configuration, and Next then builds a confirmation
            // that must be acknowledged again.
            ToConfirmation(host, page).BackCommand.Execute(null);
            Assert.IsType<RAIDConfigurationViewModel>(page.SelectedContent);
            ((RAIDConfigurationViewModel)page.SelectedContent).NextCommand.Execute(null);
            var confirmation = Assert.IsType<RAIDConfirmationViewModel>(page.SelectedContent);
            confirmation.DeleteDataChecked = true;

            // Disk h2 is turned into an array member before creating, and the service then refuses
            // the volume.
            host.Disk("h2").Usage = DiskUsageEnum.ArrayMember;
            confirmation.CreateVolumeCommand.Execute(null);

            // Exactly one toast is sent, naming the volume by its default name, and the wizard
            // restarts at the level screen.
            Assert.Equal("Volume Volume_0000 could not be created.", Assert.Single(host.Toast.Sent).message);
            Assert.IsType<RAIDSelectTypeViewModel>(page.SelectedContent);
        }

        [Fact]
        public void Wizard_StartsOverWhenTheStorageChangesBeforeTheVolumeIsCreated()
        {
            using var host = new TestHost();
            var page = (RAIDViewModel)host.Main.Pages[1];
            ToConfirmation(host, page);
            // A storage change event while the confirmation is open sends the wizard back to its
            // first screen.
            host.Storage.Changed();
            Assert.IsType<RAIDSelectTypeViewModel>(page.SelectedContent);
        }

        [Fact]
        public void ManageScreens_ReportARefusedAction_AndReturnOnReload()
        {
            using var host = new TestHost();
            // Opens the rename screen for volume Data. Keeping the same name or using a slash
            // leaves the action disabled, and the slash also sets the verifier's error.
            var rename = host.OpenVolumeScreen<RenameVolumeViewModel>("Data", VolumeContextEnum.RenameVolume);
            rename.NewName = "Data";
            Assert.False(rename.IsActionEnabled);
            rename.NewName = "a/b";
            Assert.False(rename.IsActionEnabled);
            Assert.True(rename.NameVerifier.HasError);
            rename.NewName = "Archive";
            // Emptying the volume list of Data's array makes the rename fail. The toast reports
            // it, and the manage page returns to its storage view.
            host.Volume("Data").ArrayModel.VolumeList.Clear();
            rename.ActionCommand.Execute(null);
            Assert.Equal("Volume Data could not be renamed.", host.LastToast);
            Assert.IsType<ManageStorageViewModel>(host.Manage.SelectedContent);

            var rebuild = host.OpenVolumeScreen<RebuildVolumeViewModel>("Mirror", VolumeContextEnum.RebuildVolume);
            // Taking disk h2 for an array before starting makes the rebuild of Mirror fail with
            // its own toast.
            host.Disk("h2").Usage = DiskUsageEnum.ArrayMember;
            rebuild.RebuildVolumeCommand.Execute(null);
            Assert.Equal("The rebuild could not be started.", host.LastToast);

            // A storage change while a manage screen is open returns to the storage view.
            host.OpenVolumeScreen<VerifyVolumeViewModel>("System", VolumeContextEnum.VerifyVolume);
            host.Storage.Changed();
            Assert.IsType<ManageStorageViewModel>(host.Manage.SelectedContent);
        }

        [Fact]
        public void VolumeActions_FollowTheVolumesState()
        {
            using var host = new TestHost();
            // Which actions show depends on the volume. System cannot be deleted and shows the
            // flushing option. Data can be deleted and initialized but not verified. Mirror has no
            // flushing option.
            var system = host.VolumeActions("System");
            Assert.Equal((false, true, true, false), (system.IsDeleteVolumeVisible, system.IsRenameVolumeVisible, system.IsVerifyVolumeVisible, system.IsCancelVisible));
            Assert.True(system.WindowFlushingBufferCheck.IsVisible);
            var data = host.VolumeActions("Data");
            Assert.Equal((true, false, true), (data.IsDeleteVolumeVisible, data.IsVerifyVolumeVisible, data.IsInitializeVolumeVisible));
            Assert.False(host.VolumeActions("Mirror").WindowFlushingBufferCheck.IsVisible);
        }

        [Fact]
        public void VolumeActions_CancelARunningVerification_AndRevertARefusedFlushingChange()
        {
            // Stretches each operation step so that the verification started below is still
            // running when the actions are read.
            using var host = new TestHost(l => l["operationStepMilliseconds"] = 100000);
            // The verification is started on System and left running.
            host.Storage.VerifyVolumeAction.InvokeAsyc(host.Volume("System"));
            var actions = host.VolumeActions("System");
            // While it runs, Cancel shows and the other actions are disabled.
            Assert.True(actions.IsCancelVisible);
            Assert.False(actions.IsActionsEnabled);

            // Unchecking flushing on System is refused, so the box reverts to checked and the
            // toast reports the failure.
            actions.WindowFlushingBufferCheck.IsChecked = false;
            actions.ChangeWindowFlushingStateCommand.Execute(null);
            Assert.True(actions.WindowFlushingBufferCheck.IsChecked);
            Assert.Equal("Could not enable the setting.", host.LastToast);

            // Cancelling ends the verification, and the volume is back to normal.
            actions.CancelCommand.Execute(null);
            Assert.Equal(VolumeStateEnum.VSTE_NORMAL, host.Volume("System").State);

            actions = host.VolumeActions("Data");
            // On Data the change goes through, the volume flag follows, and a success toast names
            // the new state.
            actions.WindowFlushingBufferCheck.IsChecked = true;
            actions.ChangeWindowFlushingStateCommand.Execute(null);
            Assert.True(host.Volume("Data").WindowsFlushingEnabled);
            Assert.Equal("The setting was changed: enable.", host.LastToast);

            actions = host.VolumeActions("Mirror");
            // On Mirror the change is refused, and the box is left null, neither checked nor
            // unchecked.
            actions.WindowFlushingBufferCheck.IsChecked = true;
            actions.ChangeWindowFlushingStateCommand.Execute(null);
            Assert.Null(actions.WindowFlushingBufferCheck.IsChecked);
            Assert.Equal("Could not disable the setting.", host.LastToast);
        }

        [Fact]
        public void Acceleration_ShowsTheFailedChecks_AndLandsOnAScreenFromEveryBackOrCancel()
        {
            // With the CPU and OS support flags false, the acceleration page opens on the checker,
            // which lists one entry per failed check by automation id.
            using (var host = new TestHost(l => l["acceleration"]["support"] = new JsonObject { ["cpu"] = false, ["os"] = false }))
            {
                var checker = Assert.IsType<OptaneCheckerViewModel>(((OptaneViewModel)host.Main.Pages[2]).SelectedContent);
                Assert.Equal(new[] { "CPU_CHECK_FAILED", "OS_CHECK_FAILED" }, checker.CheckViewModels.Select(c => c.AutomationId));
            }
            // An empty acceleration section with the first controller in AHCI mode shows only the
            // AHCI check.
            using (var host = new TestHost(l => { l["acceleration"] = new JsonObject(); l["controllers"][0]["ahciMode"] = true; }))
            {
                var checker = Assert.IsType<OptaneCheckerViewModel>(((OptaneViewModel)host.Main.Pages[2]).SelectedContent);
                Assert.Equal("AHCI_CHECK_FAILED", Assert.Single(checker.CheckViewModels).AutomationId);
            }
            using (var host = new TestHost())
            {
                // With the default layout the page opens on the mode screen, and Back must leave a
                // mode screen in place, as the cast requires. Next moves to a screen whose
                // CancelEnabling command, reached through TestHost's Command helper, leads back to
                // the mode screen.
                var page = (OptaneViewModel)host.Main.Pages[2];
                ((OptaneChangeModeViewModel)page.SelectedContent).BackCommand.Execute(null);
                ((OptaneChangeModeViewModel)page.SelectedContent).NextCommand.Execute(null);
                Command(page.SelectedContent, "CancelEnabling").Execute(null);
                Assert.IsType<OptaneChangeModeViewModel>(page.SelectedContent);

                // Switching the page to the disable context with the container's model and then
                // confirming also ends on the mode screen.
                page.SwitchContext(OptaneStatusEnum.Disable, host.Container.Resolve<IOptaneModel>());
                ((OptaneDisableConfirmationViewModel)page.SelectedContent).DisableCommand.Execute(null);
                Assert.IsType<OptaneChangeModeViewModel>(page.SelectedContent);
            }
        }

        [Fact]
        public void Pages_HoldBackWhatTheSystemDoesNotOffer()
        {
            // The layout edit hides the information window, removes VMD and turns every SSD into
            // an HDD.
            using var host = new TestHost(l =>
            {
                l["informationWindow"] = false;
                l["vmdAvailable"] = false;
                foreach (var disk in l["disks"].AsArray().Where(d => (string)d["type"] == "SSD"))
                {
                    disk["type"] = "HDD";
                }
            });
            // The asserts expect no open information view, a disabled LPM switch, no VMD remapping
            // and exactly one note, about the removed pinning feature.
            Assert.False(host.Main.IsInformationViewOpened);
            Assert.False(((PerformanceViewModel)host.Main.Pages[3]).IsLPMSwitchEnabled);
            var settings = (SettingsViewModel)((SettingsMainViewModel)host.Main.SettingsMainViewModel).SelectedContent;
            Assert.False(settings.VMDRemappingCommand.CanExecute(null));
            Assert.IsType<PinningFeatureRemovedNote>(Assert.Single(host.Main.Notes));
        }
    }
}
