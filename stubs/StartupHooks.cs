// Stand-in for the protection runtime's start-up hooks: the calls run and do nothing else.
// MetadataResolver is the exception: it resolves a type token in this assembly's module for real.
namespace App.Bootstrap
{
    internal static class Startup
    {
        internal static void iPS5RTozSWisc()
        {
        }

        internal static void Initialize()
        {
        }

        internal static void Flush()
        {
        }
    }
}

namespace AppInitializer
{
    internal static class Loader
    {
        internal static void Start()
        {
        }
    }
}

namespace App.Metadata
{
    using System;

    internal static class MetadataResolver
    {
        internal static RuntimeTypeHandle GetTypeHandleFromToken(int token)
        {
            return typeof(MetadataResolver).Module.ResolveType(token).TypeHandle;
        }
    }
}

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        internal static class Bootstrap
        {
            internal static void Run()
            {
            }
        }
    }
}
