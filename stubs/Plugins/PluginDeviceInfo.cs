// Stand-in for Plugin.DeviceInfo (CrossDeviceInfo.Current.Id): the device id is a GUID made on first use and kept in
// LocalApplicationData/SyvoLio/deviceinfo.json, so it stays the same across restarts like a phone's.
using System;
using Plugin.DeviceInfo.Abstractions;
using Plugins;

namespace Plugin.DeviceInfo.Abstractions
{
    /// <summary>
    /// Only Id is declared here; the real Plugin.DeviceInfo interface also exposes more device
    /// details.
    /// </summary>
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo : IDeviceInfo
    {
        public static IDeviceInfo Current { get; set; } = new CrossDeviceInfo();

        public string Id => LocalStore.Use("deviceinfo.json", values =>
        {
            if (values.TryGetValue("id", out var id))
                return (id, false);
            values["id"] = Guid.NewGuid().ToString();
            return (values["id"], true);
        });
    }
}
