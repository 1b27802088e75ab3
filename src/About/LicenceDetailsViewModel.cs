using RstInterfaces.About;
using RstInterfaces.Base;
using RstUtils;
using System.Windows.Input;

namespace RstViewModels.About
{
    public class LicenceDetailsViewModel : IContext
    {
        private const string _dataTemplateResourceName = "LicenceDetailsTemplate";
        private ICopyrightNotice _copyrightNotice;
        private IContextSwitcher _contextSwitcher;

        public LicenceDetailsViewModel(ICopyrightNotice copyrightNotice, IContextSwitcher contextSwitcher)
        {
            _copyrightNotice = copyrightNotice;
            _contextSwitcher = contextSwitcher;
        }

        /// <summary>
        /// This is used by IMainViewModel to 
        /// figure out what data template to show
        /// based on the name.
        /// </summary>
        public string DataTemplateResourceName
        {
            get
            {
                return _dataTemplateResourceName;
            }
        }

        public ICopyrightNotice CopyrightNotice
        {
            get
            {
                return _copyrightNotice;
            }
        }

        public string Name
        {
            get
            {
                // Read through from the notice on every get, so it needs a non-null notice.
                return _copyrightNotice.ComponentName;
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(Back, null);
            }
        }

        private void Back()
        {
            // In AboutViewModel this builds a fresh default context rather than restoring an
            // earlier instance.
            _contextSwitcher.SetDefaultContext();
        }
    }
}
