/*
 * Gives a read-only status icon and message for the system, taken once at construction from the
 * system info model sequence. Nothing changes afterwards and no change notices are raised, so
 * showing a new status needs a new instance.
 */
using System.Collections.Generic;
using RST.Types;
using RstInterfaces.Components;
using RstInterfaces.Utils;

using RstUtils;

namespace RstViewModels.Components
{
    public class StorageStatusViewModel : IStorageStatusViewModel
    {
        #region fields
        private IResourceFetcher _resourceFetcher;
        /// <summary>
        /// Stays Unknown when the lookup in the constructor reports no model found.
        /// </summary>
        private SystemStatusEnum _status = SystemStatusEnum.Unknown;
        #endregion

        public StorageStatusViewModel(IEnumerable<ISystemInfoModel> systemInfoModel,
            IResourceFetcher resourceFetcher)
        {
            _resourceFetcher = resourceFetcher;

            
            var (systemInfo, found) = systemInfoModel.TrySingleOrDefault();

            if (found)
            {
                _status = systemInfo.SystemStatus;
            }
        }

        /// <summary>
        /// Warning maps to the alert icon and Error to the error icon; every other status, Unknown
        /// included, gets the OK icon. A missing resource yields an empty string rather than null.
        /// </summary>
        public object StatusIcon
        {
            get
            {
                object iconResource = null;
                bool resourceFound = false;
                switch (_status)
                {
                    case SystemStatusEnum.Warning:
                        (iconResource, resourceFound) = _resourceFetcher.GetAppResourceObject("AlertIcon");
                        break;
                    case SystemStatusEnum.Error:
                        (iconResource, resourceFound) = _resourceFetcher.GetAppResourceObject("ErrorIcon");
                        break;
                    default:
                        (iconResource, resourceFound) = _resourceFetcher.GetAppResourceObject("OkIcon");
                        break;
                }

                if (!resourceFound)
                {
                    return "";
                }

                return iconResource;
            }
        }

        public string StatusMessage
        {
            get
            {
                var msg = string.Empty;
                // There occurs some error when GetEnumString() does not find 
                // value for passed argument. To avoid catastrophic error try/catch - method is used.
                try
                {
                    msg = _resourceFetcher.GetEnumString(_status);
                }
                catch { }
                // Every status other than Ok, Unknown included, gets the see-information text
                // appended after a space. If the enum lookup threw, the message is just that
                // suffix with a leading space.
                if(_status != SystemStatusEnum.Ok)
                {
                    msg = msg + " " + _resourceFetcher.Fetch(ResourceKeys.SeeInformation);
                }
                
                return msg;
            }
        }
        
        public override string ToString()
        {
            return StatusMessage;
        }
    }
}
