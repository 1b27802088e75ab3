using RstInterfaces.Base;
using RstInterfaces.Utils;
using RstUtils;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RstViewModels.Manage
{
	/// <summary>
	/// Base of the manage screens that run one action: the action runs once, its result is sent
	/// as a toast, and the screen returns to the default context. Cancel and Reload return too,
	/// except while the action runs.
	/// </summary>
	public abstract class ManageActionViewModel : NotifyPropertyChanged, IContextWithReload
	{
		readonly IContextSwitcher _contextSwitcher;
		readonly IToast _toast;
		readonly ResourceKeys _titleKey;
		readonly ResourceKeys _successKey;
		readonly ResourceKeys _failureKey;
		protected readonly IResourceFetcher _resourceFetcher;
		bool _isCancelEnabled = true;

		protected ManageActionViewModel(IContextSwitcher contextSwitcher, IResourceFetcher resourceFetcher, IToast toast,
			ResourceKeys titleKey, ResourceKeys successKey, ResourceKeys failureKey)
		{
			contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
			resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
			toast.ThrowOnNull(nameof(toast));
			_contextSwitcher = contextSwitcher;
			_resourceFetcher = resourceFetcher;
			_toast = toast;
			_titleKey = titleKey;
			_successKey = successKey;
			_failureKey = failureKey;
		}

		public abstract string DataTemplateResourceName { get; }

		public bool IsCancelEnabled
		{
			get => _isCancelEnabled;
			private set
			{
				_isCancelEnabled = value;
				OnPropertyChanged(nameof(IsCancelEnabled));
			}
		}

		/// <summary>
		/// Off while the action runs, and whenever the screen's own choice is not valid.
		/// </summary>
		public bool IsActionEnabled => IsCancelEnabled && CanRunAction();

		public ICommand ActionCommand => new RelayCommand(RunAction, () => IsActionEnabled);

		public ICommand CancelCommand => new RelayCommand(Cancel);

		public void Reload()
		{
			if (IsCancelEnabled)
			{
				_contextSwitcher.SetDefaultContext();
			}
		}

		/// <summary>
		/// The name the toast's format string is filled with.
		/// </summary>
		protected abstract string Subject { get; }

		protected virtual bool CanRunAction() => true;

		protected abstract Task<bool> InvokeAction();

		async void RunAction()
		{
			// The subject is read before the action, which may change it (a rename) or remove it.
			var subject = Subject;
			IsCancelEnabled = false;
			OnPropertyChanged(string.Empty);

			var isSuccessful = await InvokeAction();
			_toast.SendInfo(_resourceFetcher.Fetch(_titleKey), string.Format(_resourceFetcher.Fetch(isSuccessful ? _successKey : _failureKey), subject));
			Cancel();
		}

		void Cancel()
		{
			_contextSwitcher.SetDefaultContext();
		}
	}
}
