/*
 * These tests run ArgonLibrary and the MTPRefresh program against the devices file that the
 * PortableDevices stub reads. runMTPRefresh points the stub at a devices file and runs
 * MTPRefresh's entry point with a fresh temporary folder. It then checks that the log ends with
 * "All done!" and loads the devices.xml written there. walkman opens the third listed device of
 * the sample file for the ArgonObject tests, and describe joins an object's getters with "|" so
 * that a whole object is compared in one assert.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ArgonLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test sets PORTABLE_DEVICES, so they share this class and run one at a time.
    /// </summary>
    public class ArgonTests
    {
        private static readonly string sampleDevices = Path.Combine(AppContext.BaseDirectory, "sample-devices.xml");

        private static XElement runMTPRefresh(string devicesFile)
        {
            Environment.SetEnvironmentVariable("PORTABLE_DEVICES", devicesFile);
            // The trailing separator lets the log and output file names below be appended to the
            // folder directly.
            string folder = Directory.CreateTempSubdirectory().FullName + "/";
            Assembly.Load("MTPRefresh").EntryPoint.Invoke(null, new object[] { new string[] { folder } });
            Assert.EndsWith("All done!", File.ReadAllText(folder + "mtprefreshlog.txt").TrimEnd());
            return XElement.Load(folder + "devices.xml");
        }

        private static ArgonDevice walkman()
        {
            Environment.SetEnvironmentVariable("PORTABLE_DEVICES", sampleDevices);
            // With a null logger, AddToLog writes nothing, not even to the console.
            return new Argon().getListOfDevices(null)[2];
        }

        private static string describe(ArgonObject o)
        {
            return string.Join("|", o.getId(), o.getLevel(), o.getName(), o.getTitle(), o.getArtist(), o.getAlbum(), o.getTrack(),
                o.getLength(), o.getPlayCount(), o.getSize(), o.getFilename(), o.getPersistentId());
        }

        [Fact]
        public void MTPRefreshWritesEachStorageOfEachDeviceButApples()
        {
            XElement[] devices = runMTPRefresh(sampleDevices).Elements("device").ToArray();
            // The expected rows give one entry for each storage, so the Contoso device with two
            // storages appears twice with the same serial.
            Assert.Equal(new[] { "Contoso Player Storage 0 (2048 Mb free)", "Contoso Player Storage 1 (1024 Mb free)", "Fabrikam Walkman (512 Mb free)" },
                devices.Select(d => (string)d.Attribute("friendly-name")));
            Assert.Equal(new[] { "Internal Memory", "Memory Card", "Internal Storage" }, devices.Select(d => (string)d.Attribute("storage")));
            Assert.Equal(new[] { "CP0001", "CP0001", "FW0042" }, devices.Select(d => (string)d.Attribute("serial")));
            Assert.StartsWith(@"\\?\usb#vid_3333&pid_4444", (string)devices[2].Attribute("id"));
            Assert.Equal(70, new FileInfo((string)devices[1].Attribute("icon")).Length);
            Assert.Null(devices[2].Attribute("icon"));
        }

        [Fact]
        public void MTPRefreshWithoutDevicesWritesAnEmptyRoot()
        {
            // A null variable makes connectedDevices yield no device, so MTPRefresh still runs to
            // "All done!" but lists nothing.
            Assert.Empty(runMTPRefresh(null).Elements());
        }

        [Fact]
        public void ArgonObjectReadsAMusicFile()
        {
            ArgonObject song = new ArgonObject(walkman(), "o2", 2, null);
            Assert.Equal("o2|2|First Light|First Light|The Placeholders|Sample Songs|1|215000|7|4194304|01 First Light.mp3|{0A000001-0000-0000-0000-000000000002}",
                describe(song));
            Assert.Equal("o1", song.getParentID());
            Assert.Equal("30090000-ae6c-4804-98ba-c57b46965fe7", song.getObjectFormat());
            Assert.False(song.getIsFolder());
        }

        [Fact]
        public void ArgonObjectMarksFoldersAndMissingTracks()
        {
            ArgonDevice device = walkman();
            Assert.True(new ArgonObject(device, "o1", 1, null).getIsFolder());
            ArgonObject untracked = new ArgonObject(device, "o3", 2, null);
            // o3 is expected to report -1 for its missing track and 0 for its play count.
            Assert.Equal(-1, untracked.getTrack());
            Assert.Equal(0, untracked.getPlayCount());
            Assert.Equal(98000, untracked.getLength());
        }

        [Fact]
        public void ArgonObjectsAreRestoredFromOneSerializationInfo()
        {
            ArgonDevice device = walkman();
            ArgonObject[] objects = { new ArgonObject(device, "o2", 2, null), new ArgonObject(device, "o3", 2, null) };
            SerializationInfo info = new SerializationInfo(typeof(ArgonObject), new FormatterConverter());
            for (int i = 0; i < objects.Length; i++)
            {
                // Both objects are written into the same SerializationInfo under their index, and
                // the index constructor below must read back exactly the object stored under i.
                objects[i].serializeObject(info, i);
            }
            for (int i = 0; i < objects.Length; i++)
            {
                Assert.Equal(describe(objects[i]), describe(new ArgonObject(device, info, i)));
            }
        }
    }
}
