// Stand-in: registers the storage service, its driver and the operating system with the
// container, over the layout file it is given.
using System.Collections.Generic;
using System.Linq;
using Autofac;
using RstInterfaces.Components;
using RstInterfaces.Optane.Models;

namespace RstStubs
{
    public class StubModule : Module
    {
        private readonly string _layoutPath;

        public StubModule(string layoutPath)
        {
            _layoutPath = layoutPath;
        }

        protected override void Load(ContainerBuilder builder)
        {
            var storage = new StorageSystem(Layout.Load(_layoutPath));
            var host = new HostSystem();
            var optane = new OptaneModel(storage, host);

            builder.RegisterInstance(storage).AsSelf().AsImplementedInterfaces();
            builder.RegisterInstance(host);
            builder.RegisterInstance(optane).AsSelf().AsImplementedInterfaces();
            builder.RegisterInstance(new ConsoleToast()).AsSelf().AsImplementedInterfaces();
            builder.RegisterInstance(new SettingsModel(storage.Layout, host)).AsImplementedInterfaces();
            builder.RegisterInstance(new PerformanceModel(storage.Layout, storage)).AsImplementedInterfaces();
            builder.RegisterInstance(new AlertDriverMismatchModel(storage.Layout)).AsImplementedInterfaces();

            // The collections are read anew at each resolve, so a view model sees the storage as
            // it is then.
            builder.Register<IEnumerable<IDiskModel>>(c => storage.Disks.ToList());
            builder.Register<IEnumerable<IControllerModel>>(c => storage.Controllers.ToList());
            builder.Register<IEnumerable<ISystemInfoModel>>(c => new ISystemInfoModel[] { storage.SystemInfo });
            builder.Register<IEnumerable<IOptaneControllerModel>>(c => storage.OptaneControllers.ToList());
            builder.Register<IEnumerable<IOptaneStatus>>(c => new IOptaneStatus[] { new OptaneStatus { RequiresVMDRemap = storage.Layout.Acceleration.RequiresVmdRemap } });
        }
    }
}
