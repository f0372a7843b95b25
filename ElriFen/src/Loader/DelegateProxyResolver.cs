/*
 * Fills static delegate fields at run time from metadata tokens in this assembly's manifest
 * module. ResolveDelegates turns a type row index into a type, then binds each of its public
 * fields to a method found from that field's own token.
 */
namespace ACME.Loader
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    internal class DelegateProxyResolver
    {
        internal delegate void ObjectHandler(object o);

        internal static System.Reflection.Module manifestModule;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResolveDelegates(int typemdt)
        {
            // A TypeDef token has 0x02 in its top byte, so typemdt 5 becomes token 0x02000005.
            System.Type t = manifestModule.ResolveType(0x2000000 + typemdt);
            foreach (System.Reflection.FieldInfo fieldInfo in t.GetFields())
            {
                // Adding 0x06000000 to a field token like 0x04000003 gives 0x0A000003, the
                // MemberRef row with the same index.
                System.Reflection.MethodInfo method = (System.Reflection.MethodInfo)manifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x6000000);
                // The field's declaring type t is also the delegate type, and null as the target
                // sets the field statically.
                fieldInfo.SetValue(null, System.Delegate.CreateDelegate(t, method));
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DelegateProxyResolver()
        {
            setA8getukT5ZB6x2r.wIa7KqPkhS54MSak9P.AWjikDvzfIIPw();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DelegateProxyResolver()
        {
            setA8getukT5ZB6x2r.wIa7KqPkhS54MSak9P.AWjikDvzfIIPw();
            // The static constructor sets manifestModule before any ResolveDelegates call can use
            // it.
            manifestModule = typeof(DelegateProxyResolver).Assembly.ManifestModule;
        }
    }
}
