/*
 * Holds an authentication response whose data list is read by position. Entries become flags and
 * strings without throwing when the list is short or missing.
 */
using System;
using System.Collections.Generic;

namespace POS_FORMS.Models
{
    public class UserAuth
    {
        public bool status { get; set; }
        public string title { get; set; }
        public string message { get; set; }
        public List<object> data { get; set; }

        public bool premium => GetBoolean(0);
        public bool remote => GetBoolean(1);
        public string device => GetString(2);
        public string token => GetString(3);
        /// <summary>
        /// Reads index 0, the same entry as premium.
        /// </summary>
        public bool needSupportReset => data != null && data.Count > 0 && ToBool(data[0]);

        private string GetString(int index)
        {
            if (data == null || index >= data.Count) return string.Empty;
            // A null entry gives null here, not string.Empty.
            return data[index]?.ToString();
        }

        private bool GetBoolean(int index)
        {
            if (data == null || index >= data.Count) return false;
            return ToBool(data[index]);
        }

        private static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool b) return b;
            // Non-bool values go through Convert.ToBoolean, so "true" or 1 give true. A value it
            // rejects, such as "yes", gives false.
            try { return Convert.ToBoolean(value); } catch { return false; }
        }
    }
}
