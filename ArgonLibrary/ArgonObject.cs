/*
 * Wraps one object on a portable device and keeps its metadata as typed fields. The device-and-id
 * constructor calls updateProperties, which asks the device for a property Hashtable and copies
 * selected entries into the fields. Missing entries become empty strings, -1 or 0, and the getters
 * only read these stored values. A second constructor restores the same fields from a
 * SerializationInfo written by serializeObject, with no device call. setArgonDevice can attach a
 * device afterwards so that updateProperties can refresh the fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using PortableDeviceApiLib;
using System.IO;
using System.Runtime.Serialization;

namespace ArgonLibrary
{
    [ComVisible(false)]
    public class ArgonObject
    {
        private StreamWriter _logger;
        public StreamWriter Logger
        {
            get
            {
                return _logger;
            }
            set { _logger = value; }
        }

        /// <summary>
        /// Logging works only when a writer was supplied. Each entry also goes to the console, and
        /// the writer is flushed after every line so entries reach the file even if the process
        /// ends abruptly.
        /// </summary>
        private void AddToLog(string atext)
        {
            if (_logger != null)
            {
                Console.WriteLine(atext);
                _logger.WriteLine("ArgonObject::" + atext);
                _logger.Flush();

            }
        }
        /// <summary>
        /// updateProperties reads from this device. When it is null, the object cannot refresh and
        /// its fields keep whatever they already hold.
        /// </summary>
        private ArgonDevice device;
        private string id;
        private string persistentId;
        private string filename = "";

        private int level;

        /// <summary>
        /// Raw property table as the device returned it, keyed by the ArgonConstants keys; the
        /// typed fields below are copies taken from it.
        /// </summary>
        private Hashtable properties;

        private string title;

        private string artist;

        private string contentType = "";

        private string objectFormat = "";

        /// <summary>
        /// -1 stands for no track number reported by the device.
        /// </summary>
        private int track;

        private string album;

        private int playCount;

        private int size;

        private string name;

        /// <summary>
        /// Duration copied from the device's duration property, or 0 when that property is absent.
        /// </summary>
        private int length;

        private string parentID = "";

        /// <summary>
        /// Set only when the device reports a content type: true when that type equals the folder
        /// content-type GUID as text, otherwise false.
        /// </summary>
        private bool isFolder;

        /// <summary>
        /// Defaults such as track -1 are set before updateProperties runs. A property it cannot
        /// read, or an exception part way through, then leaves these defaults in place.
        /// </summary>
        public ArgonObject(ArgonDevice device, string id, int level, StreamWriter aLogger)
        {
            track = -1;
            length = 0;
            this.device = device;
            this.id = id;
            this.level = level;
            contentType = "";
            objectFormat = "";
            _logger = aLogger;
            AddToLog("->Ctor");
            updateProperties();

            AddToLog("Ctor->");
        }

        /// <summary>
        /// Rebuilds an object from a SerializationInfo that several objects share. Every key
        /// carries serializationId as a suffix, so object 3 reads "title3", "album3" and so on. Key
        /// names and types must match serializeObject exactly, or GetValue throws. No device query
        /// is made here.
        /// </summary>
        public ArgonObject(ArgonDevice device, SerializationInfo info, int serializationId)
        {
            this.device = device;
            this.id = (string)info.GetValue("id" + serializationId.ToString(), typeof(System.String));
            this.properties = (Hashtable)info.GetValue("properties" + serializationId.ToString(), typeof(System.Collections.Hashtable));
            this.album = (string)info.GetValue("album" + serializationId.ToString(), typeof(System.String));
            this.artist = (string)info.GetValue("artist" + serializationId.ToString(), typeof(System.String));
            this.level = (int)info.GetValue("level" + serializationId.ToString(), typeof(System.Int32));
            this.playCount = (int)info.GetValue("playCount" + serializationId.ToString(), typeof(System.Int32));
            this.size = (int)info.GetValue("size" + serializationId.ToString(), typeof(System.Int32));
            this.title = (string)info.GetValue("title" + serializationId.ToString(), typeof(System.String));
            this.track = (int)info.GetValue("track" + serializationId.ToString(), typeof(System.Int32));
            this.name = (string)info.GetValue("name" + serializationId.ToString(), typeof(System.String));
            this.persistentId = (string)info.GetValue("persistentId" + serializationId.ToString(), typeof(System.String));
            this.filename = (string)info.GetValue("filename" + serializationId.ToString(), typeof(System.String));
            this.length = (int)info.GetValue("length" + serializationId.ToString(), typeof(System.Int32));        
        }

        public void setArgonDevice(ArgonDevice device)
        {
            this.device = device;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
        }

        /// <summary>
        /// Counterpart of the restoring constructor. Callers must give each object a distinct
        /// serializationId so the suffixed keys do not collide inside one SerializationInfo.
        /// </summary>
        public void serializeObject(SerializationInfo info, int serializationId)
        {            
            info.AddValue("id" + serializationId.ToString(),id);
            info.AddValue("properties" + serializationId.ToString(),properties);
            info.AddValue("album" + serializationId.ToString(), album);
            info.AddValue("artist" + serializationId.ToString(), artist);
            info.AddValue("level" + serializationId.ToString(), level);
            info.AddValue("playCount" + serializationId.ToString(), playCount);
            info.AddValue("size" + serializationId.ToString(), size);
            info.AddValue("title" + serializationId.ToString(), title);
            info.AddValue("track" + serializationId.ToString(), track);
            info.AddValue("name" + serializationId.ToString(), name);
            info.AddValue("persistentId" + serializationId.ToString(), persistentId);
            info.AddValue("filename" + serializationId.ToString(), filename);
            info.AddValue("length" + serializationId.ToString(), length);        
        }

        /// <summary>
        /// Fetches all properties from the device in one call and copies them into fields.
        /// Everything runs in one try block, so an exception such as a failed cast is logged and
        /// stops the copy part way. Fields assigned before the exception hold new values; later
        /// ones keep their earlier values.
        /// </summary>
        public void updateProperties()
        {
            AddToLog("->updateProperties");
            if (device != null)
            {
                try
                {
                    properties = device.getProperties(id);
                    // A string cast gives null when a key is absent, but a non-string value throws
                    // and aborts the rest of the copy.
                    title = (string)properties[ArgonConstants.OBJECT_TITLE];
                    artist = (string)properties[ArgonConstants.OBJECT_ARTIST];
                    album = (string)properties[ArgonConstants.OBJECT_ALBUM];                    
                    name = (string)properties[ArgonConstants.OBJECT_NAME];
                    persistentId = (string)properties[ArgonConstants.OBJECT_PERSISTENT_ID];
                    if (properties[ArgonConstants.OBJECT_FILENAME] != null)
                    {
                        filename = (string)properties[ArgonConstants.OBJECT_FILENAME];
                    }
                    else
                    {
                        filename = "";
                    }
                    if (properties[ArgonConstants.OBJECT_PARENT_ID] != null)
                    {
                        parentID = (string)properties[ArgonConstants.OBJECT_PARENT_ID];
                    }
                    else
                    {
                        parentID = "";
                    }

                    
                    if (properties[ArgonConstants.OBJECT_CONTENT_TYPE] != null)
                    {
                        contentType = properties[ArgonConstants.OBJECT_CONTENT_TYPE].ToString();
                        // The content type is compared by its GUID string form, so both sides must
                        // be produced by ToString in the same format for a folder to be
                        // recognised.
                        String folderType = PortableDeviceApiLib.PortableDeviceGuids.WPD_CONTENT_TYPE_FOLDER.ToString();
                        isFolder = contentType.Equals(folderType);
                    }
                    else
                    {
                        contentType = "";
                    }

                    if (properties[ArgonConstants.OBJECT_FORMAT] != null)
                    {
                        objectFormat = properties[ArgonConstants.OBJECT_FORMAT].ToString();
                    }
                    else
                    {
                        objectFormat = "";
                    }

                    uint iTrack = 0;
                    if (properties[ArgonConstants.OBJECT_TRACK] != null)
                    {
                        // Unboxing needs the exact boxed type, so the track value must be a uint.
                        // Any other numeric type throws InvalidCastException into the catch below.
                        iTrack = (uint)properties[ArgonConstants.OBJECT_TRACK];
                        track = (int)iTrack;
                    }
                    else
                    {
                        track = -1;
                    }

                    long iLength = 0;
                    if (properties[ArgonConstants.OBJECT_DURATION] != null)
                    {
                        // Duration, and size below, are unboxed as long and then narrowed to int.
                        // In an unchecked context, values above int.MaxValue keep only their low
                        // 32 bits.
                        iLength = (long)properties[ArgonConstants.OBJECT_DURATION];

                    }
                    else
                    {
                        iLength = 0;
                    }
                    length = (int)iLength;

                    // iTrack is reused here to hold the play count, which must likewise be a boxed
                    // uint.
                    if (properties[ArgonConstants.OBJECT_PLAY_COUNT] != null)
                    {
                        iTrack = (uint)properties[ArgonConstants.OBJECT_PLAY_COUNT];
                    }
                    else
                    {
                        iTrack = 0;
                    }
                    playCount = (int)iTrack;

                    if (properties[ArgonConstants.OBJECT_SIZE] != null)
                    {
                        iLength = (long)properties[ArgonConstants.OBJECT_SIZE];
                    }
                    else
                    {
                        iLength = 0;
                    }
                    size = (int)iLength;
                }
                catch (Exception e)
                {
                    AddToLog("Exception: " + e.Message + " " + e.StackTrace +" " + e.InnerException);
                    
                }
            }
            else
            {
                AddToLog("Device is null for object: "+id);
            }
            AddToLog("updateProperties->");
        }

        /// <summary>
        /// Returns the stored table itself rather than a copy, so changes the caller makes are seen
        /// by this object.
        /// </summary>
        public Hashtable getProperties()
        {
            return properties;
        }

        /// <summary>
        /// Stays false when the device gave no content type.
        /// </summary>
        public bool getIsFolder()
        {
            return isFolder;
        }

        public int getLength()
        {
            return length;
        }

        public string getTitle()
        {
            return title;
        }

        public string getName()
        {
            return name;
        }

        public string getParentID()
        {
            return parentID;
        }
        
        public string getArtist()
        {
            return artist;
        }

        public string getFilename()
        {
            return filename;
        }

        public string getContentType()
        {
            return contentType;
        }

        public string getObjectFormat()
        {
            return objectFormat;
        }

        public string getPersistentId()
        {
            return persistentId;
        }

        /// <summary>
        /// Returns -1 when the device reported no track number.
        /// </summary>
        public int getTrack()
        {
            return track;
        }

        public string getAlbum()
        {
            return album;
        }

        public int getPlayCount()
        {
            return playCount;
        }

        public int getLevel()
        {
            return level;
        }

        public int getSize()
        {
            return size;
        }

        public string getId()
        {
            return id;
        }

        /// <summary>
        /// Returns the device's name property, which is null if the device did not supply one.
        /// </summary>
        public override String ToString()
        {
            return name;
        }
    }
}
