// Stand-in for the vendor application framework's service locator (AppService.Core.IoC): answers from
// the MEF container that TSApplication builds; null when nothing exports the type.
using System.ComponentModel.Composition.Hosting;

namespace AppService.Core
{
    public static class IoC
    {
        internal static CompositionContainer Container;

        public static T Get<T>()
        {
            return Container.GetExportedValueOrDefault<T>();
        }
    }
}
