using System;
using System.IO;
using System.Linq;
using Autofac;
using RstInterfaces.Base;
using RstInterfaces.Main;
using RstInterfaces.ViewModels;
using RstViewModels.Main;

namespace RstUI
{
    /// <summary>
    /// Starts the program over a storage layout (the first argument, else the sample) and prints
    /// what the main window shows first.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var layoutPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "sample-layout.json");
            using (var container = CompositionRoot.Build(layoutPath))
            {
                var main = (MainViewModel)container.Resolve<IMainViewModel>();
                Console.WriteLine("Pages: " + string.Join(", ", main.Pages.Select(PageName)));
                Console.WriteLine("Selected page: " + PageName(main.SelectedPage));
                Console.WriteLine("Storage status: " + main.StorageStatus.StatusIcon + " " + main.StorageStatus.StatusMessage);
                Console.WriteLine("Information view: " + (main.IsInformationViewOpened ? "open" : "closed"));
                foreach (var note in main.Notes)
                {
                    Console.WriteLine($"  Note (priority {note.Priority}): {note.DataTemplateResourceName}");
                }
                foreach (var alert in main.Alerts)
                {
                    Console.WriteLine("Alert: " + alert);
                }
            }
        }

        private static string PageName(IContext page)
            => (page as ITabViewModel)?.Title ?? page.GetType().Name.Replace("ViewModel", string.Empty);
    }
}
