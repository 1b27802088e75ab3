/*
 * Registers with Autofac the Manage page and the view models for arrays, disks, volumes, hybrid
 * disks and their actions. Each action screen is keyed as IContextWithReload under a value of a
 * volume, disk, array or storage context enum, so it is resolved by that key and not as a plain
 * interface. Where a view model has several constructors or needs a value bound in, a hand-written
 * factory decides how it is built. The disk properties registration picks its constructor from the
 * type of the model passed in.
 */
using Autofac;
using System;
using System.Linq;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Utils;
using RstInterfaces.Components.Disk;
using RstInterfaces.Components.HybridDisk;
using RstInterfaces.Components.Optane;
using RstViewModels.Components;
using RstViewModels.Components.Array;
using RstViewModels.Components.Disk;
using RstViewModels.Components.HybridDisk;
using RstViewModels.Components.Volume;
using RstViewModels.Manage;
using Autofac.Features.AttributeFilters;

namespace RstViewModels.Autofac
{
    public class ManageViewModelsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Exposed under every interface it implements. WithAttributeFiltering makes
            // constructor parameters marked with KeyFilter resolve to the service registered under
            // that key.
            builder.RegisterType<ManageViewModel>()
                .AsImplementedInterfaces()
                .WithAttributeFiltering();

            builder.RegisterType<RenameVolumeViewModel>()
                .Keyed<IContextWithReload>(VolumeContextEnum.RenameVolume)
                .WithAttributeFiltering();

            // Registered without attribute filtering, so a KeyFilter attribute on this constructor
            // would not be honoured.
            builder.RegisterType<InitializeVolumeViewModel>()
                .Keyed<IContextWithReload>(VolumeContextEnum.InitializeVolume);

            builder.RegisterType<VerifyVolumeViewModel>()
                .Keyed<IContextWithReload>(VolumeContextEnum.VerifyVolume);

            builder.RegisterType<DeleteVolumeViewModel>()
                .Keyed<IContextWithReload>(VolumeContextEnum.DeleteVolume);

            // The storage overview is keyed on a different enum from the volume contexts; the
            // Manage page asks for it under StorageContextEnum.Default.
            builder.RegisterType<ManageStorageViewModel>()
               .Keyed<IContextWithReload>(StorageContextEnum.Default)
               .WithAttributeFiltering();

            builder.RegisterType<MarkAsSpareDiskViewModel>()
                .Keyed<IContextWithReload>(DiskContextEnum.MarkAsSpareDisk)
                .WithAttributeFiltering();

            builder.RegisterType<ClearMetadataViewModel>()
               .Keyed<IContextWithReload>(DiskContextEnum.ClearMetadata)
               .WithAttributeFiltering();

            builder.RegisterType<IncreaseVolumeSizeViewModel>()
               .Keyed<IContextWithReload>(VolumeContextEnum.IncreaseVolumeSize);

            builder.RegisterType<ChangeCacheModeViewModel>()
               .Keyed<IContextWithReload>(VolumeContextEnum.ChangeCacheMode);

            builder.RegisterType<AddDiskToArrayViewModel>()
                .Keyed<IContextWithReload>(ArrayContextEnum.AddDiskToArray)
                .WithAttributeFiltering();

            builder.RegisterType<AddVolumeToArrayViewModel>()
                .Keyed<IContextWithReload>(ArrayContextEnum.AddVolumeToArray)
                .WithAttributeFiltering();

            builder.RegisterType<ChangeRaidTypeViewModel>()
                .Keyed<IContextWithReload>(VolumeContextEnum.ChangeRaidType)
                .WithAttributeFiltering();

            builder.RegisterType<RebuildVolumeViewModel>()
                .Keyed<IContextWithReload>(VolumeContextEnum.RebuildVolume)
                .WithAttributeFiltering();

            builder.RegisterType<ArrayViewModel>()
                .AsImplementedInterfaces();

            builder.RegisterType<ArrayActionsViewModel>()
                .AsImplementedInterfaces()
                .WithAttributeFiltering();

            builder.RegisterType<DiskViewModel>()
                .AsImplementedInterfaces();

            // An explicit Func registration takes the place of the delegate Autofac would
            // generate, fixing which DiskViewModel constructor runs. The properties factory and
            // the resource fetcher are resolved once, when the Func is built, because the resolve
            // context must not be kept for later use. The returned delegate captures them.
            builder.Register<Func<IDiskModel, IDiskViewModel>>(ctx =>
            {
                var propFunc = ctx.Resolve<Func<IDiskModel, IDiskPropertiesViewModel>>();
                var resourceFetcher = ctx.Resolve<IResourceFetcher>();
                return (IDiskModel diskModel) => new DiskViewModel(diskModel, propFunc, resourceFetcher);
            });

