// Stand-in for the ZaltaRo back-end server (not in this repository): a plain in-memory ASP.NET Core
// minimal API that answers the routes AppClient and the agent call, in the shapes they read.
// Start: dotnet run --project stubs/ZaltaRo.Server -- --urls http://127.0.0.1:5080
ZaltaRo.Server.StubServer.Create(args).Run();
