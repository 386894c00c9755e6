// Stand-in for Plugin.BLE (not served; only the iOS branches name it): an adapter that is off and has no devices.
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connected
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum BluetoothState
    {
        Off,
        On
    }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        Abstractions.DeviceState State { get; }
    }
}

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new NoBluetoothLE();
    }

    // This machine has no Bluetooth LE radio.
    class NoBluetoothLE : IBluetoothLE
    {
        public BluetoothState State => BluetoothState.Off;
    }
}
