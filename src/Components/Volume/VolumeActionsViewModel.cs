/*
 * Builds the commands and visibility flags for a volume's action panel. Most flags need the
 * action's IsSupported and then either a state check on the volume model or an injected verifier
 * chosen by Autofac KeyFilter. Cancel and MarkAsNormal set a pending flag and raise change
 * notification for every property before and after awaiting their action, so IsActionsEnabled
 * reads false while they run. The window-flushing checkbox view model is built on first read and
 * then reused; its toggle command sends the checked value to the action, puts the model value back
 * on failure and then shows a toast.
 */
using Autofac.Features.AttributeFilters;
using Types = RST.Types;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Volume;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstUtils;
using RstUtils.Verifiers;
using RstViewModels.Common;
using System;
using System.Windows.Input;

namespace RstViewModels.Components.Volume
{
	public partial class VolumeActionsViewModel : NotifyPropertyChanged, IVolumeActionsViewModel
	{
		private readonly IVolumeModel _model;
		private readonly IContextSwitcher<VolumeContextEnum, IVolumeModel> _contextSwitcher;
		private readonly IVolumeActions _volumeActions;
		private readonly IVerifier<IVolumeModel> _increaseVolumeSizeVerifier;
		private readonly IVerifier<IVolumeModel> _changeRaidTypeVerifier;
		private readonly IVerifier<IVolumeModel> _markAsNormalVerifier;
		private readonly IVerifier<IVolumeModel> _rebuildVerifier;
		private readonly IResourceFetcher _resourceFetcher;
		private readonly IToast _toast;
		/// <summary>
		/// Raised only while Cancel or MarkAsNormal awaits its action; together with IsBusy it
		/// decides IsActionsEnabled.
		/// </summary>
		private bool _isActionPending = false;
		/// <summary>
		/// Created on the first read of WindowFlushingBufferCheck and kept, so later model changes
		/// do not rebuild it or reset IsVisible.
		/// </summary>
		private CheckableViewModel<string> _windowFlushingBufferViewModel;
		public VolumeActionsViewModel(IVolumeModel model, IVolumeActions volumeActions
			, IContextSwitcher<VolumeContextEnum, IVolumeModel> contextSwitcher, IResourceFetcher resourceFetcher
			, IToast toast,
			[KeyFilter(VerifiersEnum.VerifierIncreaseVolumeSize)] IVerifier<IVolumeModel> increaseVolumeSizeVerifier,
			[KeyFilter(VerifiersEnum.VerifierChangeRaidType)] IVerifier<IVolumeModel> changeRaidTypeVerifier,
			[KeyFilter(VerifiersEnum.VerifierMarkAsNormalVolume)] IVerifier<IVolumeModel> markAsNormalVerifier,
			[KeyFilter(VerifiersEnum.VerifierRebuildVolume)] IVerifier<IVolumeModel> rebuildVerifier)
		{
			// All nine arguments are checked before any field is assigned, so a null argument
			// throws and the constructor returns no object.
			model.ThrowOnNull(nameof(model));
			volumeActions.ThrowOnNull(nameof(volumeActions));
			contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
			resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
			increaseVolumeSizeVerifier.ThrowOnNull(nameof(increaseVolumeSizeVerifier));
			changeRaidTypeVerifier.ThrowOnNull(nameof(changeRaidTypeVerifier));
			markAsNormalVerifier.ThrowOnNull(nameof(markAsNormalVerifier));
			rebuildVerifier.ThrowOnNull(nameof(rebuildVerifier));
			toast.ThrowOnNull(nameof(toast));
			_model = model;
			_contextSwitcher = contextSwitcher;
			_volumeActions = volumeActions;
			_increaseVolumeSizeVerifier = increaseVolumeSizeVerifier;
			_changeRaidTypeVerifier = changeRaidTypeVerifier;
			_markAsNormalVerifier = markAsNormalVerifier;
			_rebuildVerifier = rebuildVerifier;
			_resourceFetcher = resourceFetcher;
			_toast = toast;
		}

