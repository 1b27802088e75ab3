using Autofac;
using RstInterfaces.About;
using RstInterfaces.Alerts;
using RstInterfaces.Base;
using RstInterfaces.Informations;
using RstInterfaces.Main;
using RstInterfaces.Performance;
using RstViewModels.About;
using RstViewModels.Alerts;
using RstViewModels.Informations.Notes;
using RstViewModels.Main;
using RstViewModels.Performance;
using Autofac.Features.AttributeFilters;

namespace RstViewModels.Autofac
{
    /// <summary>
    /// Registers the main window and the pages, notes and alerts that no other module registers.
    /// </summary>
    public class MainViewModelsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // One main window: the screens that switch its page get the instance that shows them.
            builder.RegisterType<MainViewModel>()
                .As<IMainViewModel>()
                .As<IMainContextSwitcher>()
                .SingleInstance();

            builder.RegisterType<AboutViewModel>()
                .As<IAboutViewModel>()
                .WithAttributeFiltering();

            // The About page's children are keyed by AboutContextEnum, as its constructor asks.
            builder.RegisterType<AboutApplicationViewModel>()
                .Keyed<IContext>(AboutContextEnum.Default);

            builder.RegisterType<LicenceDetailsViewModel>()
                .Keyed<IContext>(AboutContextEnum.LicenceDetails);

            builder.RegisterType<PerformanceViewModel>()
                .As<IPerformanceViewModel>();

            builder.RegisterType<PinningFeatureRemovedNote>()
                .As<INoteViewModel>()
                .WithAttributeFiltering();

            builder.RegisterType<VMDRemappingNoteViewModel>()
                .As<INoteViewModel>();

            builder.RegisterType<AlertDriverMismatchViewModel>()
                .As<IAlertViewModel>();
        }
    }
}
