/*
 * Base for the Optane view models: keeps the shared Optane model for subclasses, requires each
 * subclass to name its view's data template, and renders as empty text.
 */
using RstInterfaces.Base;
using RstInterfaces.Optane.Models;

using RstUtils;

namespace RstViewModels.Optane
{
    public abstract class AbstractOptaneViewModel : NotifyPropertyChanged, IContext
    {
        protected AbstractOptaneViewModel(IOptaneModel model)
        {
            Model = model;
        }
        
        public abstract string DataTemplateResourceName { get; }

        public override string ToString() => string.Empty;

        protected IOptaneModel Model { get; }
    }
}
