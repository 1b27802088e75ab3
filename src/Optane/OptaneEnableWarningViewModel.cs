/*
 * Backs the warning shown before Optane is enabled, offering two commands for the view to bind.
 * Proceeding enables Optane on the model and then moves the context switcher to the Enable state.
 * Cancelling moves it to the Disable state when the model allows a mode change, or back to the
 * default context otherwise.
 */
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Optane.Models;
using RstUtils;
using System.Windows.Input;

namespace RstViewModels.Optane
{
	/// <summary>
	/// view model for Optane Mode Change Warning.
	/// </summary>
	class OptaneEnableWarningViewModel : AbstractOptaneViewModel
	{
		IContextSwitcher<OptaneStatusEnum, IOptaneModel> _contextSwitcher = null;

		/// <summary>
		/// constructor</summary>
		/// <param name="model">associated model.</param>
		public OptaneEnableWarningViewModel(IContextSwitcher<OptaneStatusEnum, IOptaneModel> contextSwitcher, IOptaneModel model) :
			base(model)
		{
			_contextSwitcher = contextSwitcher;

            CancelEnabling = new RelayCommand(CancelEnablingHandler, null);
            ProceedEnabling = new RelayCommand(ProceedEnablingHandler, null);
		}

        public ICommand CancelEnabling { get; private set; }

        public ICommand ProceedEnabling { get; private set; }

        private void CancelEnablingHandler()
        {
            // When the mode cannot change, the Disable state is skipped and the default context is
            // restored instead.
            if (Model.CanChangeMode())
            {
                _contextSwitcher.SwitchContext(OptaneStatusEnum.Disable, Model);
            }
            else
            {
                _contextSwitcher.SetDefaultContext();
            }
        }

        private void ProceedEnablingHandler()
        {
            // EnableOptane runs first, so the Enable context is shown only after this call
            // returns.
            Model.EnableOptane();
            _contextSwitcher.SwitchContext(OptaneStatusEnum.Enable, Model);
        }

        /// <summary>
        /// Gets resource name for data template selection.
        /// Resource name should be suitable for the resource dictionary.</summary>
        public override string DataTemplateResourceName
        {
            get
            {
                return "OptaneEnableWarningView";
            }
        }
	}
}
