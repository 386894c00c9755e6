using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using POS_FORMS.Helpers;
using POS_FORMS.Models;

namespace POS_FORMS.API
{
    /// <summary>
    /// Client of the account server at Settings.Address: sign-in, registration and the cloud
    /// backup of the database. Every request carries the device id; every answer is a UserAuth,
    /// or null when the server could not be reached or read.
    /// </summary>
    public class Service
    {
        static readonly HttpClient client = new HttpClient();

        public Task<UserAuth> Login(string account, string password)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
                return Task.FromResult(new UserAuth { status = false, title = "Requerido", message = "Debes colocar tu correo y tu contraseña." });
            return Post("api/login", new { account, password });
        }

        /// <summary>
        /// Signs in again with the token stored at the last sign-in.
        /// </summary>
        public Task<UserAuth> LoginWithToken()
        {
            return Post("api/token", new { token = Settings.Token });
        }

        public Task<UserAuth> Register(string account, string password, string name, string phone, string business)
        {
            return Post("api/register", new { account, password, name, phone, business });
        }

        /// <summary>
        /// Zips a copy of the database, under the backup file's name, into TempZipFile and sends
        /// it for the signed-in account; completed gets the server's answer as JSON.
        /// </summary>
        public void Upload(EventHandler<double> progress, EventHandler<string> completed)
        {
            File.Copy(Preferences.DBFile, Preferences.BackupDBFile, true);
            File.Delete(Preferences.TempZipFile);
            using (var zip = ZipFile.Open(Preferences.TempZipFile, ZipArchiveMode.Create))
                zip.CreateEntryFromFile(Preferences.BackupDBFile, Path.GetFileName(Preferences.BackupDBFile));
            File.Delete(Preferences.BackupDBFile);

            var web = NewWebClient();
            web.Headers[HttpRequestHeader.Authorization] = "Bearer " + Settings.Token;
            web.UploadProgressChanged += (s, e) => progress?.Invoke(this, e.ProgressPercentage);
            web.UploadFileCompleted += (s, e) => completed?.Invoke(this, e.Error == null ? Encoding.UTF8.GetString(e.Result) : ErrorBody(e.Error));
            web.UploadFileAsync(Url("api/backup"), "POST", Preferences.TempZipFile);
        }

        /// <summary>
        /// Downloads the account's backup zip into localFile, signing in with the credentials
        /// just entered.
        /// </summary>
        public void Restore_DataBase(ApiLogin login, string localFile, DownloadProgressChangedEventHandler progress, AsyncCompletedEventHandler completed)
        {
            var web = NewWebClient();
            web.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login.account + ":" + login.password));
            web.DownloadProgressChanged += progress;
            web.DownloadFileCompleted += completed;
            web.DownloadFileAsync(Url("api/backup"), localFile);
        }

        async Task<UserAuth> Post(string path, object body)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Url(path))
                {
                    Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
                };
                request.Headers.TryAddWithoutValidation("Device", Globals.DeviceId);
                var response = await client.SendAsync(request);
                return JsonConvert.DeserializeObject<UserAuth>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                Console.WriteLine("API " + path + ": " + e.Message);
                return null;
            }
        }

        static WebClient NewWebClient()
        {
            var web = new WebClient();
            web.Headers["Device"] = Globals.DeviceId;
            return web;
        }

        static Uri Url(string path)
        {
            return new Uri(Settings.Address.TrimEnd('/') + "/" + path);
        }

        /// <summary>
        /// The server's answer to a refused upload, or nothing when there was none.
        /// </summary>
        static string ErrorBody(Exception error)
        {
            var response = (error as WebException)?.Response;
            if (response == null)
                return "";
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }
}
