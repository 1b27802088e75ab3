/*
 * Shows a driver mismatch alert. It reports the wrapped model's dismissed state and builds its
 * message from a resource format string and the model's driver major version. The constructor
 * rejects a null model or fetcher, and ToString returns the same message.
 */
using RstInterfaces.Alerts;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Alerts
{
    public class AlertDriverMismatchViewModel : IAlertViewModel
    {
        IAlertDriverMismatchModel _alertDriverMismatchModel;
        IResourceFetcher _resourceFetcher;

        public AlertDriverMismatchViewModel(IAlertDriverMismatchModel alertDriverMismatchModel, IResourceFetcher resourceFetcher)
        {
            alertDriverMismatchModel.ThrowOnNull(nameof(alertDriverMismatchModel));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));

            _alertDriverMismatchModel = alertDriverMismatchModel;
            _resourceFetcher = resourceFetcher;
        }

        public string DataTemplateResourceName => "AlertDriverMismatchDataTemplate";

        public bool Dismissed => _alertDriverMismatchModel.Dismissed;

        public IAlertModel AlertModel => _alertDriverMismatchModel;

        /// <summary>
        /// The fetched resource is used as a composite format string, and the driver major version
        /// fills its {0} placeholder. For example, "Version {0}" with a major version of 5 gives
        /// "Version 5".
        /// </summary>
        public string RstIstallerVersionsMessage => string.Format(_resourceFetcher.Fetch(ResourceKeys.FwVersionMismatchMessage), _alertDriverMismatchModel.DriverMajorVersion);

        public override string ToString()
        {
            return RstIstallerVersionsMessage;
        }
    }
}
