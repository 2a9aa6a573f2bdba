/*
 * Declares the value sets and COM contracts for data transfer. Three enums name the kind of
 * transfer and the audio or image format, each with 0 as its unknown value. Two COM-facing
 * interfaces describe a progress callback and an item to transfer, together with its audio and
 * image metadata. The fixed GUIDs give the interfaces stable COM identities, so COM clients built
 * against them depend on those exact values.
 */
using System;
using System.Runtime.InteropServices;

namespace ArgonLibrary
{
    public enum DataTransferTypes
    {
        ttUnknown = 0,
        ttAudio = 1,
        ttImage = 2,
        ttData = 3
    }

    public enum AudioFormatTypes
    {
        aftUnknown = 0,
        aftMP3 = 1,
        aftMP4 = 2,
        aftWMA = 3,
        aftOGG = 4,
        aftFLAC = 5,
        aftWAV = 6
    }

    public enum ImageFormatTypes
    {
        iftUnknown = 0,
        iftJPEG = 1,
        iftPNG = 2,
        iftBMP = 3
    }

    [GuidAttribute("2ABE940D-81EB-4a17-9F39-EB1065D8B4D2")]
    public interface IBradevexNotificationObject
    {
        /// <summary>
        /// NotifyClient reports progress as a current value out of a maximum; late-bound COM
        /// callers invoke it through dispatch id 1.
        /// </summary>
        [DispId(1)]
        void NotifyClient(int currentValue, int maxValue);
    }

    /// <summary>
    /// Exposed as IDispatch only, so COM clients reach these properties by name through late
    /// binding.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("D3602AE6-3898-4e8d-BFFC-ABAEEBB7B959")]
    public interface IBradevexTransferObject
    {
        DataTransferTypes TransferType
        {
            get;
            set;
        }

        AudioFormatTypes AudioFormat
        {
            get;
            set;
        }

        ImageFormatTypes ImageFormat
        {
            get;
            set;
        }

        string Artist
        {
            get;
            set;
        }

        string AlbumArtist
        {
            get;
            set;
        }

        uint Duration
        {
            get;
            set;
        }

        DateTime ReleaseYear
        {
            get;
            set;
        }

        uint SampleRate
        {
            get;
            set;
        }

        int Rating
        {
            get;
            set;
        }

        string Subtitle
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }

        uint Bitrate
        {
            get;
            set;
        }

        int PlayCounter
        {
            get;
            set;
        }

        string Album
        {
            get;
            set;
        }

        string Comment
        {
            get;
            set;
        }

        string Genre
        {
            get;
            set;
        }

        int TrackNumber
        {
            get;
            set;
        }

        uint BitDepth
        {
            get;
            set;
        }

        uint Height
        {
            get;
            set;
        }

        uint Width
        {
            get;
            set;
        }
    }

}
