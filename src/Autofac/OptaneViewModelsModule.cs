using Autofac;
using Autofac.Features.AttributeFilters;
using RstViewModels.Optane;

namespace RstViewModels.Autofac
{
    /// <summary>
    /// Registers the cache acceleration page, which creates its screens itself.
    /// </summary>
    public class OptaneViewModelsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<OptaneViewModel>()
                .AsImplementedInterfaces();
        }
    }
}