		/// <summary>
		/// Each read builds a new RelayCommand; only SwitchToViewCommand forwards the command
		/// parameter, the others wrap parameterless methods.
		/// </summary>
		public ICommand SwitchToViewCommand => new RelayCommand(x => SwitchToView(x));
		public ICommand CancelCommand => new RelayCommand(Cancel);
		public ICommand MarkAsNormalCommand => new RelayCommand(MarkAsNormal);
		public ICommand ChangeWindowFlushingStateCommand => new RelayCommand(SetWindowFlushing);

		/// <summary>
		/// Recomputed on every read; the view learns of a change only when PropertyChanged is
		/// raised, which this class does around Cancel and MarkAsNormal.
		/// </summary>
		public bool IsActionsEnabled => !_isActionPending && !_volumeActions.IsBusy;

		/// <summary>
		/// Each flag is recomputed on read and needs both support and a state check, e.g. a
		/// supported rename on a volume whose state is not VSTE_NORMAL stays hidden.
		/// </summary>
		public bool IsRenameVolumeVisible => _volumeActions.RenameVolumeAction.IsSupported && CanRename();

		public bool IsDeleteVolumeVisible => _volumeActions.DeleteVolumeAction.IsSupported && CanDelete();

		public bool IsInitializeVolumeVisible => _volumeActions.InitializeVolumeAction.IsSupported && CanInitialize();

		public bool IsVerifyVolumeVisible => _volumeActions.VerifyVolumeAction.IsSupported && CanVerify();

		public bool IsModifyCacheModeVisible => _volumeActions.SetVolumeCachePolicyAction.IsSupported && CanModifyCachePolicy();

		public bool IsCancelVisible => _volumeActions.CancelVolumeAction.IsSupported && CanCancel();

		/// <summary>
		/// These four flags leave the state rule to the verifier registered under the matching
		/// VerifiersEnum key, so their rules are changed there, not here.
		/// </summary>
		public bool IsMarkAsNormalVisible => _volumeActions.MarkAsNormalAction.IsSupported && _markAsNormalVerifier.Validate(_model);

		public bool IsIncreaseVolumeSizeVisible => _volumeActions.VolumeExpandAction.IsSupported && _increaseVolumeSizeVerifier.Validate(_model);

		public bool IsChangeRaidTypeVisible => _volumeActions.VolumeRaidChangeAction.IsSupported && _changeRaidTypeVerifier.Validate(_model);

		public bool IsRebuildVisible => _volumeActions.RebuildVolumeAction.IsSupported && _rebuildVerifier.Validate(_model);

		public CheckableViewModel<string> WindowFlushingBufferCheck
		{
			get
			{
				// Lazy creation means the first binding read builds the checkbox from the model
				// values current at that moment.
				if (_windowFlushingBufferViewModel.IsNull())
				{
					_windowFlushingBufferViewModel = CreateWriteBackCacheCheckableViewModel();
				}
				return _windowFlushingBufferViewModel;
			}
		}

		private void SwitchToView(object contextObj)
		{
			// The view passes the context as a boxed value; anything that is no context value is
			// ignored and no switch happens.
			if (contextObj.TryToEnum(out VolumeContextEnum context))
			{
				_contextSwitcher.SwitchContext(context, _model);
			}
		}

		private async void Cancel()
		{
			// OnPropertyChanged(string.Empty) refreshes every binding, so all action buttons
			// disable before the await and re-enable after it; cancel shows no toast.
			_isActionPending = true;
			OnPropertyChanged(string.Empty);
			await _volumeActions.CancelVolumeAction.InvokeAsyc(_model);
			_isActionPending = false;
			OnPropertyChanged(string.Empty);
		}

		private bool CanRename()
		{
			return _model.State == Types.VolumeStateEnum.VSTE_NORMAL;
		}

		private bool CanDelete()
		{
			// Delete is allowed in any state; only a system volume hides it.
			return _model.IsSystemVolume == false;
		}

		private bool CanInitialize()
		{
			// Initialize and Verify both need VSTE_NORMAL and are mutually exclusive on
			// IsInitialized, so at most one of them is visible.
			return !_model.IsInitialized && _model.State == Types.VolumeStateEnum.VSTE_NORMAL;
		}

		private bool CanVerify()
		{
			return _model.IsInitialized && _model.State == Types.VolumeStateEnum.VSTE_NORMAL;
		}

