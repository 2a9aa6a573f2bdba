using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;
using PortableDeviceTypesLib;

namespace ArgonLibrary
{
    /// <summary>
    /// One connected device, opened through WPD: its identity, its storages, its icon and the
    /// properties of the objects on it. Free space is that of the storage loaded last, which is
    /// storage 0 until updateProperties loads another.
    /// </summary>
    [ComVisible(false)]
    public class ArgonDevice
    {
        private StreamWriter _logger;

        /// <summary>
        /// Nothing is logged, not even to the console, unless a logger was given.
        /// </summary>
        private void AddToLog(string atext)
        {
            if (_logger != null)
            {
                Console.WriteLine(atext);
                _logger.WriteLine("ArgonDevice::" + atext);
                _logger.Flush();
            }
        }

        private static readonly _tagpropertykey[] objectKeys =
        {
            ArgonConstants.OBJECT_TITLE, ArgonConstants.OBJECT_ARTIST, ArgonConstants.OBJECT_ALBUM,
            ArgonConstants.OBJECT_NAME, ArgonConstants.OBJECT_PERSISTENT_ID, ArgonConstants.OBJECT_FILENAME,
            ArgonConstants.OBJECT_PARENT_ID, ArgonConstants.OBJECT_CONTENT_TYPE, ArgonConstants.OBJECT_FORMAT,
            ArgonConstants.OBJECT_TRACK, ArgonConstants.OBJECT_DURATION, ArgonConstants.OBJECT_PLAY_COUNT,
            ArgonConstants.OBJECT_SIZE
        };

        private string id;

        private string manufacturer;

        private string friendlyName;

        private string serialNumber;

        private List<string> storageIds = new List<string>();

        private List<string> storageNames = new List<string>();

        private ulong freeSpace;

        private IPortableDeviceContent content;

        private IPortableDeviceProperties properties;

        /// <summary>
        /// The full path of the icon file that getDeviceIcon wrote last.
        /// </summary>
        public string lastIconName = "";

        public ArgonDevice(string id, StreamWriter aLogger)
        {
            this.id = id;
            _logger = aLogger;
            AddToLog("->Ctor " + id);
            PortableDeviceClass device = new PortableDeviceClass();
            device.Open(id, (IPortableDeviceValues)new PortableDeviceValuesClass());
            device.Content(out content);
            content.Properties(out properties);

            IPortableDeviceValues values;
            properties.GetValues("DEVICE", null, out values);
            values.GetStringValue(PortableDevicePKeys.WPD_DEVICE_MANUFACTURER, out manufacturer);
            values.GetStringValue(PortableDevicePKeys.WPD_DEVICE_FRIENDLY_NAME, out friendlyName);
            values.GetStringValue(PortableDevicePKeys.WPD_DEVICE_SERIAL_NUMBER, out serialNumber);

            IEnumPortableDeviceObjectIDs storages;
            content.EnumObjects(0, "DEVICE", null, out storages);
            string storageId;
            uint fetched = 0;
            storages.Next(1, out storageId, ref fetched);
            while (fetched > 0)
            {
                storageIds.Add(storageId);
                storageNames.Add("");
                storages.Next(1, out storageId, ref fetched);
            }
            // Loading the storages from the last to the first leaves storage 0's free space in place.
            for (int i = storageIds.Count - 1; i >= 0; i--)
            {
                loadStorage(i);
            }
            AddToLog("Ctor->");
        }

        private void loadStorage(int index)
        {
            IPortableDeviceValues values;
            properties.GetValues(storageIds[index], null, out values);
            string name;
            values.GetStringValue(PortableDevicePKeys.WPD_OBJECT_NAME, out name);
            storageNames[index] = name;
            values.GetUnsignedLargeIntegerValue(PortableDevicePKeys.WPD_STORAGE_FREE_SPACE_IN_BYTES, out freeSpace);
        }

        /// <summary>
        /// Reloads the name and free space of the storage of that name.
        /// </summary>
        public void updateProperties(string storageName)
        {
            AddToLog("->updateProperties " + storageName);
            loadStorage(storageNames.IndexOf(storageName));
            AddToLog("updateProperties->");
        }

        /// <summary>
        /// Reads an object's properties into a table keyed by ArgonConstants, each boxed as
        /// ArgonObject unboxes it; a property that the object lacks is left out.
        /// </summary>
        public Hashtable getProperties(string objectId)
        {
            IPortableDeviceValues values;
            properties.GetValues(objectId, null, out values);
            Hashtable table = new Hashtable();
            foreach (_tagpropertykey key in objectKeys)
            {
                try
                {
                    table[key] = readValue(values, key);
                }
                catch (COMException)
                {
                    // WPD reports a property that the object lacks as not found.
                }
            }
            return table;
        }

        private static object readValue(IPortableDeviceValues values, _tagpropertykey key)
        {
            if (key.Equals(ArgonConstants.OBJECT_TRACK) || key.Equals(ArgonConstants.OBJECT_PLAY_COUNT))
            {
                uint number;
                values.GetUnsignedIntegerValue(key, out number);
                return number;
            }
            if (key.Equals(ArgonConstants.OBJECT_DURATION) || key.Equals(ArgonConstants.OBJECT_SIZE))
            {
                ulong largeNumber;
                values.GetUnsignedLargeIntegerValue(key, out largeNumber);
                return (long)largeNumber;
            }
            if (key.Equals(ArgonConstants.OBJECT_CONTENT_TYPE) || key.Equals(ArgonConstants.OBJECT_FORMAT))
            {
                Guid guid;
                values.GetGuidValue(key, out guid);
                return guid;
            }
            string text;
            values.GetStringValue(key, out text);
            return text;
        }

        /// <summary>
        /// Writes the device's icon resource to deviceicon{index}.ico in iconPath and keeps the
        /// file's full path in lastIconName; a device without an icon gives false.
        /// </summary>
        public bool getDeviceIcon(string iconPath, int index)
        {
            AddToLog("->getDeviceIcon");
            IPortableDeviceResources resources;
            content.Transfer(out resources);
            IStream stream;
            uint bufferSize = 0;
            try
            {
                resources.GetStream("DEVICE", PortableDevicePKeys.WPD_RESOURCE_ICON, 0, ref bufferSize, out stream);
            }
            catch (COMException e)
            {
                AddToLog("No icon: " + e.Message);
                return false;
            }
            string iconName = Path.GetFullPath(Path.Combine(iconPath, "deviceicon" + index + ".ico"));
            using (FileStream iconFile = new FileStream(iconName, FileMode.Create))
            {
                byte[] buffer = new byte[bufferSize];
                uint read;
                stream.RemoteRead(buffer, bufferSize, out read);
                while (read > 0)
                {
                    iconFile.Write(buffer, 0, (int)read);
                    stream.RemoteRead(buffer, bufferSize, out read);
                }
            }
            lastIconName = iconName;
            AddToLog("getDeviceIcon->");
            return true;
        }

        /// <summary>
        /// WPD reports free space in bytes; this gives kilobytes.
        /// </summary>
        public long getDeviceFreeSpace()
        {
            return (long)(freeSpace / 1024);
        }

        public int getStorageCount()
        {
            return storageIds.Count;
        }

        public string getStorageName(int index)
        {
            return storageNames[index];
        }

        public string getId()
        {
            return id;
        }

        public string getManufacturer()
        {
            return manufacturer;
        }

        public string getFriendlyName()
        {
            return friendlyName;
        }

        public string getSerialNumber()
        {
            return serialNumber;
        }
    }
}
