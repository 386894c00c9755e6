using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace POS_FORMS.Factura
{
    /// <summary>
    /// A stamped file as the service returns it: Content is base64.
    /// </summary>
    public class FacturaArchivo
    {
        public string Content { get; set; }
    }

    /// <summary>
    /// Client of the stamping service at Helpers.Settings.StampAddress.
    /// </summary>
    public class FacturAPI
    {
        internal static string Url(string path)
        {
            return Helpers.Settings.StampAddress.TrimEnd('/') + "/" + path;
        }

        /// <summary>
        /// The stamped invoice as "XML" or "PDF"; null when the service has no such file.
        /// </summary>
        public async Task<FacturaArchivo> Factura_Download(string facturaId, string formato)
        {
            using (var http = new HttpClient())
            {
                var response = await http.GetAsync(Url("cfdi/" + formato.ToLower() + "/" + facturaId));
                if (!response.IsSuccessStatusCode)
                    return null;
                return JsonConvert.DeserializeObject<FacturaArchivo>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
