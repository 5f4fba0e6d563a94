// Stand-in server: starts the Azure Files share and extension manager API replacements of StubServer.
Quaravex.DevAssist.Stubs.StubServer.Build(args).Run();
