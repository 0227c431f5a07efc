/*
 * Sets the global Akavache application name and initializes its caches, and exposes a task that
 * shuts those caches down.
 */
using Akavache;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Persistance
{
    public static class AkavacheSetup
    {
        public static void Setup()
        {
            Akavache.BlobCache.ApplicationName = "com.welnolix.produceraccess";
            Akavache.BlobCache.EnsureInitialized();
        }
        public static Task Shutdown()
        {
            return Akavache.BlobCache.Shutdown();
        }
    }
}
