/*
 * Static helpers for the library: millisecond arithmetic and zero-padded text for track lengths
 * and numbers, a list shuffle that empties its input, and parsing of dates encoded in file names.
 * A further helper wraps a string in a PROPVARIANT through the portable device values API. The
 * class keeps no state apart from three millisecond constants.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using PortableDeviceApiLib;
using PortableDeviceTypesLib;

namespace ArgonLibrary
{
    [ComVisible(false)]
    public class ArgonUtilities
    {
        /// <summary>
        /// Integer division truncates, so 1999 gives 1.
        /// </summary>
        public static int millisecondsToSeconds(int milli)
        {
            return milli / ONE_SECOND;
        }

        /// <summary>
        /// Builds HH:MM:SS with two-digit padding, and hours are not wrapped. For example, 3723000
        /// ms gives 01:02:03 and 36000000 gives 10:00:00.
        /// </summary>
        public static string formatTrackLength(int milliseconds)
        {
            string trackLengthString = "";
            int hours = milliseconds / ONE_HOUR;
            int rem = milliseconds % ONE_HOUR;
            int minutes = rem / ONE_MINUTE;
            // The full value modulo a minute equals the hour remainder modulo a minute, because an
            // hour is a whole number of minutes.
            rem = milliseconds % ONE_MINUTE;
            int seconds = rem / ONE_SECOND;

            if (hours < 10)
            {
                trackLengthString = trackLengthString + "0" + hours.ToString();
            }
            else
            {
                trackLengthString = trackLengthString + hours.ToString();
            }

            if (minutes < 10)
            {
                trackLengthString = trackLengthString + ":0" + minutes.ToString();
            }
            else
            {
                trackLengthString = trackLengthString + ":" + minutes.ToString();
            }

            if (seconds < 10)
            {
                trackLengthString = trackLengthString + ":0" + seconds.ToString();
            }
            else
            {
                trackLengthString = trackLengthString + ":" + seconds.ToString();
            }

            return trackLengthString;
        }

        /// <summary>
        /// Picks a random index and appends that item. It then shifts the later items down and
        /// drops the last slot, which removes the picked item and keeps the rest in order. The
        /// input list ends empty: for [a,b,c] with index 1, newList gets b and list becomes [a,c].
        /// A new Random is created for each call.
        /// </summary>
        public static List<T> randomiseList<T>(List<T> list)
        {
            Random rndm = new Random();
            List<T> newList = new List<T>();

            while (list.Count > 0)
            {
                int idx = rndm.Next(0, list.Count);

                newList.Add(list[idx]);
                for (int i = idx + 1; i < list.Count; i++)
                {
                    list[i - 1] = list[i];
                }

                if (list.Count > 0)
                {
                    list.RemoveAt(list.Count - 1);
                }
            }
            return newList;
        }

        /// <summary>
        /// Reverses a file-name encoding: the .zhs suffix is removed, every X becomes a colon and
        /// every underscore a slash, and DateTime.Parse then reads the result using the current
        /// culture. Text that cannot be parsed returns the current time instead of throwing.
        /// </summary>
        public static DateTime parseArgonDateStr(string str)
        {
            string dateStr = str.Replace(".zhs", "");
            dateStr = dateStr.Replace("X", ":");
            dateStr = dateStr.Replace("_", "/");
            try
            {
                return DateTime.Parse(dateStr);
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Uses a temporary IPortableDeviceValues store as a converter: the string is stored under
        /// the object-id key and read back as a PROPVARIANT.
        /// </summary>
        public static void StringToPropVariant(string value, out tag_inner_PROPVARIANT propvarValue)
        {
            IPortableDeviceValues descriptions = (IPortableDeviceValues)new PortableDeviceValuesClass();
            descriptions.SetStringValue(PortableDevicePKeys.WPD_OBJECT_ID, value);
            descriptions.GetValue(PortableDevicePKeys.WPD_OBJECT_ID, out propvarValue);
        }

        /// <summary>
        /// Pads only values below 10, so 7 gives 07 and 12 stays 12. Negative numbers are also
        /// below 10 and get a leading zero.
        /// </summary>
        public static string formatTrackNumber(int trackNumber)
        {
            if (trackNumber < 10)
            {
                return "0" + trackNumber.ToString();
            }
            return trackNumber.ToString();
        }

        private static int ONE_HOUR = 3600000;
        private static int ONE_MINUTE = 60000;
        private static int ONE_SECOND = 1000;

    }
}
