/*
 * Lets the user pick a target disk and rebuild a volume onto it. During construction each supplied
 * disk model is checked by the rebuild verifier, paired with the volume, and only passing disks
 * are wrapped by the view-model factory into the choice list, whose first entry is preselected.
 * Rebuild disables both buttons, awaits the volume action with the volume and selected disk, shows
 * an in-progress or failed toast, then returns to the default context.
 */
using Autofac.Features.AttributeFilters;
using RstInterfaces;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Exceptions;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace RstViewModels.Manage
{
	public class RebuildVolumeViewModel : NotifyPropertyChanged, IContextWithReload
	{
		const string _dataTemplateResourceName = "RebuildVolumeTemplate";
		IVolumeModel _model;
		IContextSwitcher _contextSwitcher;
		IResourceFetcher _resourceFetcher;
		IToast _toast;
		IDiskViewModel _selectedDiskForRebuild;
		readonly Func<IDiskModel, IDiskViewModel> _diskViewModelFunc;
		IVerifier<(IDiskModel, IVolumeModel)> _diskForVolumeRebuildVerifier;
		IEnumerable<IDiskModel> _diskModels;
		IVolumeActions _volumeActions;

		public RebuildVolumeViewModel(IVolumeModel model, IContextSwitcher contextSwitcher, IResourceFetcher resourceFetcher, IToast toast, 
			[KeyFilter(VerifiersEnum.DiskForVolumeRebuildVerifier)] IVerifier<(IDiskModel, IVolumeModel)> diskForVolumeRebuildVerifier, 
			IEnumerable<IDiskModel> diskModels, IVolumeActions volumeActions, Func<IDiskModel, IDiskViewModel> diskViewModelFunc )
		{
			_diskViewModelFunc = diskViewModelFunc;
			_model = model;
			_contextSwitcher = contextSwitcher;
			_resourceFetcher = resourceFetcher;
			_toast = toast;
			_diskForVolumeRebuildVerifier = diskForVolumeRebuildVerifier;
			_diskModels = diskModels;
			_volumeActions = volumeActions;
			IsCancelEnabled = true;
			IsRebuildEnabled = true;
			// The list must exist before SetupRebuildDisks adds to it.
			DiskToRebuildTo = new List<IDiskViewModel>();
			SetupRebuildDisks();
			// First throws InvalidOperationException when no disk passes the verifier, so
			// construction fails if there is no eligible target.
			SelectedDiskForRebuild = DiskToRebuildTo.First();
		}

		/// <summary>
		/// These auto-properties raise no change notification themselves; Rebuild raises it after
		/// changing them.
		/// </summary>
		public bool IsCancelEnabled { get; private set; }

		public bool IsRebuildEnabled { get; private set; }

		public ICommand RebuildVolumeCommand => new RelayCommand(Rebuild);

		public ICommand CancelCommand => new RelayCommand(Cancel);

		public string DataTemplateResourceName => _dataTemplateResourceName;

		public List<IDiskViewModel> DiskToRebuildTo { get; private set; }

		public IDiskViewModel SelectedDiskForRebuild
		{
			get => _selectedDiskForRebuild;
			set
			{
				// Assigning raises no change notification; the value is only read when Rebuild
				// runs.
				_selectedDiskForRebuild = value;
			}
		}

		public void Reload()
		{
			if (IsCancelEnabled)
			{
				_contextSwitcher.SetDefaultContext();
			}
		}

		async void Rebuild()
		{
			IsCancelEnabled = false;
			IsRebuildEnabled = false;
			// An empty property name tells WPF bindings that all properties changed, which is how
			// the two flag changes reach the view.
			OnPropertyChanged(string.Empty);

			var diskModel = _selectedDiskForRebuild.GetModel();
			SendActionToast(await _volumeActions.RebuildVolumeAction.InvokeAsyc((_model, diskModel)));
			Cancel();
		}

		void SendActionToast(bool isSuccessful)
		{
			// A successful invoke maps to the in-progress message rather than a completed one.
			var actionResultKey = isSuccessful ? ResourceKeys.RebuildInProgress : ResourceKeys.RebuildFailed;
			_toast.SendInfo(_resourceFetcher.Fetch(ResourceKeys.RebuildVolumeAction), _resourceFetcher.Fetch(actionResultKey));
		}

		void Cancel()
		{
			_contextSwitcher.SetDefaultContext();
		}

		void SetupRebuildDisks()
		{
			foreach(var diskModel in _diskModels)
			{
				IEnumerable<ErrorCode> ignoreCodeListBecauseWeCannotReadThem;
				// The verifier's error codes are discarded; only the pass or fail result decides
				// whether the disk is offered.
				if (_diskForVolumeRebuildVerifier.Validate((diskModel, _model), out ignoreCodeListBecauseWeCannotReadThem))
				{
					DiskToRebuildTo.Add(_diskViewModelFunc(diskModel));
				}
			}
		}
	}
}
