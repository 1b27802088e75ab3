/*
 * Computes every About value on each read rather than storing it; only the system info models are
 * kept from construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RstInterfaces.About;
using RstInterfaces.Components;
using RstUtils;

namespace RstModels
{
    /// <summary>
    /// The About page's data: the program's version and copyright from its assembly, the driver
    /// version from the service, and the third-party packages the program ships.
    /// </summary>
    public class AboutModel : IAboutModel
    {
        private static readonly string[] _thirdPartyPackages = { "Autofac", "NLog" };

        private readonly IEnumerable<ISystemInfoModel> _systemInfoModels;

        public AboutModel(IEnumerable<ISystemInfoModel> systemInfoModels)
        {
            _systemInfoModels = systemInfoModels;
        }

        /// <summary>
        /// Keeps the text before the first '+', dropping the build metadata appended after it; null
        /// when the attribute is absent.
        /// </summary>
        public string ProductVersion => typeof(AboutModel).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0];

        public string Copyright => typeof(AboutModel).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;

        /// <summary>
        /// Null whenever the value returned by TrySingleOrDefault is null, through the ?. operator.
        /// </summary>
        public string DriverVersion => _systemInfoModels.TrySingleOrDefault().value?.DriverVersion;

        /// <summary>
        /// One notice per listed package name, in list order, built fresh on each read.
        /// </summary>
        public IEnumerable<ICopyrightNotice> CopyrightNotices => _thirdPartyPackages.Select(name => new CopyrightNotice(name)).ToList();
    }

    public class CopyrightNotice : ICopyrightNotice
    {
        public CopyrightNotice(string componentName)
        {
            ComponentName = componentName;
        }

        public string ComponentName { get; }
    }
}
