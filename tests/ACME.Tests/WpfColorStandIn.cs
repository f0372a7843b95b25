using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace ACME.Tests
{
    /// <summary>
    /// WPF cannot load here; DevData needs only its Color, which the test-only PresentationCore
    /// (tests/PresentationCore) holds. It is handed to the runtime before any test runs.
    /// </summary>
    internal static class WpfColorStandIn
    {
        [ModuleInitializer]
        internal static void Hook()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) => name.Name == "PresentationCore"
                ? context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "PresentationCore.dll"))
                : null;
        }
    }
}
