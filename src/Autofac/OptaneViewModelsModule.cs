using Autofac;
using Autofac.Features.AttributeFilters;

namespace RstViewModels.Autofac
{
    /// <summary>
    /// Holds no registrations; adding it to the container changes nothing.
    /// </summary>
    public class OptaneViewModelsModule : Module
    {

    }
}
