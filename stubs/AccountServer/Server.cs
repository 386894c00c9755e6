// Stand-in for the app's account server (sign-in, registration, licence, cloud backup): ASP.NET Core on 127.0.0.1; it never grants premium.
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace AccountServer
{
    /// <summary>
    /// Registers accounts, signs them in with password or token and keeps each account's backup
    /// zip, in memory. Answers have the app's UserAuth shape: status, title, message and data =
    /// [premium, remote, device, token]; premium is always false.
    /// </summary>
    public static class Server
    {
        static WebApplication running;

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Starts the server in this process on 127.0.0.1 (port 0 = any free port) and returns
        /// its base address.
        /// </summary>
        public static string Start(int port = 0)
        {
            running = Build(new string[0]);
            running.Urls.Add("http://127.0.0.1:" + port);
            running.StartAsync().GetAwaiter().GetResult();
            return running.Urls.First();
        }

        public static void Stop()
        {
            running?.StopAsync().GetAwaiter().GetResult();
            running = null;
        }

        class Account
        {
            public string Password, Name, Phone, Business, Token;
            public byte[] Backup;
        }

        record Credentials(string account, string password, string name, string phone, string business, string token);

        static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

            app.MapPost("/api/register", (Credentials c, HttpRequest request) =>
            {
                if (string.IsNullOrEmpty(c.account) || string.IsNullOrEmpty(c.password))
                    return Answer(false, "Registro", "Correo y contraseña son requeridos.");
                lock (accounts)
                {
                    if (accounts.ContainsKey(c.account))
                        return Answer(false, "Registro", "Ya existe una cuenta con ese correo.");
                    var account = new Account { Password = c.password, Name = c.name, Phone = c.phone, Business = c.business, Token = Guid.NewGuid().ToString("N") };
                    accounts[c.account] = account;
                    return Answer(true, "Registro", "Cuenta registrada.", request, account);
                }
            });

            app.MapPost("/api/login", (Credentials c, HttpRequest request) =>
            {
                var account = Find(accounts, c.account, c.password);
                return account == null
                    ? Answer(false, "Inicio de sesión", "Correo o contraseña incorrectos.")
                    : Answer(true, "Inicio de sesión", "Bienvenido " + account.Name + ".", request, account);
            });

            app.MapPost("/api/token", (Credentials c, HttpRequest request) =>
            {
                Account account;
                lock (accounts)
                    account = accounts.Values.FirstOrDefault(a => !string.IsNullOrEmpty(c.token) && a.Token == c.token);
                return account == null
                    ? Answer(false, "Sesión", "Tu sesión no es válida, vuelve a iniciar sesión.")
                    : Answer(true, "Sesión", "Sesión verificada.", request, account);
            });

            // The backup of the account whose token signs the request, sent as a file form.
            app.MapPost("/api/backup", async (HttpRequest request) =>
            {
                var token = Bearer(request);
                Account account;
                lock (accounts)
                    account = accounts.Values.FirstOrDefault(a => token != null && a.Token == token);
                if (account == null)
                    return Results.Json(Answer(false, "Respaldo", "Tu sesión no es válida, vuelve a iniciar sesión."), statusCode: 401);
                var form = await request.ReadFormAsync();
                if (form.Files.Count == 0)
                    return Results.Json(Answer(false, "Respaldo", "No se recibió el respaldo."), statusCode: 400);
                using (var file = new MemoryStream())
                {
                    await form.Files[0].CopyToAsync(file);
                    account.Backup = file.ToArray();
                }
                return Results.Json(Answer(true, "Respaldo", "Respaldo guardado en la nube.", request, account));
            }).DisableAntiforgery();

            // The account's last backup, for the credentials sent with Basic authentication.
            app.MapGet("/api/backup", (HttpRequest request) =>
            {
                var (name, password) = Basic(request);
                var account = Find(accounts, name, password);
                if (account == null)
                    return Results.Json(Answer(false, "Restauración", "Correo o contraseña incorrectos."), statusCode: 401);
                if (account.Backup == null)
                    return Results.Json(Answer(false, "Restauración", "No hay respaldo en la nube."), statusCode: 404);
                return Results.File(account.Backup, "application/zip", "backup.zip");
            });

            return app;
        }

        static Account Find(Dictionary<string, Account> accounts, string name, string password)
        {
            lock (accounts)
                return name != null && accounts.TryGetValue(name, out var account) && account.Password == password ? account : null;
        }

        static object Answer(bool status, string title, string message, HttpRequest request = null, Account account = null)
        {
            var data = account == null ? new List<object>() : new List<object> { false, false, request.Headers["Device"].ToString(), account.Token };
            return new { status, title, message, data };
        }

        static string Bearer(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        static (string, string) Basic(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic "))
                return (null, null);
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            var colon = pair.IndexOf(':');
            return colon < 0 ? (null, null) : (pair.Substring(0, colon), pair.Substring(colon + 1));
        }
    }
}
