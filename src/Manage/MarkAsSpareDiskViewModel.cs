/*
 * Presents a confirmation step for marking one disk as a spare. The mark command disables both
 * buttons, awaits the disk action, shows a toast with a success or failure message naming the
 * disk's Model, and then returns to the default context. The injected spare-disk verifier decides
 * whether marking is allowed, checked each time the enable flag is set.
 */
using Autofac.Features.AttributeFilters;
using RstInterfaces;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstUtils;
using RstUtils.Verifiers;
using System;
using System.Windows.Input;

namespace RstViewModels.Manage
{
	public class MarkAsSpareDiskViewModel : NotifyPropertyChanged, IContextWithReload
	{
		const string _dataTemplateResourceName = "MarkAsSpareDiskTemplate";
		readonly IDiskModel _model;
		readonly IDiskActions _diskActions;
		readonly IContextSwitcher _contextSwitcher;
		readonly IToast _toast;
		readonly IResourceFetcher _resourceFetcher;
		readonly IVerifier<IDiskModel> _spareDiskVerifier;
		bool _isCancelEnabled;
		bool _isMarkAsSpareEnabled;

		public MarkAsSpareDiskViewModel(IDiskModel model, IDiskActions diskActions, IContextSwitcher contextSwitcher, IResourceFetcher resourceFetcher, [KeyFilter(VerifiersEnum.SpareDiskVerifier)] 
		IVerifier<IDiskModel> spareDiskVerifier, IToast toast)
		{
			_model = model;
			_diskActions = diskActions;
			_contextSwitcher = contextSwitcher;
			_resourceFetcher = resourceFetcher;
			_toast = toast;
			_spareDiskVerifier = spareDiskVerifier;

			_model.ThrowOnNull(nameof(_model));
			_diskActions.ThrowOnNull(nameof(_diskActions));
			_contextSwitcher.ThrowOnNull(nameof(_contextSwitcher));
			_resourceFetcher.ThrowOnNull(nameof(_resourceFetcher));
			_toast.ThrowOnNull(nameof(_toast));
			_spareDiskVerifier.ThrowOnNull(nameof(_spareDiskVerifier));

			// These setters must run after the null checks: IsMarkAsSpareEnabled calls the
			// verifier with the model, so a disk that fails verification starts with the button
			// disabled even though true is passed.
			IsCancelEnabled = true;
			IsMarkAsSpareEnabled = true;
		}
		
		public string DataTemplateResourceName => _dataTemplateResourceName;

		public bool IsMarkAsSpareEnabled
		{
			get => _isMarkAsSpareEnabled;
			set
			{
				// With true, the flag is the verifier's result, so a failing disk stores false;
				// with false, && short-circuits and Validate is not called.
				_isMarkAsSpareEnabled = value && _spareDiskVerifier.Validate(_model);
				OnPropertyChanged(nameof(IsMarkAsSpareEnabled));
			}
		}

		public bool IsCancelEnabled
		{
			get => _isCancelEnabled;
			set
			{
				_isCancelEnabled = value;
				OnPropertyChanged(nameof(IsCancelEnabled));
			}
		}

		public ICommand MarkAsSpareCommand => new RelayCommand(MarkAsSpare);

		public ICommand CancelCommand => new RelayCommand(Cancel);

		public void Reload()
		{
			// A reload while the mark action is running (Cancel disabled) keeps this view shown
			// until the action finishes.
			if (IsCancelEnabled)
			{
				_contextSwitcher.SetDefaultContext();
			}
		}

		async void MarkAsSpare()
		{
			IsMarkAsSpareEnabled = false;
			IsCancelEnabled = false;

			SendActionToast(await _diskActions.MarkAsSpare.InvokeAsyc(_model));
			Cancel();
		}

		void SendActionToast(bool isActionSuccessfull)
		{
			var actionToastResourceKey = isActionSuccessfull ? ResourceKeys.MarkAsSpareSuccessfull : ResourceKeys.MarkAsSpareFailure;
			// The fetched result text is a format pattern whose {0} receives the disk's Model
			// value.
			_toast.SendInfo(_resourceFetcher.Fetch(ResourceKeys.ActionResults), string.Format(_resourceFetcher.Fetch(actionToastResourceKey), _model.Model));
		}

		void Cancel()
		{
			_contextSwitcher.SetDefaultContext();
		}
	}
}
