/*
 * Each key stands for a WPD property, and ArgonDevice.readValue picks how to read it by key. Track
 * and play count are read as unsigned integers, duration and size as unsigned large integers
 * turned into long, content type and format as GUIDs, and every other key as text.
 */
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace ArgonLibrary
{
    /// <summary>
    /// Keys of the table that ArgonDevice.getProperties returns; each is the WPD property that its
    /// value is read from.
    /// </summary>
    [ComVisible(false)]
    public class ArgonConstants
    {
        public static readonly _tagpropertykey OBJECT_TITLE = PortableDevicePKeys.WPD_MEDIA_TITLE;
        public static readonly _tagpropertykey OBJECT_ARTIST = PortableDevicePKeys.WPD_MEDIA_ARTIST;
        public static readonly _tagpropertykey OBJECT_ALBUM = PortableDevicePKeys.WPD_MUSIC_ALBUM;
        public static readonly _tagpropertykey OBJECT_NAME = PortableDevicePKeys.WPD_OBJECT_NAME;
        public static readonly _tagpropertykey OBJECT_PERSISTENT_ID = PortableDevicePKeys.WPD_OBJECT_PERSISTENT_UNIQUE_ID;
        public static readonly _tagpropertykey OBJECT_FILENAME = PortableDevicePKeys.WPD_OBJECT_ORIGINAL_FILE_NAME;
        public static readonly _tagpropertykey OBJECT_PARENT_ID = PortableDevicePKeys.WPD_OBJECT_PARENT_ID;
        public static readonly _tagpropertykey OBJECT_CONTENT_TYPE = PortableDevicePKeys.WPD_OBJECT_CONTENT_TYPE;
        public static readonly _tagpropertykey OBJECT_FORMAT = PortableDevicePKeys.WPD_OBJECT_FORMAT;
        public static readonly _tagpropertykey OBJECT_TRACK = PortableDevicePKeys.WPD_MUSIC_TRACK;
        /// <summary>
        /// Read as an unsigned large integer and boxed as long, so a value above long.MaxValue
        /// would come out negative.
        /// </summary>
        public static readonly _tagpropertykey OBJECT_DURATION = PortableDevicePKeys.WPD_MEDIA_DURATION;
        public static readonly _tagpropertykey OBJECT_PLAY_COUNT = PortableDevicePKeys.WPD_MEDIA_USE_COUNT;
        public static readonly _tagpropertykey OBJECT_SIZE = PortableDevicePKeys.WPD_OBJECT_SIZE;
    }
}
