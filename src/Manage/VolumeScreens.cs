/*
 * Screens that each run one volume operation, built on ManageActionViewModel. Every screen passes
 * its own title, success and failure resource keys to the base, names a data template, and
 * overrides InvokeAction with a single call on IVolumeActions whose Task<bool> it returns
 * unchanged. Screens that take input keep the chosen value in a field, seeded from the model in
 * the constructor, and override CanRunAction to compare it with the model's current value. Rename
 * and cache mode therefore start with nothing to run. Increase size starts at its maximum, and
 * change RAID type starts at its first allowed level.
 */
using Autofac.Features.AttributeFilters;
using RST.Types;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstUtils;
using RstUtils.Verifiers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RstViewModels.Manage
{
	/// <summary>
	/// Base of the screens that run one action on a volume; the toast names the volume.
	/// </summary>
	public abstract class VolumeActionViewModel : ManageActionViewModel
	{
		protected readonly IVolumeModel _model;
		protected readonly IVolumeActions _volumeActions;

		/// <summary>
		/// Only model and volumeActions are null-checked here; the remaining dependencies and the
		/// three keys go straight to the base constructor.
		/// </summary>
		protected VolumeActionViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast,
			ResourceKeys titleKey, ResourceKeys successKey, ResourceKeys failureKey)
			: base(contextSwitcher, resourceFetcher, toast, titleKey, successKey, failureKey)
		{
			model.ThrowOnNull(nameof(model));
			volumeActions.ThrowOnNull(nameof(volumeActions));
			_model = model;
			_volumeActions = volumeActions;
		}

		/// <summary>
		/// The volume's name as read at the time of the call, so a rename shows the old name if it
		/// is read before the model updates.
		/// </summary>
		protected override string Subject => _model.Name;
	}

	/// <summary>
	/// Renames a volume to a new name that the volume name verifier accepts.
	/// </summary>
	public class RenameVolumeViewModel : VolumeActionViewModel
	{
		/// <summary>
		/// Starts as the volume's current name, so CanRunAction is false until the user types
		/// something different.
		/// </summary>
		string _newName;

		public RenameVolumeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast,
			[KeyFilter(VerifiersEnum.VolumeNameVerifier)] IVerifier<string> nameVerifier)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.RenameVolumeTitle, ResourceKeys.RenameVolumeSuccess, ResourceKeys.RenameVolumeFailure)
		{
			// Autofac's KeyFilter attribute selects the IVerifier<string> registered under the
			// VolumeNameVerifier key, not just any string verifier.
			nameVerifier.ThrowOnNull(nameof(nameVerifier));
			NameVerifier = nameVerifier;
			_newName = model.Name;
		}

		public override string DataTemplateResourceName => "RenameVolumeTemplate";

		public IVerifier<string> NameVerifier { get; }

		public string NewName
		{
			get => _newName;
			set
			{
				// Setting the same text again raises no notifications.
				if (_newName != value)
				{
					_newName = value;
					// The returned bool is not used here; CanRunAction calls Validate again when
					// the action's state is read.
					NameVerifier.Validate(_newName);
					OnPropertyChanged(nameof(NewName));
					// IsActionEnabled and ActionCommand come from the base and depend on
					// CanRunAction, so bound controls must be told to re-read them after each
					// edit.
					OnPropertyChanged(nameof(IsActionEnabled));
					OnPropertyChanged(nameof(ActionCommand));
				}
			}
		}

		/// <summary>
		/// Both conditions must hold. For example, with the volume named "Data", a NewName of
		/// "Data" is rejected even though the verifier would accept it.
		/// </summary>
		protected override bool CanRunAction() => NewName != _model.Name && NameVerifier.Validate(NewName);

		/// <summary>
		/// The volume and the new name travel together as one tuple argument.
		/// </summary>
		protected override Task<bool> InvokeAction() => _volumeActions.RenameVolumeAction.InvokeAsyc((_model, NewName));
	}

	/// <summary>
	/// Deletes a volume; the data on it is lost.
	/// </summary>
	public class DeleteVolumeViewModel : VolumeActionViewModel
	{
		public DeleteVolumeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.DeleteVolumeTitle, ResourceKeys.DeleteVolumeSuccess, ResourceKeys.DeleteVolumeFailure)
		{
		}

		public override string DataTemplateResourceName => "DeleteVolumeTemplate";

		/// <summary>
		/// Only the volume is passed; no further input is collected on this screen.
		/// </summary>
		protected override Task<bool> InvokeAction() => _volumeActions.DeleteVolumeAction.InvokeAsyc(_model);
	}

	/// <summary>
	/// Starts the initialization of a volume's parity.
	/// </summary>
	public class InitializeVolumeViewModel : VolumeActionViewModel
	{
		public InitializeVolumeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.InitializeTitle, ResourceKeys.InitializeSucceeded, ResourceKeys.InitializeFailed)
		{
		}

		public override string DataTemplateResourceName => "InitializeVolumeTemplate";

		protected override Task<bool> InvokeAction() => _volumeActions.InitializeVolumeAction.InvokeAsyc(_model);
	}

	/// <summary>
	/// Starts the verification of a volume's data.
	/// </summary>
	public class VerifyVolumeViewModel : VolumeActionViewModel
	{
		public VerifyVolumeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.VerifyVolumeTitle, ResourceKeys.VerifyVolumeSuccess, ResourceKeys.VerifyVolumeFailure)
		{
		}

		public override string DataTemplateResourceName => "VerifyVolumeTemplate";

		protected override Task<bool> InvokeAction() => _volumeActions.VerifyVolumeAction.InvokeAsyc(_model);
	}

	/// <summary>
	/// Sets another cache policy on a volume.
	/// </summary>
	public class ChangeCacheModeViewModel : VolumeActionViewModel
	{
		VolumeCachePolicyEnum _selectedCachePolicy;

		public ChangeCacheModeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.ChangeCacheModeTitle, ResourceKeys.ChangeCacheModeSuccess, ResourceKeys.ChangeCacheModeFailure)
		{
			// Seeded from the volume, so the action stays disabled until a different policy is
			// picked.
			_selectedCachePolicy = model.CachePolicy;
		}

		public override string DataTemplateResourceName => "ChangeCacheModeTemplate";

		/// <summary>
		/// Every member of the enum is listed, including the volume's current policy. The sequence
		/// is rebuilt by reflection on each read.
		/// </summary>
		public IEnumerable<VolumeCachePolicyEnum> AvailableCachePolicies => Enum.GetValues(typeof(VolumeCachePolicyEnum)).Cast<VolumeCachePolicyEnum>();

		public VolumeCachePolicyEnum SelectedCachePolicy
		{
			get => _selectedCachePolicy;
			set
			{
				_selectedCachePolicy = value;
				// The empty property name tells INotifyPropertyChanged listeners that every
				// property may have changed. Unlike NewName, this setter notifies even when the
				// value is unchanged.
				OnPropertyChanged(string.Empty);
			}
		}

		/// <summary>
		/// Only a policy different from the volume's current one can be applied.
		/// </summary>
		protected override bool CanRunAction() => SelectedCachePolicy != _model.CachePolicy;

		protected override Task<bool> InvokeAction() => _volumeActions.SetVolumeCachePolicyAction.InvokeAsyc((_model, SelectedCachePolicy));
	}

	/// <summary>
	/// Grows a volume into the free space of its array, up to the size that space allows for
	/// the volume's RAID level.
	/// </summary>
	public class IncreaseVolumeSizeViewModel : VolumeActionViewModel
	{
		ulong _newSize;

		public IncreaseVolumeSizeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.IncreaseVolumeSizeTitle, ResourceKeys.IncreaseVolumeSizeSuccess, ResourceKeys.IncreaseVolumeSizeFailure)
		{
			// Counts the array's disks once; the count feeds both the per-disk split and the RAID
			// rule.
			var diskCount = model.Array.Disks.Count();
			// The array's free space is split evenly per disk before RaidRules turns it into extra
			// volume capacity, and that capacity is added to the current size. Math.Max guards an
			// empty disk list against division by zero. Example: with 3 disks and FreeSize 300,
			// 100 per disk is passed. Integer division drops remainders, so FreeSize 301 also
			// gives 100.
			MaxVolumeSize = model.TotalSize + RaidRules.MaxVolumeSize(model.RaidLevel, diskCount, model.Array.FreeSize / (ulong)Math.Max(diskCount, 1));
			// The slider starts at the largest allowed size.
			_newSize = MaxVolumeSize;
		}

		public override string DataTemplateResourceName => "IncreaseVolumeSizeTemplate";

		/// <summary>
		/// The current size is an exclusive lower bound: the volume can only grow.
		/// </summary>
		public ulong MinVolumeSize => _model.TotalSize;

		public ulong MaxVolumeSize { get; }

		public ulong NewSize
		{
			get => _newSize;
			set
			{
				_newSize = value;
				OnPropertyChanged(string.Empty);
			}
		}

		public string NewSizeText => NewSize.Format();

		/// <summary>
		/// Example: with TotalSize 500 and MaxVolumeSize 700, a NewSize of 500 is rejected, while
		/// 501 to 700 are accepted. If RaidRules adds nothing, Max equals Min and no size passes.
		/// </summary>
		protected override bool CanRunAction() => NewSize > MinVolumeSize && NewSize <= MaxVolumeSize;

		protected override Task<bool> InvokeAction() => _volumeActions.VolumeExpandAction.InvokeAsyc((_model, NewSize));
	}

	/// <summary>
	/// Migrates a volume to one of the RAID levels its disks allow.
	/// </summary>
	public class ChangeRaidTypeViewModel : VolumeActionViewModel
	{
		RaidLevelEnum? _selectedRaidLevel;

		public ChangeRaidTypeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IVolumeActions volumeActions, IResourceFetcher resourceFetcher, IToast toast)
			: base(model, contextSwitcher, volumeActions, resourceFetcher, toast, ResourceKeys.ChangeRaidTypeTitle, ResourceKeys.ChangeRaidTypeSuccess, ResourceKeys.ChangeRaidTypeFailure)
		{
			// The allowed targets are computed once per screen; later changes to the volume do not
			// refresh this list.
			AvailableRaidLevels = VerifierChangeRaidType.TargetLevels(model).ToList();
			// Casting to nullable makes an empty list give null rather than the enum's default
			// member, so CanRunAction stays false when no level is allowed.
			_selectedRaidLevel = AvailableRaidLevels.Cast<RaidLevelEnum?>().FirstOrDefault();
		}

		public override string DataTemplateResourceName => "ChangeRaidTypeTemplate";

		public List<RaidLevelEnum> AvailableRaidLevels { get; }

		public RaidLevelEnum? SelectedRaidLevel
		{
			get => _selectedRaidLevel;
			set
			{
				_selectedRaidLevel = value;
				OnPropertyChanged(string.Empty);
			}
		}

		/// <summary>
		/// A level is accepted only if it is still among the computed targets, which rejects null
		/// and any value outside the list.
		/// </summary>
		protected override bool CanRunAction() => SelectedRaidLevel.HasValue && AvailableRaidLevels.Contains(SelectedRaidLevel.Value);

		/// <summary>
		/// Value throws when SelectedRaidLevel is null, a case that CanRunAction rejects.
		/// </summary>
		protected override Task<bool> InvokeAction() => _volumeActions.VolumeRaidChangeAction.InvokeAsyc((_model, SelectedRaidLevel.Value));
	}
}
