// Stand-in for the host program's plug-in interfaces (namespace BradevexSoftware) and for its
// web-service client library (namespaces Imploded.APIs.*). In place of the MusicBrainz, Last.fm and
// Discogs services the clients look artists up in the XML file that the environment variable
// ARTIST_SERVICES names: a section per service (musicbrainz, lastfm, discogs) holding <artist>
// elements. Only the members that the artist-information plug-in calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Imploded.APIs.APIBase;
using Imploded.APIs.APIBase.Audio;

namespace BradevexSoftware
{
	public enum BradevexPluginType
	{
		ArtistInformationPlugin
	}

	public interface IBradevexPluginInterface
	{
		string PluginName();
		string PluginVersion();
		BradevexPluginType InternalPluginType();
	}

	public interface IBradevexArtistInformationEx
	{
		string GetArtistSearch(string artist, int page);
		string GetArtistResult(string itemID, string data);
	}

	public class SearchResultItem
	{
		public string Title;
		public string ID;
		public string Details;
	}

	public class SearchResults
	{
		public List<SearchResultItem> ResultList = new List<SearchResultItem>();
	}

	public class BradevexPluginResult
	{
		public ArtistInformation Artist = new ArtistInformation();
		public SearchResults SearchResults = new SearchResults();

		public string toXML()
		{
			StringWriter writer = new StringWriter();
			new XmlSerializer(typeof(BradevexPluginResult)).Serialize(writer, this);
			return writer.ToString();
		}
	}
}

namespace Imploded.APIs.APIBase.Audio
{
	public class ArtistInformation
	{
		public string Name = String.Empty;
		public string MusicBrainzArtistID = String.Empty;
		public string Biography = String.Empty;
		public string ImageURL = String.Empty;

		/// <summary>
		/// Fills each field that is empty here from the other record.
		/// </summary>
		public void MergeWithArtistInformation(ArtistInformation other)
		{
			Name = Name == String.Empty ? other.Name : Name;
			MusicBrainzArtistID = MusicBrainzArtistID == String.Empty ? other.MusicBrainzArtistID : MusicBrainzArtistID;
			Biography = Biography == String.Empty ? other.Biography : Biography;
			ImageURL = ImageURL == String.Empty ? other.ImageURL : ImageURL;
		}
	}
}

namespace Imploded.APIs.APIBase.Helpers
{
	public class MusicBrainzInputClass
	{
		public string Artist;
		public string MBArtistID;
		public string PUID;
	}

	public static class MusicBrainzInputHelper
	{
		/// <summary>
		/// Reads "artist|MusicBrainz artist id|PUID"; a missing part is String.Empty.
		/// </summary>
		public static MusicBrainzInputClass ParseMBInput(string input)
		{
			string[] parts = (input + "||").Split('|');
			return new MusicBrainzInputClass { Artist = parts[0], MBArtistID = parts[1], PUID = parts[2] };
		}
	}
}

namespace Imploded.APIs.APIBase
{
	internal static class ArtistServices
	{
		/// <summary>
		/// The n-th artist of the service's section whose attribute has that value, ignoring case;
		/// an empty record when there is none.
		/// </summary>
		public static ArtistInformation Find(string service, string attribute, string value, int n)
		{
			XElement artist = XDocument.Load(Environment.GetEnvironmentVariable("ARTIST_SERVICES")).Root.Elements(service).Elements("artist")
				.Where(a => String.Equals((string)a.Attribute(attribute), value, StringComparison.OrdinalIgnoreCase)).ElementAtOrDefault(n);
			ArtistInformation ai = new ArtistInformation();
			if (artist != null)
			{
				ai.Name = (string)artist.Attribute("Name") ?? String.Empty;
				ai.MusicBrainzArtistID = (string)artist.Attribute("MusicBrainzArtistID") ?? String.Empty;
				ai.Biography = (string)artist.Attribute("Biography") ?? String.Empty;
				ai.ImageURL = (string)artist.Attribute("ImageURL") ?? String.Empty;
			}
			return ai;
		}
	}
}

namespace Imploded.APIs.MusicBrainz
{
	public class MusicBrainzClient
	{
		public ArtistInformation GetArtistInformationByMBID(string mbid)
		{
			return ArtistServices.Find("musicbrainz", "MusicBrainzArtistID", mbid, 0);
		}

		public ArtistInformation GetArtistInformationByPUID(string puid)
		{
			return ArtistServices.Find("musicbrainz", "PUID", puid, 0);
		}
	}
}

namespace Imploded.APIs.LastFM
{
	public class LastFMClient
	{
		public ArtistInformation GetArtistInformationByMBID(string mbid)
		{
			return ArtistServices.Find("lastfm", "MusicBrainzArtistID", mbid, 0);
		}

		public ArtistInformation GetArtistInformationByName(string name, int n)
		{
			return ArtistServices.Find("lastfm", "Name", name, n);
		}
	}
}

namespace Imploded.APIs.Discogs
{
	public class DiscogsClient
	{
		public ArtistInformation GetArtistInformationByName(string name, int n)
		{
			return ArtistServices.Find("discogs", "Name", name, n);
		}
	}
}
