using Telranix.SolneVo.PhotoStudio.Core.Services.Dialogs;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Telranix.SolneVo.PhotoStudio.Core.Extensions
{
    /// <summary>
    /// Class for extended IContainerRegistry functions
    /// </summary>
    public static class ContainerRegistryExtensions
    {
        /// <summary>
        /// Register an IDialogAware instance as a singleton
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="containerRegistry"></param>
        /// <param name="name"></param>
        public static void RegisterSingleInstanceDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
            where TViewModel : IDialogAware
        {
            // With no name given, the view type's name is recorded, while Prism receives the null
            // name and applies its own default; the two must match for Contains lookups to
            // succeed.
            string singleInstanceName = string.IsNullOrWhiteSpace(name) ? typeof(TView).Name : name;
            SingleInstanceDialogs.Add(singleInstanceName);
            containerRegistry.RegisterDialog<TView, TViewModel>(name);
        }
    }
}
