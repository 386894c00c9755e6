using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Bluetooth;
using Plugin.Bluetooth.Abstractions;

namespace POS_FORMS.Bluetooth
{
    /// <summary>
    /// The ticket printer's connection: the paired printers to choose from and the one in use.
    /// Android talks Bluetooth classic (DROID_*), iOS Bluetooth LE (IOS_*).
    /// </summary>
    public class BT
    {
        public IBluetoothDevice DROID_device { get; set; }
        public IDevice IOS_device { get; set; }

        public ObservableCollection<IBluetoothDevice> DROID_Devices { get; } = new ObservableCollection<IBluetoothDevice>();
        public ObservableCollection<IDevice> IOS_Devices { get; } = new ObservableCollection<IDevice>();

        public IBluetooth DROID_CrossBluetooth()
        {
            return CrossBluetooth.Current;
        }

        public IBluetoothLE IOS_CrossBluetooth()
        {
            return CrossBluetoothLE.Current;
        }

        public void Init()
        {
            DROID_Devices.Clear();
            IOS_Devices.Clear();
        }

        /// <summary>
        /// Lists the paired printers.
        /// </summary>
        public async Task GetDevices()
        {
            if (Globals.Platform != PLATFORM.ANDROID)
                return;

            using (var bluetooth = DROID_CrossBluetooth())
            {
                DROID_Devices.Clear();
                foreach (var device in await bluetooth.GetPairedDevices())
                    DROID_Devices.Add(device);
            }
        }

        /// <summary>
        /// Connects the paired printer with this address; an empty address connects nothing.
        /// </summary>
        public async Task ConnectToDevice(string id)
        {
            if (string.IsNullOrEmpty(id) || Globals.Platform != PLATFORM.ANDROID)
                return;

            using (var bluetooth = DROID_CrossBluetooth())
            {
                var device = (await bluetooth.GetPairedDevices()).FirstOrDefault(d => d.Address == id);
                if (device == null)
                    return;
                if (!device.IsConnected)
                    await device.Connect();
                DROID_device = device;
            }
        }

        /// <summary>
        /// Bluetooth LE printers need their services read after connecting; classic ones don't.
        /// </summary>
        public Task ReadDevice()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends bytes to the printer in use; false when none is connected.
        /// </summary>
        public async Task<bool> Write(byte[] data)
        {
            if (DROID_device == null || !DROID_device.IsConnected)
                return false;
            return await DROID_device.Write(data);
        }
    }
}
