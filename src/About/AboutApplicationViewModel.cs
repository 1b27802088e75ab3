using RstInterfaces.About;
using System.Collections.Generic;
using System.Windows.Input;
using RstInterfaces.Utils;
using RstInterfaces.Base;
using RstUtils;

namespace RstViewModels.About
{
    /// <summary>
    /// This class is just a simple wrapper around the IAboutModel.
    /// It provides the Full Name of the application for UI. It also holds
    /// the information necessary to display the Copy right notices, and any
    /// additional detailed information.
    /// </summary>
    public class AboutApplicationViewModel : IContext
    {
        IAboutModel _aboutModel;
        IResourceFetcher _resourceFetcher;
        IContextSwitcher<AboutContextEnum, ICopyrightNotice> _detailsContextSwitcher;
        private const string _dataTemplateResourceName = "AboutApplicationTemplate";

        public AboutApplicationViewModel(IAboutModel aboutModel, IResourceFetcher resourceFetcher, 
            IContextSwitcher<AboutContextEnum, ICopyrightNotice> detailsContextSwitcher)
        {
            _aboutModel = aboutModel;
            _resourceFetcher = resourceFetcher;
            _detailsContextSwitcher = detailsContextSwitcher;
        }

        public string FullName
        {
            get
            {
                // Looked up by key on each read, so the name follows the current resources rather
                // than the model.
                return _resourceFetcher.Fetch(ResourceKeys.ApplicationName);
            }
        }

        public string ProductVersion
        {
            get
            {
                return _aboutModel.ProductVersion;
            }
        }

        public string DriverVersion
        {
            get
            {
                return _aboutModel.DriverVersion;
            }
        }

        public string Copyright
        {
            get
            {
                return _aboutModel.Copyright;
            }
        }

        public IEnumerable<ICopyrightNotice> CopyrightNotices
        {
            get
            {
                return _aboutModel.CopyrightNotices;
            }
        }

        public string DataTemplateResourceName
        {
            get
            {
                return _dataTemplateResourceName;
            }
        }

        public ICommand ShowLicenceDetailsCommand
        {
            get
            {
                // A new command is built on each read. A command parameter that is not an
                // ICopyrightNotice arrives as null through the as cast rather than throwing.
                return new RelayCommand(x => ShowLicenceDetails(x as ICopyrightNotice), null);
            }
        }

        public void ShowLicenceDetails(ICopyrightNotice copyright)
        {
            // Only reports the choice. AboutViewModel, for one, reacts by replacing its selected
            // content with a licence details context built for this notice.
            _detailsContextSwitcher.SwitchContext(AboutContextEnum.LicenceDetails, copyright);
        }
    }
}
