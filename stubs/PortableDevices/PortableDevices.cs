// Stand-in for the Windows Portable Devices COM interop (the PortableDeviceApi and PortableDeviceTypes
// type libraries) and for the devices connected to the computer. The devices are read from the XML
// file that the environment variable PORTABLE_DEVICES names; without it no device is connected. Each
// <object> element's attributes are its WPD properties, named as the PortableDevicePKeys fields, and a
// device's "icon" attribute names its icon file beside the XML file. Only the members that ArgonLibrary
// calls are here; the key and GUID values are those of PortableDevice.h.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PortableDeviceTypesLib;

namespace PortableDeviceApiLib
{
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// This stub carries only the string member, unlike the real PROPVARIANT, which also holds a
    /// variant type and the other value fields.
    /// </summary>
    public struct tag_inner_PROPVARIANT
    {
        public string pwszVal;
    }

    public interface IPortableDeviceValues
    {
        void SetStringValue(_tagpropertykey key, string Value);
        void GetValue(_tagpropertykey key, out tag_inner_PROPVARIANT pValue);
        void GetStringValue(_tagpropertykey key, out string pValue);
        void GetUnsignedIntegerValue(_tagpropertykey key, out uint pValue);
        void GetUnsignedLargeIntegerValue(_tagpropertykey key, out ulong pValue);
        void GetGuidValue(_tagpropertykey key, out Guid pValue);
    }

    public interface IPortableDeviceKeyCollection
    {
    }

    public interface IPortableDeviceProperties
    {
        void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
    }

    public interface IEnumPortableDeviceObjectIDs
    {
        void Next(uint cObjects, out string pObjIDs, ref uint pcFetched);
    }

    public interface IStream
    {
        void RemoteRead(byte[] pv, uint cb, out uint pcbRead);
    }

    public interface IPortableDeviceResources
    {
        void GetStream(string pszObjectID, _tagpropertykey Key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppEnum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
    }

    public static class PortableDeviceGuids
    {
        public static readonly Guid WPD_CONTENT_TYPE_FOLDER = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
    }

    public static class PortableDevicePKeys
    {
        private static readonly Guid objectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        private static readonly Guid mediaProperties = new Guid("2ED8BA05-0AD3-42DC-B0D0-BC95AC396AC8");
        private static readonly Guid musicProperties = new Guid("B324F56A-DC5D-46E5-B6DF-D2EA414888C6");
        private static readonly Guid deviceProperties = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
        private static readonly Guid storageProperties = new Guid("01A3057A-74D6-4E80-BEA7-DC4C212CE50A");

        private static _tagpropertykey key(Guid fmtid, uint pid)
        {
            return new _tagpropertykey { fmtid = fmtid, pid = pid };
        }

        public static readonly _tagpropertykey WPD_OBJECT_ID = key(objectProperties, 2);
        public static readonly _tagpropertykey WPD_OBJECT_PARENT_ID = key(objectProperties, 3);
        public static readonly _tagpropertykey WPD_OBJECT_NAME = key(objectProperties, 4);
        public static readonly _tagpropertykey WPD_OBJECT_PERSISTENT_UNIQUE_ID = key(objectProperties, 5);
        public static readonly _tagpropertykey WPD_OBJECT_FORMAT = key(objectProperties, 6);
        public static readonly _tagpropertykey WPD_OBJECT_CONTENT_TYPE = key(objectProperties, 7);
        public static readonly _tagpropertykey WPD_OBJECT_SIZE = key(objectProperties, 11);
        public static readonly _tagpropertykey WPD_OBJECT_ORIGINAL_FILE_NAME = key(objectProperties, 12);
        public static readonly _tagpropertykey WPD_MEDIA_USE_COUNT = key(mediaProperties, 6);
        public static readonly _tagpropertykey WPD_MEDIA_TITLE = key(mediaProperties, 18);
        public static readonly _tagpropertykey WPD_MEDIA_DURATION = key(mediaProperties, 19);
        public static readonly _tagpropertykey WPD_MEDIA_ARTIST = key(mediaProperties, 24);
        public static readonly _tagpropertykey WPD_MUSIC_ALBUM = key(musicProperties, 3);
        public static readonly _tagpropertykey WPD_MUSIC_TRACK = key(musicProperties, 4);
        public static readonly _tagpropertykey WPD_DEVICE_MANUFACTURER = key(deviceProperties, 7);
        public static readonly _tagpropertykey WPD_DEVICE_SERIAL_NUMBER = key(deviceProperties, 9);
        public static readonly _tagpropertykey WPD_DEVICE_FRIENDLY_NAME = key(deviceProperties, 12);
        public static readonly _tagpropertykey WPD_STORAGE_FREE_SPACE_IN_BYTES = key(storageProperties, 5);
        public static readonly _tagpropertykey WPD_RESOURCE_ICON = key(new Guid("F195FED8-AA28-4EE3-B153-E182DD5EDC39"), 0);
    }

