/*
 * Holds a set of values as plain settable auto-properties with no logic: two decimals, amount and
 * gratuityAmount, and ten strings such as cardBrand, authorizationCode and referenceNumber.
 */
namespace POS_FORMS.Services
{
    public class iZettleModel
    {
        public string AID { get; set; }
        public string TSI { get; set; }
        public string TVR { get; set; }
        public decimal amount { get; set; }
        public string applicationName { get; set; }
        public string authorizationCode { get; set; }
        public string cardBrand { get; set; }
        public string entryMode { get; set; }
        public decimal gratuityAmount { get; set; }
        public string obfuscatedPan { get; set; }
        public string panHash { get; set; }
        public string referenceNumber { get; set; }
    }
}
