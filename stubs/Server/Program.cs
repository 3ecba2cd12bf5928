// Stands in for the app's servers; see ServerApp.cs and README.md.
Priralin.Server.ServerApp.Create(args).Run();
