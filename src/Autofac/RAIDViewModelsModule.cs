/*
 * Registers the RAID creation page under its interfaces, and its three steps as IRAIDContext keyed
 * by RAIDContextEnum, so each step is resolved by its key.
 */
using Autofac;
using RstInterfaces.Base;
using RstInterfaces.RAID;
using RstViewModels.RAID;
using Autofac.Features.AttributeFilters;

namespace RstViewModels.Autofac
{
    public class RAIDViewModelsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<RAIDViewModel>()
                .AsImplementedInterfaces();

            // Only this step is registered with attribute filtering, so only its constructor can
            // have KeyFilter attributes honoured.
            builder.RegisterType<RAIDSelectTypeViewModel>()
                .Keyed<IRAIDContext>(RAIDContextEnum.SelectType)
                .WithAttributeFiltering();

            builder.RegisterType<RAIDConfigurationViewModel>()
                .Keyed<IRAIDContext>(RAIDContextEnum.Configuration);

            builder.RegisterType<RAIDConfirmationViewModel>()
                .Keyed<IRAIDContext>(RAIDContextEnum.Confirmation);
        }
    }
}
