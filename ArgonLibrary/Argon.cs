using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace ArgonLibrary
{
    /// <summary>
    /// Finds the connected devices through the WPD device manager, which is created with the object.
    /// </summary>
    [ComVisible(false)]
    public class Argon
    {
        private PortableDeviceManagerClass deviceManager = new PortableDeviceManagerClass();

        /// <summary>
        /// Opens every connected device, each logging to aLogger.
        /// </summary>
        public List<ArgonDevice> getListOfDevices(StreamWriter aLogger)
        {
            deviceManager.RefreshDeviceList();
            uint count = 0;
            deviceManager.GetDevices(null, ref count);
            string[] deviceIds = new string[count];
            deviceManager.GetDevices(deviceIds, ref count);

            List<ArgonDevice> devices = new List<ArgonDevice>();
            for (int i = 0; i < count; i++)
            {
                devices.Add(new ArgonDevice(deviceIds[i], aLogger));
            }
            return devices;
        }
    }
}
