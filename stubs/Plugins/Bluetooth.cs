// Stand-in for Plugin.Bluetooth (classic Bluetooth, not served): one virtual paired printer whose received bytes are appended to <MyDocuments>/bluetooth/<address with dashes>.bin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Bluetooth.Abstractions;

namespace Plugin.Bluetooth.Abstractions
{
    /// <summary>A handle on the Bluetooth adapter; disposing it leaves the adapter and its devices as they are.</summary>
    public interface IBluetooth : IDisposable
    {
        bool IsTurnedOn { get; }
        /// <summary>The devices paired with this adapter; the same objects on every call.</summary>
        Task<IEnumerable<IBluetoothDevice>> GetPairedDevices();
    }

    public interface IBluetoothDevice
    {
        string Name { get; }
        /// <summary>MAC address, e.g. "02:00:00:00:00:01".</summary>
        string Address { get; }
        bool IsConnected { get; }
        Task Connect();
        Task Disconnect();
        /// <summary>Sends the bytes; false when the device is not connected.</summary>
        Task<bool> Write(byte[] data);
    }
}

namespace Plugin.Bluetooth
{
    public static class CrossBluetooth
    {
        // The devices outlive every adapter handle, as paired devices outlive an app's handle.
        static readonly IBluetoothDevice[] paired = { new VirtualPrinter("Impresora virtual", "02:00:00:00:00:01") };

        public static IBluetooth Current => new VirtualAdapter(paired);
    }

    class VirtualAdapter : IBluetooth
    {
        readonly IBluetoothDevice[] paired;

        public VirtualAdapter(IBluetoothDevice[] paired)
        {
            this.paired = paired;
        }

        public bool IsTurnedOn => true;

        public Task<IEnumerable<IBluetoothDevice>> GetPairedDevices()
        {
            return Task.FromResult<IEnumerable<IBluetoothDevice>>(paired);
        }

        // The handle holds nothing of its own.
        public void Dispose()
        {
        }
    }

    class VirtualPrinter : IBluetoothDevice
    {
        readonly object gate = new object();

        public VirtualPrinter(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }
        public string Address { get; }
        public bool IsConnected { get; private set; }

        /// <summary>The file that receives what is written to this device; the data folder is looked up on each call
        /// (created if missing: .NET gives "" for MyDocuments while $HOME/Documents does not exist).</summary>
        public string OutputPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "bluetooth",
                Address.Replace(':', '-') + ".bin");

        public Task Connect()
        {
            IsConnected = true;
            Console.WriteLine("[Bluetooth] conectado a " + Name + " (" + Address + ")");
            return Task.CompletedTask;
        }

        public Task Disconnect()
        {
            IsConnected = false;
            Console.WriteLine("[Bluetooth] desconectado de " + Name + " (" + Address + ")");
            return Task.CompletedTask;
        }

        public Task<bool> Write(byte[] data)
        {
            if (!IsConnected)
                return Task.FromResult(false);
            lock (gate)
            {
                var path = OutputPath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = new FileStream(path, FileMode.Append, FileAccess.Write))
                    file.Write(data, 0, data.Length);
            }
            return Task.FromResult(true);
        }

        public override string ToString() => Name;
    }
}