    public class PortableDeviceManagerClass
    {
        private string[] deviceIds = new string[0];

        public void RefreshDeviceList()
        {
            deviceIds = connectedDevices().Select(device => (string)device.Attribute("id")).ToArray();
        }

        /// <summary>
        /// Given no array, tells how many devices there are; given one, fills it.
        /// </summary>
        public void GetDevices(string[] pPnPDeviceIDs, ref uint pcPnPDeviceIDs)
        {
            if (pPnPDeviceIDs != null)
            {
                pcPnPDeviceIDs = Math.Min(pcPnPDeviceIDs, (uint)deviceIds.Length);
                Array.Copy(deviceIds, pPnPDeviceIDs, pcPnPDeviceIDs);
            }
            else
            {
                pcPnPDeviceIDs = (uint)deviceIds.Length;
            }
        }

        internal static IEnumerable<XElement> connectedDevices()
        {
            string devicesFile = Environment.GetEnvironmentVariable("PORTABLE_DEVICES");
            return String.IsNullOrEmpty(devicesFile) ? new XElement[0] : XDocument.Load(devicesFile).Root.Elements("device");
        }

        internal static COMException notFound()
        {
            return new COMException("Element not found.", unchecked((int)0x80070490));
        }
    }

    public class PortableDeviceClass
    {
        private IPortableDeviceContent content;

        /// <summary>
        /// The client information values are ignored here, whereas the real Open hands them to the
        /// device to identify the calling application.
        /// </summary>
        public void Open(string pszPnPDeviceID, IPortableDeviceValues pClientInfo)
        {
            XElement device = PortableDeviceManagerClass.connectedDevices().FirstOrDefault(d => (string)d.Attribute("id") == pszPnPDeviceID);
            if (device == null)
            {
                throw PortableDeviceManagerClass.notFound();
            }
            content = new DeviceContent(device);
        }

        public void Content(out IPortableDeviceContent ppContent)
        {
            ppContent = content;
        }
    }

    /// <summary>
    /// The objects of one device, from its element in the devices file; "DEVICE" is the element itself.
    /// </summary>
    internal class DeviceContent : IPortableDeviceContent, IPortableDeviceProperties, IPortableDeviceResources
    {
        private XElement device;

        public DeviceContent(XElement device)
        {
            this.device = device;
        }

        private XElement find(string objectID)
        {
            XElement found = objectID == "DEVICE" ? device : device.Elements("object").FirstOrDefault(o => (string)o.Attribute("WPD_OBJECT_ID") == objectID);
            if (found == null)
            {
                throw PortableDeviceManagerClass.notFound();
            }
            return found;
        }

        public void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppEnum)
        {
            ppEnum = new ObjectIDs(device.Elements("object").Where(o => (string)o.Attribute("WPD_OBJECT_PARENT_ID") == pszParentObjectID)
                .Select(o => (string)o.Attribute("WPD_OBJECT_ID")).GetEnumerator());
        }