            // Parameterless factory for a placeholder disk view model. The hybrid disk factory
            // below passes it on as the missing-disk factory.
            builder.Register<Func<IDiskViewModel>>(ctx =>
            {
                var resourceFetcher = ctx.Resolve<IResourceFetcher>();
                return () => new DiskViewModel(resourceFetcher);
            });

            // Same shape as the IDiskModel factory, but hands DiskViewModel the third-party
            // properties factory and the matching constructor.
            builder.Register<Func<IThirdPartyDiskModel, IDiskViewModel>>(ctx =>
            {
                var thirdPartyPropFunc = ctx.Resolve<Func<IThirdPartyDiskModel, IDiskPropertiesViewModel>>();
                var resourceFetcher = ctx.Resolve<IResourceFetcher>();
                return (IThirdPartyDiskModel diskModel) => new DiskViewModel(diskModel, thirdPartyPropFunc, resourceFetcher);
            });

            builder.RegisterType<DiskPropertiesViewModel>()
                .AsImplementedInterfaces();

            // Registered after DiskPropertiesViewModel, so this delegate becomes the default for
            // IDiskPropertiesViewModel. It expects a TypedParameter first, as the generated Func
            // factories above supply when called with a model. Resolving with no parameters fails
            // at the ElementAt call, and a first parameter of another kind fails at the cast.
            builder.Register<IDiskPropertiesViewModel>((ctx, par) =>
            {
                var resourceFetcher = ctx.Resolve<IResourceFetcher>();
                var parameter = (TypedParameter)par.ElementAt(0);

                // The third-party check comes first, so a value implementing both interfaces gets
                // the third-party constructor.
                var thirdPartyDiskModel = parameter.Value as IThirdPartyDiskModel;
                if (thirdPartyDiskModel != null)
                {
                    return new DiskPropertiesViewModel(thirdPartyDiskModel, resourceFetcher);
                }

                var diskModel = parameter.Value as IDiskModel;
                if (diskModel != null)
                {
                    return new DiskPropertiesViewModel(diskModel, resourceFetcher);
                }

                // A value matching neither interface, including null, ends here with the
                // parameter's declared type in the message.
                throw new Exception("Unexpected type while resolving DiskPropertiesViewModel: " + parameter.Type.Name);
            });

            builder.RegisterType<DiskActionsViewModel>()
                .AsImplementedInterfaces()
               .WithAttributeFiltering();

            builder.RegisterType<VolumeViewModel>()
                .AsImplementedInterfaces();

            builder.RegisterType<VolumePropertiesViewModel>()
                .AsImplementedInterfaces();

            builder.RegisterType<VolumeActionsViewModel>()
                .AsImplementedInterfaces()
                .WithAttributeFiltering();

            builder.RegisterType<HybridDiskViewModel>()
                .AsImplementedInterfaces();

            // The parameter list is not read; both arguments come through the returned delegate
            // instead. The switcher given for each hybrid disk is bound into a one-argument disk
            // factory, so every disk view model created for that hybrid disk receives that same
            // switcher.
            builder.Register<Func<IHybridDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IHybridDiskViewModel>>((ctx, parms) =>
            {
                var resourceFetcher = ctx.Resolve<IResourceFetcher>();
                var optaneVolumeViewModelFunc = ctx.Resolve<Func<IOptaneControllerModel, IOptaneVolumeViewModel>>();
                var diskViewModelFunc = ctx.Resolve<Func<IDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IDiskViewModel>>();
                var missingDiskViewModelFunc = ctx.Resolve<Func<IDiskViewModel>>();
                return (IHybridDiskModel hybridModel, IContextSwitcher<DiskContextEnum, IDiskModel> switcher)
                    => new HybridDiskViewModel(resourceFetcher,
                                               hybridModel,
                                               optaneVolumeViewModelFunc,
                                               // The disk action needs to be aware of the switcher.
                                               diskModel => diskViewModelFunc(diskModel, switcher),
                                               missingDiskViewModelFunc);
            });

            builder.RegisterType<ATAPIDeviceViewModel>()
                .AsImplementedInterfaces();

            builder.RegisterType<PortViewModel>()
                .AsImplementedInterfaces();

            builder.RegisterType<OptaneVolumeViewModel>()
                .AsImplementedInterfaces();

            builder.RegisterType<OptaneArrayViewModel>()
                .AsImplementedInterfaces();
          
            builder.RegisterType<StorageStatusViewModel>()
                .AsImplementedInterfaces();   
        }
    }
}