		private bool CanCancel()
		{
			// Cancel is offered only in VSTE_LOCK_AUTHORIZATION and VSTE_VERIFIED_REPAIR.
			return _model.State == Types.VolumeStateEnum.VSTE_LOCK_AUTHORIZATION ||
				_model.State == Types.VolumeStateEnum.VSTE_VERIFIED_REPAIR;
		}

		private bool CanModifyCachePolicy()
		{
			return _model.State == Types.VolumeStateEnum.VSTE_NORMAL;
		}

		private async void MarkAsNormal()
		{
			_isActionPending = true;
			OnPropertyChanged(string.Empty);
			var wasSuccessfull = await _volumeActions.MarkAsNormalAction.InvokeAsyc(_model);
			// The toast is sent while the pending flag is still set; buttons re-enable only after
			// it.
			SendMarkAsNormalToast(wasSuccessfull);
			_isActionPending = false;
			OnPropertyChanged(string.Empty);
		}

		private async void SetWindowFlushing()
		{
			bool wasSuccessful = false;
			// Disabling the checkbox during the await keeps a second toggle from starting another
			// call before the first one returns.
			WindowFlushingBufferCheck.IsEnabled = false;
			// With a null IsChecked no action runs, wasSuccessful stays false, and the failure
			// toast is still shown.
			if(WindowFlushingBufferCheck.IsChecked != null)
			{
				wasSuccessful = await _volumeActions.SetVolumeWindowFlushingAction.InvokeAsyc((_model, (bool)WindowFlushingBufferCheck.IsChecked));
				if (wasSuccessful == false)
				{
					// Puts the checkbox back to the model's value, so a failed call leaves it
					// showing the state the model still reports.
					WindowFlushingBufferCheck.IsChecked = _model.WindowsFlushingEnabled;
				}
			}
			WindowFlushingBufferCheck.IsEnabled = true;
			SendWindowFlushingToast(wasSuccessful);
		}

		private void SendMarkAsNormalToast(bool isSuccessfull)
		{
			// The chosen template is formatted with the volume name as its only argument.
			ResourceKeys resultMessageResourceKey = isSuccessfull ? ResourceKeys.NotificationMarkAsNormalSuccess : ResourceKeys.NotificationMarkAsNormalFailure;
			string toastTitle = _resourceFetcher.Fetch(ResourceKeys.NotificationMarkAsNormal);
			string toastMessage = string.Format(_resourceFetcher.Fetch(resultMessageResourceKey), _model.Name);
			_toast.SendInfo(toastTitle, toastMessage);
		}

		private void SendWindowFlushingToast(bool isSuccessfull)
		{
			// The chosen enabling template gets the fetched action string, lowercased, as its only
			// format argument.
			ResourceKeys resultMessageResourceKey = isSuccessfull ? ResourceKeys.NotificationGenericSuccessEnabling : ResourceKeys.NotificationGenericFailureEnabling;
			// Uses IsChecked after any revert, so the action word matches what the checkbox now
			// shows; an unknown (null) state reads as disable.
			ResourceKeys actionName = WindowFlushingBufferCheck.IsChecked == true
									? ResourceKeys.EnableNCQ
									: ResourceKeys.DisableNCQ;
			string toastTitle = _resourceFetcher.Fetch(ResourceKeys.WindowFlushingCheckbox);
			string toastMessage = string.Format(_resourceFetcher.Fetch(resultMessageResourceKey),
												_resourceFetcher.Fetch(actionName).ToLower());
			_toast.SendInfo(toastTitle, toastMessage);
		}

		private CheckableViewModel<string> CreateWriteBackCacheCheckableViewModel()
		{
			// The checkbox is hidden when the action is unsupported or the model value is null,
			// disabled when the value is null, and checked from the model value.
			return new CheckableViewModel<string>(null)
			{
				IsVisible = _volumeActions.SetVolumeWindowFlushingAction.IsSupported
							&& _model.WindowsFlushingEnabled != null,
				IsEnabled = _model.WindowsFlushingEnabled != null,
				IsChecked = _model.WindowsFlushingEnabled,
			};
		}
	}
}