        public void Properties(out IPortableDeviceProperties ppProperties)
        {
            ppProperties = this;
        }

        public void Transfer(out IPortableDeviceResources ppResources)
        {
            ppResources = this;
        }

        /// <summary>
        /// pKeys is ignored and every known attribute comes back as text, unlike WPD, which returns
        /// only the requested keys when a collection is given. Attributes not named after a
        /// PortableDevicePKeys field are dropped.
        /// </summary>
        public void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues)
        {
            ppValues = new PortableDeviceValuesClass();
            foreach (XAttribute attribute in find(pszObjectID).Attributes())
            {
                FieldInfo key = typeof(PortableDevicePKeys).GetField(attribute.Name.LocalName);
                if (key != null)
                {
                    ppValues.SetStringValue((_tagpropertykey)key.GetValue(null), attribute.Value);
                }
            }
        }

        public void GetStream(string pszObjectID, _tagpropertykey Key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream)
        {
            string icon = (string)find(pszObjectID).Attribute("icon");
            if (!Key.Equals(PortableDevicePKeys.WPD_RESOURCE_ICON) || icon == null)
            {
                throw PortableDeviceManagerClass.notFound();
            }
            string folder = Path.GetDirectoryName(Environment.GetEnvironmentVariable("PORTABLE_DEVICES"));
            ppStream = new ResourceStream(new MemoryStream(File.ReadAllBytes(Path.Combine(folder, icon))));
            // The buffer size is fixed at 4096 here, whereas the real driver reports its own
            // optimal size.
            pdwOptimalBufferSize = 4096;
        }
    }

    internal class ObjectIDs : IEnumPortableDeviceObjectIDs
    {
        private IEnumerator<string> ids;

        public ObjectIDs(IEnumerator<string> ids)
        {
            this.ids = ids;
        }

        /// <summary>
        /// Gives one id a call, whatever cObjects asks for.
        /// </summary>
        public void Next(uint cObjects, out string pObjIDs, ref uint pcFetched)
        {
            pcFetched = ids.MoveNext() ? 1u : 0u;
            pObjIDs = pcFetched > 0 ? ids.Current : null;
        }
    }

    internal class ResourceStream : IStream
    {
        private Stream stream;

        public ResourceStream(Stream stream)
        {
            this.stream = stream;
        }

        public void RemoteRead(byte[] pv, uint cb, out uint pcbRead)
        {
            pcbRead = (uint)stream.Read(pv, 0, (int)cb);
        }
    }
}

namespace PortableDeviceTypesLib
{
    using PortableDeviceApiLib;

    /// <summary>
    /// Holds each value as text and reads it back as the type that the getter asks for.
    /// </summary>
    public class PortableDeviceValuesClass : IPortableDeviceValues
    {
        private Dictionary<_tagpropertykey, string> values = new Dictionary<_tagpropertykey, string>();

        private string get(_tagpropertykey key)
        {
            string value;
            if (!values.TryGetValue(key, out value))
            {
                throw PortableDeviceManagerClass.notFound();
            }
            return value;
        }

        public void SetStringValue(_tagpropertykey key, string Value)
        {
            values[key] = Value;
        }

        public void GetValue(_tagpropertykey key, out tag_inner_PROPVARIANT pValue)
        {
            pValue = new tag_inner_PROPVARIANT { pwszVal = get(key) };
        }

        public void GetStringValue(_tagpropertykey key, out string pValue)
        {
            pValue = get(key);
        }

        public void GetUnsignedIntegerValue(_tagpropertykey key, out uint pValue)
        {
            pValue = uint.Parse(get(key));
        }

        public void GetUnsignedLargeIntegerValue(_tagpropertykey key, out ulong pValue)
        {
            pValue = ulong.Parse(get(key));
        }

        public void GetGuidValue(_tagpropertykey key, out Guid pValue)
        {
            pValue = Guid.Parse(get(key));
        }
    }
}
