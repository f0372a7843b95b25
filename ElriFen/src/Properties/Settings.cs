namespace ACME.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Runtime.CompilerServices;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.1.0.0")] 
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance;

        public static Settings Default
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
            {
                return defaultInstance;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Settings()
        {
            setA8getukT5ZB6x2r.wIa7KqPkhS54MSak9P.AWjikDvzfIIPw();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Settings()
        {
            setA8getukT5ZB6x2r.wIa7KqPkhS54MSak9P.AWjikDvzfIIPw();
            defaultInstance = ((Settings)(System.Configuration.SettingsBase.Synchronized(new Settings())));
        }
    }
}
