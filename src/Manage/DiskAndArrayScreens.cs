/*
 * Defines three manage screens on top of ManageActionViewModel. Each supplies its title, success
 * and failure resource keys, the subject named in the result toast, and the action to run; the two
 * array screens also supply a check that gates the action. Clearing metadata and adding a disk
 * pass the chosen models straight to the injected action. Adding a volume derives its allowed RAID
 * levels from the array's disk count, and its largest size from the array's free space.
 */
using Autofac.Features.AttributeFilters;
using RST.Types;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstUtils;
using RstViewModels.Components.Array;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RstViewModels.Manage
{
	/// <summary>
	/// Clears the RAID metadata of a disk, which frees it.
	/// </summary>
	public class ClearMetadataViewModel : ManageActionViewModel
	{
		readonly IDiskModel _model;
		readonly IDiskActions _diskActions;

		public ClearMetadataViewModel(IDiskModel model, IContextSwitcher contextSwitcher, IDiskActions diskActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(contextSwitcher, resourceFetcher, toast, ResourceKeys.ClearMetadataTitle, ResourceKeys.ClearMetadataSuccess, ResourceKeys.ClearMetadataFailure)
		{
			model.ThrowOnNull(nameof(model));
			diskActions.ThrowOnNull(nameof(diskActions));
			_model = model;
			_diskActions = diskActions;
		}

		public override string DataTemplateResourceName => "ClearMetadataTemplate";

		/// <summary>
		/// The disk's model string names the disk in the toast.
		/// </summary>
		protected override string Subject => _model.Model;

		protected override Task<bool> InvokeAction() => _diskActions.ClearMetadata.InvokeAsyc(_model);
	}

	/// <summary>
	/// Adds one of the disks that may join the array; the first one is chosen at the start.
	/// </summary>
	public class AddDiskToArrayViewModel : ManageActionViewModel
	{
		readonly IArrayModel _model;
		readonly IArrayActions _arrayActions;

		public AddDiskToArrayViewModel(IArrayModel model, IContextSwitcher contextSwitcher, IArrayActions arrayActions, IEnumerable<IDiskModel> diskModels,
			Func<IDiskModel, IDiskViewModel> diskViewModelFunc, IResourceFetcher resourceFetcher, IToast toast)
			: base(contextSwitcher, resourceFetcher, toast, ResourceKeys.AddDiskToArrayTitle, ResourceKeys.AddDiskToArraySuccess, ResourceKeys.AddDiskToArrayFailure)
		{
			model.ThrowOnNull(nameof(model));
			arrayActions.ThrowOnNull(nameof(arrayActions));
			diskModels.ThrowOnNull(nameof(diskModels));
			diskViewModelFunc.ThrowOnNull(nameof(diskViewModelFunc));
			_model = model;
			_arrayActions = arrayActions;
			// Only disks for which CanBeAdded holds with this array are offered, each wrapped by
			// the factory in the order given.
			Disks = diskModels.Where(d => ArrayActionsViewModel.CanBeAdded(model, d)).Select(diskViewModelFunc).ToList();
			// Null when no disk qualifies, which keeps CanRunAction false and the action off.
			SelectedDisk = Disks.FirstOrDefault();
		}

		public override string DataTemplateResourceName => "AddDiskToArrayTemplate";

		public List<IDiskViewModel> Disks { get; }

		public IDiskViewModel SelectedDisk { get; set; }

		protected override string Subject => _model.Name;

		protected override bool CanRunAction() => SelectedDisk.IsNotNull();

		/// <summary>
		/// The array and the chosen disk's model travel as one tuple.
		/// </summary>
		protected override Task<bool> InvokeAction() => _arrayActions.AddDiskAction.InvokeAsyc((_model, SelectedDisk.GetModel()));
	}

	/// <summary>
	/// Creates a further volume in the free space of an array: its name, a RAID level the array's
	/// disks allow, and a size up to what the free space holds at that level.
	/// </summary>
	public class AddVolumeToArrayViewModel : ManageActionViewModel
	{
		readonly IArrayModel _model;
		readonly IArrayActions _arrayActions;
		string _volumeName;
		RaidLevelEnum? _selectedRaidLevel;
		ulong _volumeSize;

		public AddVolumeToArrayViewModel(IArrayModel model, IContextSwitcher contextSwitcher, IArrayActions arrayActions, IResourceFetcher resourceFetcher, IToast toast,
			[KeyFilter(VerifiersEnum.VolumeNameVerifier)] IVerifier<string> nameVerifier)
			: base(contextSwitcher, resourceFetcher, toast, ResourceKeys.AddVolumeToArrayTitle, ResourceKeys.AddVolumeToArraySuccess, ResourceKeys.AddVolumeToArrayFailure)
		{
			model.ThrowOnNull(nameof(model));
			arrayActions.ThrowOnNull(nameof(arrayActions));
			nameVerifier.ThrowOnNull(nameof(nameVerifier));
			_model = model;
			_arrayActions = arrayActions;
			NameVerifier = nameVerifier;
			var diskCount = model.Disks.Count();
			// Every level of the enum is tried against the array's current disk count; the allowed
			// levels keep the enum's order.
			AvailableRaidLevels = Enum.GetValues(typeof(RaidLevelEnum)).Cast<RaidLevelEnum>().Where(l => RaidRules.IsLevelAllowed(l, diskCount)).ToList();
			// Casting to nullable makes FirstOrDefault give null on an empty list, rather than the
			// enum's default value, which the array may not allow. Setting the property also sets
			// the size to that level's maximum.
			SelectedRaidLevel = AvailableRaidLevels.Cast<RaidLevelEnum?>().FirstOrDefault();
		}

		public override string DataTemplateResourceName => "AddVolumeToArrayTemplate";

		public IVerifier<string> NameVerifier { get; }

		public List<RaidLevelEnum> AvailableRaidLevels { get; }

		public string VolumeName
		{
			get => _volumeName;
			set
			{
				_volumeName = value;
				NameVerifier.Validate(_volumeName);
				OnPropertyChanged(string.Empty);
			}
		}

		/// <summary>
		/// Choosing a level sets the size to the largest that level allows.
		/// </summary>
		public RaidLevelEnum? SelectedRaidLevel
		{
			get => _selectedRaidLevel;
			set
			{
				_selectedRaidLevel = value;
				// Runs after the level is stored, because MaxVolumeSize reads it; changing the
				// level therefore discards any size entered before.
				_volumeSize = MaxVolumeSize;
				OnPropertyChanged(string.Empty);
			}
		}

		public ulong MaxVolumeSize
		{
			get
			{
				var diskCount = _model.Disks.Count();
				// Zero without a level or without disks, which also avoids dividing by zero.
				// Otherwise the free space is split evenly per disk: 1000 free over 4 disks passes
				// 250 to RaidRules, with the level and 4.
				return SelectedRaidLevel.HasValue && diskCount > 0
					? RaidRules.MaxVolumeSize(SelectedRaidLevel.Value, diskCount, _model.FreeSize / (ulong)diskCount)
					: 0;
			}
		}

		public ulong VolumeSize
		{
			get => _volumeSize;
			set
			{
				_volumeSize = value;
				OnPropertyChanged(string.Empty);
			}
		}

		protected override string Subject => VolumeName;

		/// <summary>
		/// The run needs a chosen level, a size from 1 up to the current maximum, and a name the
		/// verifier accepts.
		/// </summary>
		protected override bool CanRunAction() => SelectedRaidLevel.HasValue && VolumeSize > 0 && VolumeSize <= MaxVolumeSize
			&& NameVerifier.Validate(VolumeName);

		/// <summary>
		/// A level is present here whenever CanRunAction has allowed the run.
		/// </summary>
		protected override Task<bool> InvokeAction() => _arrayActions.AddVolumeAction.InvokeAsyc((_model, VolumeName, SelectedRaidLevel.Value, VolumeSize));
	}
}
