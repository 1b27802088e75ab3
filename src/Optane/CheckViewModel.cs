/*
 * Holds one failed check for display: its message, its suggested remedy and an automation
 * identifier, all set once by the constructor and only privately settable afterwards.
 */
using RstInterfaces.Optane;

namespace RstViewModels.Optane
{
    public class CheckViewModel : ICheckViewModel
    {
        public CheckViewModel(string failedMessage, string suggestion, string automationId)
        {
            FailedMessage = failedMessage;
            Suggestion = suggestion;
            AutomationId = automationId;
        }

        public string FailedMessage { get; private set; }

        public string Suggestion { get; private set; }

        public string AutomationId { get; private set; }
    }
}
