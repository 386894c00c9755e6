// Stand-in for the CFDI stamping service: run on its own, it serves until standard input closes.
var app = await StampServer.StampService.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5081");
Console.WriteLine("StampServer: " + app.Urls.First());
await Console.In.ReadToEndAsync();
await app.StopAsync();
