using Autofac;
using RstInterfaces.Base;
using RstViewModels.Settings;
using Autofac.Features.AttributeFilters;

namespace RstViewModels.Autofac
{
    /// <summary>
    /// Registers the settings shell and its keyed pages; the Default key is the page shown first.
    /// </summary>
    public class SettingsViewModelsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<SettingsMainViewModel>()
                .AsImplementedInterfaces()
                .WithAttributeFiltering();

            // Keyed as plain IContext, so callers must resolve these with SettingsContextEnum keys
            // and not with IContextWithReload. The settings page disposes the pages it replaces.
            builder.RegisterType<SettingsViewModel>()
                .Keyed<IContext>(SettingsContextEnum.Default)
                .ExternallyOwned();

            builder.RegisterType<SettingsVMDRemappingViewModel>()
                .Keyed<IContext>(SettingsContextEnum.VMDRemapping);
        }
    }
}
