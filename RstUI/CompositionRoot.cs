using Autofac;
using NLog;
using RstInterfaces.About;
using RstInterfaces.Components;
using RstInterfaces.Informations;
using RstInterfaces.RAID;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using RstModels;
using RstStubs;
using RstUtils;
using RstUtils.Verifiers;
using RstViewModels.Autofac;

namespace RstUI
{
    /// <summary>
    /// Builds the program's container over a storage layout file.
    /// </summary>
    public static class CompositionRoot
    {
        public static IContainer Build(string layoutPath)
        {
            var builder = new ContainerBuilder();

            builder.RegisterModule<ManageViewModelsModule>();
            builder.RegisterModule<RAIDViewModelsModule>();
            builder.RegisterModule<SettingsViewModelsModule>();
            builder.RegisterModule<OptaneViewModelsModule>();
            builder.RegisterModule<MainViewModelsModule>();

            builder.RegisterType<ResourceFetcher>().As<IResourceFetcher>().SingleInstance();
            builder.RegisterType<NotesPriorities>().As<INotesPriorities>().SingleInstance();
            builder.Register(c => LogManager.GetLogger("Rst")).As<ILogger>().SingleInstance();

            // Each user of a verifier gets its own, so each keeps its own result.
            builder.RegisterType<VolumeNameVerifier>().Keyed<IVerifier<string>>(VerifiersEnum.VolumeNameVerifier);
            builder.RegisterType<SpareDiskVerifier>().Keyed<IVerifier<IDiskModel>>(VerifiersEnum.SpareDiskVerifier);
            builder.RegisterType<DiskForVolumeRebuildVerifier>().Keyed<IVerifier<(IDiskModel, IVolumeModel)>>(VerifiersEnum.DiskForVolumeRebuildVerifier);
            builder.RegisterType<VerifierIncreaseVolumeSize>().Keyed<IVerifier<IVolumeModel>>(VerifiersEnum.VerifierIncreaseVolumeSize);
            builder.RegisterType<VerifierChangeRaidType>().Keyed<IVerifier<IVolumeModel>>(VerifiersEnum.VerifierChangeRaidType);
            builder.RegisterType<VerifierMarkAsNormalVolume>().Keyed<IVerifier<IVolumeModel>>(VerifiersEnum.VerifierMarkAsNormalVolume);
            builder.RegisterType<VerifierRebuildVolume>().Keyed<IVerifier<IVolumeModel>>(VerifiersEnum.VerifierRebuildVolume);
            builder.RegisterType<IsOptaneSupportedInDisk>().Keyed<IVerifier<IOptaneControllerModel>>(VerifiersEnum.IsOptaneSupportedInDisk);

            builder.RegisterType<RAIDDataModel>().As<IRAIDDataModel>();
            builder.RegisterType<RAIDSelectionModel>().As<IRAIDSelectionModel>();
            builder.RegisterType<RAIDConfigurationModel>().As<IRAIDConfigurationModel>();
            builder.RegisterType<RAIDConfirmationModel>().As<IRAIDConfirmationModel>();
            builder.RegisterType<AboutModel>().As<IAboutModel>();

            builder.RegisterModule(new StubModule(layoutPath));

            return builder.Build();
        }
    }
}
