// Stand-in for Plugin.DeviceInfo (not served): the device id is a hash of this machine's /etc/machine-id, or of its host name when there is none.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        /// <summary>Stable id of this machine, 16 hex digits (the length of an Android id).</summary>
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new MachineDeviceInfo();
    }

    class MachineDeviceInfo : IDeviceInfo
    {
        string id;

        public string Id => id ?? (id = MakeId());

        static string MakeId()
        {
            const string machineIdFile = "/etc/machine-id";
            var source = File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : "";
            if (source.Length == 0)
                source = Environment.MachineName;
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(source));
                var text = new StringBuilder();
                for (var i = 0; i < 8; i++)
                    text.Append(hash[i].ToString("x2"));
                return text.ToString();
            }
        }
    }
}
