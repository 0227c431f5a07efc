// Stand-in for the producer portal REST API and its OIDC sign-in server (no such server can be reached here).
//
//   dotnet run --project stubs/Server -- [--port 5080] [--seed path/to/seed.json]
//
// Listens on 127.0.0.1 only (default port 5080; the seed defaults to stubs/Server/seed.json, built in). Point the app at it with
//   PRODUCER_ACCESS_API=http://127.0.0.1:5080/api         (the REST routes live under /api)
//   PRODUCER_ACCESS_AUTHORITY=http://127.0.0.1:5080/auth  (GET /auth/connect/authorize, POST /auth/connect/token)
// Signing pages are at /sign/{token}. The sign-in signs the seed's member in at once; API calls need its bearer token.
// Tests start it in-process with StubServer.Start(port) (port 0 picks a free one) and read RunningServer.State.
namespace Stubs.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string seed = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--seed") seed = args[++i];
            }
            using var server = StubServer.Start(port, seed);
            Console.WriteLine($"Stand-in server: PRODUCER_ACCESS_API={server.ApiBase} PRODUCER_ACCESS_AUTHORITY={server.Authority}");
            server.App.WaitForShutdown();
        }
    }
}
