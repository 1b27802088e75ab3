using Autofac.Features.AttributeFilters;
using RstInterfaces.About;
using RstInterfaces.Base;
using RstUtils;
using System;

namespace RstViewModels.About
{
    /// <summary>
    /// This class is basically a container for other view models.
    /// </summary>
    public class AboutViewModel : NotifyPropertyChanged, IAboutViewModel, IContextSwitcher<AboutContextEnum, ICopyrightNotice>, IContextSwitcher, IContext
    {
        const string _dataTemplate = "AboutTemplate";
        private IContext _selectedContext;
        private Func<IContextSwitcher, ICopyrightNotice, IContext> _licenceDetailsContext;
        private Func<IContextSwitcher<AboutContextEnum, ICopyrightNotice>, IContext> _defaultContext;
        private bool _isEnabled = true;

        /// <summary>
        /// Both factories take the switcher, so the child views can call back into this container
        /// to change what is shown.
        /// </summary>
        public AboutViewModel(
                [KeyFilter(AboutContextEnum.Default)]Func<IContextSwitcher<AboutContextEnum, ICopyrightNotice>, IContext> defaultContext,
                [KeyFilter(AboutContextEnum.LicenceDetails)]Func<IContextSwitcher, ICopyrightNotice, IContext> licenceDetailsContext)
        {
            _defaultContext = defaultContext;
            _licenceDetailsContext = licenceDetailsContext;
            // A default child is set up front so the view always has content once construction is
            // done.
            SelectedContent = _defaultContext(this);
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// This is used by the View to determine what to
        /// display, based on what view model is selected.
        /// </summary>
        public IContext SelectedContent
        {
            get
            {
                return _selectedContext;
            }
            // Notifies only when the reference changes, so setting the same instance again does
            // not redraw the view.
            set
            {
                if (_selectedContext != value)
                {
                    _selectedContext = value;
                    OnPropertyChanged(nameof(SelectedContent));
                }
            }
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
                return _dataTemplate;
            }
        }

        /// <summary>
        /// Implementation of IContextSwitcher pattern.
        /// Simple way to encapsulate what needs to be done
        /// to return to the default context of the view.
        /// </summary>
        public void SetDefaultContext()
        {
            // Creates a new default view model each time, so going back gives a fresh instance
            // rather than the earlier one.
            SelectedContent = _defaultContext(this);
        }

        /// <summary>
        /// Implementation of IContextSwitcher pattern.
        /// This is how the AboutApplicationViewModel notifies
        /// the parent view that there is a licence details
        /// view available to be displayed.
        /// </summary>
        public void SwitchContext(AboutContextEnum context, ICopyrightNotice copyright)
        {
            // The context argument is ignored; every call opens licence details, whatever enum
            // value is passed.
            SelectedContent = _licenceDetailsContext(this, copyright);
        }

        /// <summary>
        /// Returns an empty string, so anything that shows this object as text shows nothing.
        /// </summary>
        public override string ToString()
        {
            return String.Empty;
        }
    }
}
