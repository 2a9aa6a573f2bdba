/*
 * Builds artist details by merging information from MusicBrainz, Last.fm and Discogs clients into
 * one plugin result, then returns XML for a search result with one item whose details hold that
 * merged XML. GetArtistSearch parses the input and settles on a MusicBrainz artist ID, either
 * given directly or found through a PUID lookup. Last.fm is queried by that ID when there is one
 * and by name otherwise, while Discogs is always queried by name.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using Imploded;
using BradevexSoftware;

using Imploded.APIs.MusicBrainz; 
using Imploded.APIs.LastFM;
using Imploded.APIs.Discogs;
using Imploded.APIs.APIBase.Audio;
using Imploded.APIs.APIBase.Helpers;

namespace MultipleArtistInformationPlugin
{
	public class HeliumMusicManagerPlugin : IBradevexPluginInterface, IBradevexArtistInformationEx
	{

		#region IBradevexPluginInterface Members

		public string PluginName()
		{
			return "MultipleArtistInformationPlugin";
		}

		public string PluginVersion()
		{
			return "1.0.0.0";
		}

		public BradevexPluginType InternalPluginType()
		{
			return BradevexPluginType.ArtistInformationPlugin;
		}

		#region MusicBrainz

		/// <summary>
		/// Called only when the parsed input has no MusicBrainz artist ID but does have a PUID.
		/// </summary>
		private ArtistInformation GetResultFromMusicBrainz(string puid)
		{
			MusicBrainzClient mbc = new MusicBrainzClient();
			return mbc.GetArtistInformationByPUID(puid);
		}
		#endregion

		private StringBuilder log = new StringBuilder();
		private string MBArtistID = String.Empty;
		
		public string GetArtistSearch(string artist,int page)
		{
			MusicBrainzInputClass MBClass = MusicBrainzInputHelper.ParseMBInput(artist);

			BradevexPluginResult result = new BradevexPluginResult();

			// An explicit MusicBrainz ID takes precedence. Otherwise a non-empty PUID is resolved
			// to an ID, which then selects the Last.fm lookup below.
			string musicbrainzId = MBClass.MBArtistID;
			if (musicbrainzId != String.Empty)
			{
				MusicBrainzClient mbc = new MusicBrainzClient();
				ArtistInformation ai = mbc.GetArtistInformationByMBID(musicbrainzId);
				result.Artist.MergeWithArtistInformation(ai);

			}
			else
			{
				if (MBClass.PUID != String.Empty)
				{
					ArtistInformation ai = GetResultFromMusicBrainz(MBClass.PUID);
					musicbrainzId = ai.MusicBrainzArtistID;
					result.Artist.MergeWithArtistInformation(ai);
				}
			}

			LastFMClient fmc = new LastFMClient();
			ArtistInformation lai;
			if (musicbrainzId != String.Empty)
			{
				lai = fmc.GetArtistInformationByMBID(musicbrainzId);
			}
			else
			{
				lai = fmc.GetArtistInformationByName(MBClass.Artist, 0);
			}
			result.Artist.MergeWithArtistInformation(lai);

			DiscogsClient dc = new DiscogsClient();
			ArtistInformation di = dc.GetArtistInformationByName(MBClass.Artist, 0);
			result.Artist.MergeWithArtistInformation(di);

			// The merged artist XML becomes the item's details. The item's title and ID are both
			// the parsed artist name.
			string xml = result.toXML();
			BradevexPluginResult searchResult = new BradevexPluginResult();
			SearchResultItem ri = new SearchResultItem();
			ri.Title = MBClass.Artist;
			ri.ID = MBClass.Artist;
			ri.Details = xml;

			searchResult.SearchResults.ResultList.Add(ri);

			return searchResult.toXML();

		}

		public string GetArtistResult(string itemID, string data)
		{
			// Returns the supplied data unchanged and ignores itemID.
			return data;
		}
		#endregion 
	}
}
