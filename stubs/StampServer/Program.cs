// Stand-in for the CFDI stamping service: run on its own (--urls, by default http://127.0.0.1:5081), it serves until stopped.
var urls = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"];
var app = await StampServer.StampService.Start(urls ?? "http://127.0.0.1:5081");
Console.WriteLine("StampServer: " + app.Urls.First());
await app.WaitForShutdownAsync();
