/*
 * Backs the mail notifier settings screen by editing a mail notifier model in place. The sender,
 * host and port setters write straight into the model and run their verifiers. Recipient slots are
 * validated whenever they change, and the device type and severity checkboxes are folded into flag
 * masks on the model. The save and test commands can run only while the combined checks pass.
 * Raising PropertyChanged for a command property makes bound controls read it again, which gives
 * them a new command that checks again whether it can run. Save writes the configuration, sets up
 * and restarts the service, sets a registry value and returns to the default context.
 */
using Autofac.Features.AttributeFilters;
using RstInterfaces.Base;
using RstInterfaces.Settings;
using RstInterfaces.Verifiers;
using RstMailServiceUtils;
using RstUtils;
using RstUtils.Verifiers;
using RstViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RstViewModels.Settings
{
    public class SettingsMailNotifierViewModel : NotifyPropertyChanged, IContext
    {
        #region Fields

        private const string _dataTemplateResourceName = "SettingsMailNotifierTemplate";

        private IContextSwitcher<SettingsContextEnum, ISettingsModel> _contextSwitcher;
        private IRegistryWrapper _registryWrapper;

        private ISettingsMailNotifierModel _mailNotifierModel;

        /// <summary>
        /// Holds one editable slot per recipient, each watched by Recipient_PropertyChanged. The
        /// slot values are what Save and the test send read.
        /// </summary>
        private ObservableCollection<ValidableStringWrapper> _recipients;
        
        /// <summary>
        /// Set to false while a test send runs and back to true in that method's finally block.
        /// </summary>
        private bool _isTestNotificationButtonEnabled = true;
        /// <summary>
        /// Set to false for the whole Save sequence and back to true in its finally block.
        /// </summary>
        private bool _areButtonsEnabled = true;

        #endregion

        /// <summary>
        /// The verifiers are chosen by Autofac key filters. Setup order matters here: the recipient
        /// collection must exist before InitRecipients fills it, and the model must be stored
        /// before any of the Init methods read it.
        /// </summary>
        public SettingsMailNotifierViewModel(IContextSwitcher<SettingsContextEnum, ISettingsModel> contextSwitcher
                                           , ISettingsMailNotifierModel mailNotifierModel
                                           , IRegistryWrapper registryWrapper
                                           , [KeyFilter(VerifiersEnum.MailNotifierSenderAddress_MinLength10)] IVerifier<(string mailAddress, bool isValid)> mailAddressVerifier
                                           , [KeyFilter(VerifiersEnum.MailNotifierSenderAddress_MinLength10)] IVerifier<(string mailAddress, bool isValid)> recipientAddressVerifier
                                           , [KeyFilter(VerifiersEnum.MailNotifierPortNumber_ZeroOrGreater)] IVerifier<string> portVerifier
                                           , [KeyFilter(VerifiersEnum.MailNotifierHostname_NoEmpty)] IVerifier<string> hostnameVerifier)
        {
            MailAddressVerifier = mailAddressVerifier;
            RecipientVerifier = recipientAddressVerifier;
            PortVerifier = portVerifier;
            HostnameVerifier = hostnameVerifier;

            this._contextSwitcher = contextSwitcher;
            this._registryWrapper = registryWrapper;
            this._mailNotifierModel = mailNotifierModel;

            _recipients = new ObservableCollection<ValidableStringWrapper>();

            InitRecipients();
            InitDeviceTypes();
            InitSeverities();
        }
        
        #region Properties

        public string DataTemplateResourceName => _dataTemplateResourceName;

        public string SenderAddress
        {
            get => _mailNotifierModel.SenderAddress;

            set
            {
                // Returning early on an unchanged value skips revalidation and all change
                // notifications.
                if (_mailNotifierModel.SenderAddress == value)
                {
                    return;
                }

                _mailNotifierModel.SenderAddress = value;

                // The sender address is always validated with the flag set to true. Only the
                // recipient checks compute that flag.
                MailAddressVerifier.Validate((_mailNotifierModel.SenderAddress, true));

                OnPropertyChanged(nameof(SenderAddress));
                // Notifying on the command properties makes a bound control read them again,
                // getting a fresh RelayCommand whose can-execute check sees the new value.
                OnPropertyChanged(nameof(SaveCommand));
                OnPropertyChanged(nameof(SendTestNotificationCommand));
            }
        }

        public string Hostname
        {
            get => _mailNotifierModel.Hostname;

            set
            {
                if (_mailNotifierModel.Hostname == value)
                {
                    return;
                }

                _mailNotifierModel.Hostname = value;

                HostnameVerifier.Validate(_mailNotifierModel.Hostname);

                OnPropertyChanged(nameof(Hostname));
                OnPropertyChanged(nameof(SaveCommand));
                OnPropertyChanged(nameof(SendTestNotificationCommand));
            }
        }

        public string PortNumber
        {
            get => _mailNotifierModel.PortNumber;

            set
            {
                if (_mailNotifierModel.PortNumber == value)
                {
                    return;
                }

                _mailNotifierModel.PortNumber = value;
                
                // The port stays a string here. The verifier judges whether the text is
                // acceptable, and its HasError later feeds IsConfigurationValid.
                PortVerifier.Validate(_mailNotifierModel.PortNumber);

                OnPropertyChanged(nameof(PortNumber));
                OnPropertyChanged(nameof(SaveCommand));
                OnPropertyChanged(nameof(SendTestNotificationCommand));
            }
        }

        public ObservableCollection<ValidableStringWrapper> Recipients => _recipients;

        public List<CheckableViewModel<DeviceTypeEnum>> CheckableDeviceTypes { get; set; }
        public List<CheckableViewModel<SeverityEnum>> CheckableSeverities { get; set; }

        public IVerifier<(string mailAddress, bool isValid)> MailAddressVerifier { get; }
        public IVerifier<(string mailAddress, bool isValid)> RecipientVerifier { get; }
        public IVerifier<string> HostnameVerifier { get; }
        public IVerifier<string> PortVerifier { get; }

        public ICommand DeviceType_SelectionCommand
        {
            get
            {
                // A new command is built on every read. The parameter is cast with as, so a
                // parameter of another type arrives as null. The selection handler does not use
                // its argument anyway, because it rebuilds the mask from the whole list.
                return new RelayCommand((x) =>
                {
                    DeviceType_SelectionChanged(x as CheckableViewModel<DeviceTypeEnum>);
                });
            }
        }

        public ICommand Severity_SelectionCommand
        {
            get
            {
                return new RelayCommand((x) =>
                {
                    Severity_SelectionChanged(x as CheckableViewModel<SeverityEnum>);
                });
            }
        }
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(Back);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // The returned task is not observed by the command. CanSave decides whether the
                // command can run.
                return new RelayCommand(async () => await Save(), CanSave);
            }
        }

        public ICommand SendTestNotificationCommand
        {
            get
            {
                // Test sends need only the shared configuration checks, not the checkbox checks
                // that CanSave adds.
                return new RelayCommand(async () => await SendTestNotificationAsync(), IsConfigurationValid);
            }
        }

        public bool IsTestNotificationButtonEnabled
        {
            get => _isTestNotificationButtonEnabled;

            set
            {
                if (_isTestNotificationButtonEnabled == value)
                {
                    return;
                }

                _isTestNotificationButtonEnabled = value;

                OnPropertyChanged(nameof(IsTestNotificationButtonEnabled));
            }
        }

        public bool AreButtonsEnabled
        {
            get => _areButtonsEnabled;

            set
            {
                if (_areButtonsEnabled == value)
                {
                    return;
                }

                _areButtonsEnabled = value;

                OnPropertyChanged(nameof(AreButtonsEnabled));
            }
        }

        #endregion

        #region Private Methods

        private void InitRecipients()
        {
            // With no saved recipients, MaxRecipientsCapacity blank slots are made; a capacity of
            // 3 gives slots with automation IDs "0", "1" and "2". Otherwise one slot is made per
            // saved recipient, and no blank slots are added.
            if (_mailNotifierModel.Recipients.IsEmpty())
            {
                for (int i = 0; i < _mailNotifierModel.MaxRecipientsCapacity; i++)
                {
                    ValidableStringWrapper recipient = new ValidableStringWrapper()
                    {
                        AutomationId = $"{i}"
                    };

                    // Subscribing before the slot is added means every later edit of the slot is
                    // revalidated.
                    recipient.PropertyChanged += Recipient_PropertyChanged;

                    _recipients.Add(recipient);
                }
            }
            else
            {
                int i = 0;

                foreach (var recipient in _mailNotifierModel.Recipients)
                {
                    ValidableStringWrapper validableNotificationRecipient = new ValidableStringWrapper()
                    {
                        Value = recipient,
                        AutomationId = $"{i}"
                    };

                    validableNotificationRecipient.PropertyChanged += Recipient_PropertyChanged;

                    _recipients.Add(validableNotificationRecipient);

                    i++;
                }
            }
        }

        private void InitDeviceTypes()
        {
            CheckableDeviceTypes = new List<CheckableViewModel<DeviceTypeEnum>>();

            // Only the model's available device types get a checkbox. Each starts checked when its
            // flag is set in the model's stored mask.
            foreach (DeviceTypeEnum deviceType in _mailNotifierModel.AvaiableDeviceTypes)
            {
                CheckableViewModel<DeviceTypeEnum> checkableDeviceType = new CheckableViewModel<DeviceTypeEnum>(deviceType)
                {
                    IsChecked = _mailNotifierModel.DeviceTypes.HasFlag(deviceType),
                    IsEnabled = true
                };

                CheckableDeviceTypes.Add(checkableDeviceType);
            }
        }

        private void InitSeverities()
        {
            CheckableSeverities = new List<CheckableViewModel<SeverityEnum>>();

            // Severities follow the same pattern: a box starts checked when the stored severity
            // mask has its flag.
            foreach (SeverityEnum severity in _mailNotifierModel.AvaiableSeverities)
            {
                CheckableViewModel<SeverityEnum> checkableSeverity = new CheckableViewModel<SeverityEnum>(severity)
                {
                    IsChecked = _mailNotifierModel.Severities.HasFlag(severity),
                    IsEnabled = true
                };

                CheckableSeverities.Add(checkableSeverity);
            }
        }

        private void Recipient_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var recipient = sender as ValidableStringWrapper;
            // The flag handed to the verifier is true only if every other slot is both empty and
            // free of an error message. For example, with slots A, B and C where only B holds
            // text, editing B passes true, while editing A passes false.
            bool isValid = false;

            if (recipient.IsNotNull())
            {
                var otherRecipients = _recipients.Where(x => x != recipient);

                if (otherRecipients.All(x => string.IsNullOrEmpty(x.Value)))
                {
                    if (otherRecipients.All(x => string.IsNullOrEmpty(x.ErrorMessage)))
                    {
                        isValid = true;
                    }
                }

                RecipientVerifier.Validate((recipient.Value, isValid));

                // The verifier's result is copied onto the slot so that IsConfigurationValid can
                // see errors for each slot.
                recipient.HasError = RecipientVerifier.HasError;
                recipient.ErrorMessage = RecipientVerifier.ErrorMessage;

                OnPropertyChanged(nameof(Recipient_PropertyChanged));

                OnPropertyChanged(nameof(SaveCommand));
                OnPropertyChanged(nameof(SendTestNotificationCommand));
            }
        }

        private void DeviceType_SelectionChanged(CheckableViewModel<DeviceTypeEnum> checkableDeviceType)
        {
            // The mask is rebuilt from every checkbox, not just the one passed in, and a null
            // IsChecked counts as unchecked. With checked items whose values are 1 and 4 the model
            // receives 5; with none checked it receives the default of 0.
            DeviceTypeEnum deviceTypes = default;

            foreach (var x in CheckableDeviceTypes)
            {
                if (x.IsChecked == true)
                {
                    deviceTypes |= x.Content;
                }
            }

            _mailNotifierModel.DeviceTypes = deviceTypes;

            OnPropertyChanged(nameof(DeviceType_SelectionChanged));
            // Only SaveCommand depends on the checkboxes, through CanSave.
            OnPropertyChanged(nameof(SaveCommand));
        }

        private void Severity_SelectionChanged(CheckableViewModel<SeverityEnum> checkableSeverity)
        {
            // Works like the device type rebuild: the severities of all checked boxes are ORed
            // together, and unchecked or null boxes are skipped.
            SeverityEnum severities = default;

            foreach (var x in CheckableSeverities)
            {
                if (x.IsChecked == true)
                {
                    severities |= x.Content;
                }
            }

            _mailNotifierModel.Severities = severities;

            OnPropertyChanged(nameof(Severity_SelectionChanged));
            OnPropertyChanged(nameof(SaveCommand));
        }

        private void Back()
        {
            // Leaves without saving. Edits the setters already wrote into the model object stay in
            // it.
            _contextSwitcher.SetDefaultContext();
        }

        /// <summary>
        /// The buttons stay disabled during the whole sequence. The order matters: the config file
        /// is written before the service is installed, the registry value is set, and the service
        /// is restarted. The service must exist before it can be restarted. A failed step enables
        /// the buttons again and leaves the screen open.
        /// </summary>
        private async Task Save()
        {
            AreButtonsEnabled = false;

            try
            {
                // Every slot's value is stored, empty ones included, unlike the test send, which
                // drops empty entries.
                _mailNotifierModel.Recipients = _recipients.Select(x => x.Value).ToList();
                _mailNotifierModel.SaveConfigToFile();
                await _mailNotifierModel.InstallServiceIfNotExistsAsync();
                _registryWrapper.SetMailServiceRegistryValue(true);
                await _mailNotifierModel.RestartServiceAsync();

                // The pause keeps the buttons disabled for two more seconds after a successful
                // restart, before the screen switches back to the default context.
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                AreButtonsEnabled = true;
            }

            // Reached only when no step threw, because the catch block returns first.
            _contextSwitcher.SetDefaultContext();
        }

        /// <summary>
        /// A failed send enables the button again.
        /// </summary>
        private async Task SendTestNotificationAsync()
        {
            IsTestNotificationButtonEnabled = false;

            // Empty slots are dropped, so the test goes only to filled addresses.
            var recipients = _recipients.Select(x => x.Value).Where(x => !string.IsNullOrEmpty(x)).ToList();

            try
            {
                await _mailNotifierModel.SendTestNotificationAsync(SenderAddress, recipients);

                // Keeps the button disabled for two seconds after a successful send.
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
            catch (Exception)
            {
            }
            finally
            {
                IsTestNotificationButtonEnabled = true;
            }
        }

        /// <summary>
        /// Both commands use this check. Sender and host must be non-empty, at least one slot must
        /// be filled, and no verifier or slot may report an error. The port has no emptiness check
        /// here; only PortVerifier.HasError covers it.
        /// </summary>
        private bool IsConfigurationValid()
        {
            if (string.IsNullOrEmpty(_mailNotifierModel.SenderAddress))
            {
                return false;
            }

            if (string.IsNullOrEmpty(_mailNotifierModel.Hostname))
            {
                return false;
            }

            // All() is true for an empty collection, so having no slots at all also fails this
            // check.
            if (_recipients.All(x => string.IsNullOrEmpty(x.Value)))
            {
                return false;
            }

            if (MailAddressVerifier.HasError || HostnameVerifier.HasError || PortVerifier.HasError)
            {
                return false;
            }

            foreach (var recipient in _recipients)
            {
                if (recipient.HasError)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds to the shared checks that at least one device type and one severity are checked.
        /// IsChecked.Value is read directly, so every checkbox is expected to hold true or false
        /// here.
        /// </summary>
        private bool CanSave()
        {
            if (IsConfigurationValid() == false)
            {
                return false;
            }

            bool isAnyDeviceTypeChecked = CheckableDeviceTypes.Any(x => x.IsChecked.Value);

            if (!isAnyDeviceTypeChecked)
            {
                return false;
            }

            bool isAnySeverityChecked = CheckableSeverities.Any(x => x.IsChecked.Value);

            if (!isAnySeverityChecked)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
