using System;
using Xamarin.Forms;

namespace POS_FORMS.Services
{
    /// <summary>
    /// The iZettle card reader. Only the iOS head implements it; the pages reach it only when
    /// Globals.Platform is IOS.
    /// </summary>
    public interface iZettle
    {
        bool EnforcedUserAccount(string account);
        void Settings(Page page);
        /// <summary>
        /// Charges the amount on the reader; callback receives the iZettleModel of the payment.
        /// </summary>
        void Charge(Page page, double amount, EventHandler<object> callback);
    }
}
