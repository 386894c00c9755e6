// Helpers/Settings.cs
using System;
using System.Collections.Generic;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace POS_FORMS.Helpers
{
    /// <summary>
    /// Static facade over the platform settings store. Each property reads and writes one persisted
    /// value under a key equal to its own name, so renaming a key string orphans values already
    /// saved on devices.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Fetched anew on each access rather than cached, so every read and write goes straight to
        /// CrossSettings.Current.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// String settings fall back to an empty string when nothing has been saved, so callers
        /// should test for empty rather than null.
        /// </summary>
        public static string Account
        {
            get
            {
                return AppSettings.GetValueOrDefault("Account", string.Empty);
            }
            set { AppSettings.AddOrUpdateValue("Account", value); }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault("Password", string.Empty);
            }
            set { AppSettings.AddOrUpdateValue("Password", value); }
        }

        public static string Token
        {
            get
            {
                return AppSettings.GetValueOrDefault("Token", string.Empty);
            }
            set { AppSettings.AddOrUpdateValue("Token", value); }
        }

        /// <summary>
        /// Defaults to false until a value has been saved. The stored key is "isLogin" in lower
        /// camel case, matching the property name.
        /// </summary>
        public static bool isLogin
        {
            get
            {
                return AppSettings.GetValueOrDefault("isLogin", false);
            }
            set { AppSettings.AddOrUpdateValue("isLogin",value); }
        }

        public static string Address
        {
            get
            {
                return AppSettings.GetValueOrDefault("Address", String.Empty);
            }
            set { AppSettings.AddOrUpdateValue("Address",value); }
        }

        /// <summary>
        /// Base address of the CFDI stamping service.
        /// </summary>
        public static string StampAddress
        {
            get
            {
                return AppSettings.GetValueOrDefault("StampAddress", String.Empty);
            }
            set { AppSettings.AddOrUpdateValue("StampAddress", value); }
        }

        /// <summary>
        /// Defaults to false, so a device with nothing saved reads as not having the 80 mm printer
        /// option set.
        /// </summary>
        public static bool Printer80mm
        {
            get
            {
                return AppSettings.GetValueOrDefault("Printer80mm", false);
            }
            set { AppSettings.AddOrUpdateValue("Printer80mm", value); }
        }
        public static string PrinterUUID
        {
            get
            {
                return AppSettings.GetValueOrDefault("PrinterUUID", "");
            }
            set { AppSettings.AddOrUpdateValue("PrinterUUID", value); }
        }
    }
}
