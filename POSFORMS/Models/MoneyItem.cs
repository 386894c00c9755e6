/*
 * Carries one payment amount with its pay type, currency, flag and exchange rate, with no logic of
 * its own.
 */
using System;

namespace POS_FORMS.Models
{
    public class MoneyItem
    {
        public PayType Type { get; set; }
        public string Currency { get; set; }
        public string Flag { get; set; }
        public decimal Exchange { get; set; }
        public decimal Total { get; set; }
    }
}
