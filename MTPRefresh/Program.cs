/*
 * Command-line tool that lists connected portable devices and writes one XML element per storage
 * to devices.xml, with a progress log in the same folder. Main creates the log, builds the Argon
 * entry point and asks it for devices. For each non-Apple device it walks the storages, switching
 * the device's properties to each storage, then writes the device id, a name with free space, the
 * serial and an icon. The log writer is passed into the library so its entries go to the same
 * file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ArgonLibrary;

using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;


namespace MTPRefresh
{
    class Program
    {
        /// <summary>
        /// Turns on the numbered console trace lines that DebugStr prints.
        /// </summary>
        private static bool consoleDebug;

        private static void DebugStr(string dbgText)
        {
            if (consoleDebug)
            {
                Console.WriteLine(dbgText);
            }
        }

        static void Main(string[] args)
        {
            // Default output folder under the roaming application-data folder. The trailing
            // separator matters because file names are appended by plain concatenation.
            string outputPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            outputPath = Path.Combine(outputPath, "Bradevex Software\\Helium 8\\Logs\\");

            string iconPath = System.IO.Path.GetTempPath();
            // A first argument replaces this folder. It is joined by concatenation too, so it
            // needs its own trailing separator.
            if (args.Length > 0)
            {
                outputPath = args[0];
            }
            consoleDebug = (iconPath == string.Empty) && (outputPath == string.Empty);
            Console.WriteLine("Output path: {0}", outputPath);
            DebugStr("1");
            string logPath = outputPath + "mtprefreshlog.txt";
            DebugStr("2");
            // The old log is deleted because FileMode.CreateNew fails on an existing file; this
            // way each run starts a fresh log.
            if (File.Exists(logPath))
            {
                File.Delete(logPath);
            }
            DebugStr(string.Format("3: Createlog: {0}",logPath));
            FileStream errorLogFile = new FileStream(logPath, FileMode.CreateNew);
            DebugStr("4");
            StreamWriter errorLogWriter = new StreamWriter(errorLogFile, System.Text.UTF8Encoding.UTF8,1000);
            DebugStr("5");
            errorLogWriter.WriteLine("Initiated");
            errorLogWriter.Flush();
            errorLogWriter.WriteLine("output: " + outputPath);
            errorLogWriter.Flush();
            bool init = false;
            DebugStr("6");
            Argon argon = null;
            List<ArgonDevice> devices = null;

            // If creating Argon throws, init stays false and the whole device stage is skipped, so
            // no devices.xml is written.
            try
            {
                DebugStr("7");
                argon = new Argon();
                init = true;
            }
            catch (Exception e)
            {
                errorLogWriter.WriteLine("Error(init): " + e.Message);
                errorLogWriter.Flush();
                init = false;
            }
            if (init)
            {
                errorLogWriter.WriteLine("Initiated MTPLib");
                errorLogWriter.Flush();
                try
                {
                    errorLogWriter.WriteLine("Before getListOfDevices");
                    errorLogWriter.Flush();
                    // A failure here leaves devices null, and devices.xml then holds only an empty
                    // devices element.
                    devices = argon.getListOfDevices(errorLogWriter);
                }
                catch (Exception e)
                {
                    errorLogWriter.WriteLine("Error: " + e.Message);
                    errorLogWriter.Flush();
                }
                errorLogWriter.WriteLine("Devices received");
                errorLogWriter.Flush();

                string outputPathName = outputPath + "devices.xml";
                
                // XmlTextWriter overwrites any existing devices.xml; WriteStartDocument(true)
                // marks the document standalone.
                XmlTextWriter xmlOutput = new XmlTextWriter(outputPathName, System.Text.UTF8Encoding.UTF8);
                xmlOutput.WriteStartDocument(true);
                xmlOutput.WriteStartElement("devices", "");
                if (devices != null)
                {
                    errorLogWriter.WriteLine("Device count: {0}", devices.Count);
                    errorLogWriter.Flush();
                    for (int i = 0; i < devices.Count; i++)
                    {
                        errorLogWriter.WriteLine("Process device {0}",i+1);
                        errorLogWriter.Flush();
                        ArgonDevice dev = devices[i];
                        // Apple devices are skipped; the devices listed after them are still written.
                        if ((dev.getManufacturer() == "Apple Inc.") || (dev.getFriendlyName().ToLower().Contains("iphone")))
                        {
                            continue;
                        }
                        for (int j = 0; j < dev.getStorageCount(); j++)
                        {
                            string friendlyName = string.Empty;
                            // Storage 0 uses the properties already loaded for the device, so only
                            // the later storages trigger a refresh before their attributes are
                            // read.
                            if (j > 0)
                                dev.updateProperties(dev.getStorageName(j));  // refresh property list to match storage

                            // Each storage becomes its own device element. A device with two
                            // storages therefore yields two elements with the same id, told apart
                            // by the storage attribute.
                            xmlOutput.WriteStartElement("device");
                            xmlOutput.WriteStartAttribute("id");
                            xmlOutput.WriteString(dev.getId());
                            xmlOutput.WriteEndAttribute();
                            xmlOutput.WriteStartAttribute("storage");
                            xmlOutput.WriteString(dev.getStorageName(j));
                            xmlOutput.WriteEndAttribute();
                            // The storage index is shown only when there is more than one. The
                            // device gives free space in kilobytes, so one division by 1024 turns
                            // 2097152 into "2048 Mb free".
                            if (dev.getStorageCount() > 1)
                                friendlyName = String.Format("{0} Storage {1} ({2} Mb free)", dev.getFriendlyName(), j, dev.getDeviceFreeSpace() / 1024);
                            else
                                friendlyName = String.Format("{0} ({1} Mb free)", dev.getFriendlyName(), dev.getDeviceFreeSpace() / 1024);
                            xmlOutput.WriteStartAttribute("friendly-name");
                            xmlOutput.WriteString(friendlyName);
                            xmlOutput.WriteEndAttribute();
                            errorLogWriter.WriteLine("Friendly name: {0}", friendlyName);
                            errorLogWriter.Flush();
                            string serial = String.Format("{0}", dev.getSerialNumber());
                            xmlOutput.WriteStartAttribute("serial");
                            xmlOutput.WriteString(serial);
                            xmlOutput.WriteEndAttribute();
                            errorLogWriter.WriteLine("Serial: {0}", serial);
                            errorLogWriter.Flush();
                            // The icon index is the device position i, not the storage, so every
                            // storage of one device asks for the same index. The icon attribute is
                            // written only when the call reports success, using the name left in
                            // lastIconName.
                            if (dev.getDeviceIcon(iconPath,i))
                            {
                                xmlOutput.WriteStartAttribute("icon");
                                xmlOutput.WriteString(dev.lastIconName);
                                xmlOutput.WriteEndAttribute();
                                errorLogWriter.WriteLine("Stored icon");
                                errorLogWriter.Flush();
                            }

                            xmlOutput.WriteEndElement();
                        }
                        errorLogWriter.WriteLine("Processed");
                        errorLogWriter.Flush();
                    }

                }
                // Closing the XML writer ends the open devices element and the document before the
                // file is released.
                xmlOutput.Flush();
                xmlOutput.Close();
             
                errorLogWriter.WriteLine("All done!");
                errorLogWriter.Flush();
                errorLogWriter.Close();
                errorLogWriter = null;
                errorLogFile.Close();
                errorLogFile = null;
            }

        }
    }
}
