using System.Collections.Generic;
using System.Linq;

using RstInterfaces.About;
using RstInterfaces.Alerts;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Informations;
using RstInterfaces.Main;
using RstInterfaces.Manage;
using RstInterfaces.Performance;
using RstInterfaces.Settings;
using RstInterfaces.ViewModels;

using RstUtils;

namespace RstViewModels.Main
{
    /// <summary>
    /// The main window: its pages, one selected at a time, the storage status, the alerts that
    /// are not dismissed, and the information view with the notes to display.
    /// </summary>
    public class MainViewModel : NotifyPropertyChanged, IMainViewModel
    {
        private readonly IManageViewModel _manageViewModel;
        private readonly IEnumerable<INoteViewModel> _notes;
        private readonly IEnumerable<IAlertViewModel> _alerts;
        private IContext _selectedPage;
        private bool _isInformationViewOpened;

        public MainViewModel(IManageViewModel manageViewModel, IRAIDViewModel raidViewModel, IOptaneViewModel optaneViewModel,
            IPerformanceViewModel performanceViewModel, ISettingsMainViewModel settingsMainViewModel, IAboutViewModel aboutViewModel,
            IStorageStatusViewModel storageStatus, IEnumerable<INoteViewModel> notes, IEnumerable<IAlertViewModel> alerts, ISettingsModel settingsModel)
        {
            _manageViewModel = manageViewModel;
            SettingsMainViewModel = settingsMainViewModel;
            StorageStatus = storageStatus;
            _notes = notes;
            _alerts = alerts;
            Pages = new List<IContext> { manageViewModel, raidViewModel, optaneViewModel, performanceViewModel, settingsMainViewModel, aboutViewModel };
            SelectedPage = manageViewModel;
            // The information view opens at the start when there is a note and the user keeps
            // the information window on.
            _isInformationViewOpened = settingsModel.CheckIfInfoWindowEnabled() != false && Notes.Any();
        }

        public IReadOnlyList<IContext> Pages { get; }

        /// <summary>
        /// Selecting a page deselects the one before, which resets it.
        /// </summary>
        public IContext SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (_selectedPage != value)
                {
                    (_selectedPage as ITabViewModel)?.IsSelected = false;
                    _selectedPage = value;
                    (_selectedPage as ITabViewModel)?.IsSelected = true;
                    OnPropertyChanged(nameof(SelectedPage));
                }
            }
        }

        public ISettingsMainViewModel SettingsMainViewModel { get; }

        public IStorageStatusViewModel StorageStatus { get; }

        /// <summary>
        /// The notes that should be displayed, by priority.
        /// </summary>
        public IEnumerable<INoteViewModel> Notes => _notes.Where(n => n.ShouldBeDisplayed).OrderBy(n => n.Priority).ToList();

        public IEnumerable<IAlertViewModel> Alerts => _alerts.Where(a => !a.Dismissed).ToList();

        /// <summary>
        /// Closing the view lets each displayed note that handles the closing do so.
        /// </summary>
        public bool IsInformationViewOpened
        {
            get => _isInformationViewOpened;
            set
            {
                if (_isInformationViewOpened != value)
                {
                    if (!value)
                    {
                        foreach (var handler in Notes.OfType<IInformationCloseHandler>())
                        {
                            handler.OnDialogClosingAsync();
                        }
                    }
                    _isInformationViewOpened = value;
                    OnPropertyChanged(nameof(IsInformationViewOpened));
                }
            }
        }

        /// <summary>
        /// Info is the page that shows the storage.
        /// </summary>
        public void SwitchMainContext(MainContextEnum context)
        {
            SelectedPage = context == MainContextEnum.Settings ? SettingsMainViewModel : _manageViewModel;
        }
    }
}
