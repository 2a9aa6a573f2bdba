/*
 * Tests HeliumMusicManagerPlugin the way its host uses it. search points ARTIST_SERVICES at
 * sample-artists.xml beside the test binaries, runs a search, takes the one result item and asks
 * for its result. It then deserializes the returned XML as a BradevexPluginResult to reach the
 * ArtistInformation. describe joins the fields so each test needs only one Equals. Judging from
 * the tests, search text is a name, then optionally a MusicBrainz id and a PUID, separated by '|'.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using BradevexSoftware;
using Imploded.APIs.APIBase.Audio;
using MultipleArtistInformationPlugin;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        private const string placeholdersId = "5b11f4ce-a62d-471e-81fc-a69a8278c7da";

        /// <summary>
        /// Does what the host does: searches, then asks for the result of the one search item.
        /// </summary>
        private static ArtistInformation search(string text)
        {
            // The variable is process-wide and set on every call, so each test gets the same
            // sample file whatever order the tests run in.
            Environment.SetEnvironmentVariable("ARTIST_SERVICES", Path.Combine(AppContext.BaseDirectory, "sample-artists.xml"));
            IBradevexArtistInformationEx plugin = new HeliumMusicManagerPlugin();
            // Single fails the test unless the search returns exactly one SearchResultItem.
            XElement item = XElement.Parse(plugin.GetArtistSearch(text, 0)).Descendants("SearchResultItem").Single();
            // The item's Title must match the name before the first '|'.
            Assert.Equal(text.Split('|')[0], (string)item.Element("Title"));
            // ID and Details go back to the plugin exactly as it returned them.
            string result = plugin.GetArtistResult((string)item.Element("ID"), (string)item.Element("Details"));
            return ((BradevexPluginResult)new XmlSerializer(typeof(BradevexPluginResult)).Deserialize(new StringReader(result))).Artist;
        }

        private static string describe(ArtistInformation ai)
        {
            // Null and empty fields both join as empty, so an artist with nothing known gives
            // "|||".
            return string.Join("|", ai.Name, ai.MusicBrainzArtistID, ai.Biography, ai.ImageURL);
        }

        [Fact]
        public void PluginIsFoundAsAnArtistInformationPlugin()
        {
            // Single also checks that exactly one type in the assembly implements the plugin
            // interface.
            Type pluginType = typeof(HeliumMusicManagerPlugin).Assembly.GetTypes().Single(t => typeof(IBradevexPluginInterface).IsAssignableFrom(t));
            IBradevexPluginInterface plugin = (IBradevexPluginInterface)Activator.CreateInstance(pluginType);
            Assert.Equal(BradevexPluginType.ArtistInformationPlugin, plugin.InternalPluginType());
            Assert.Equal("MultipleArtistInformationPlugin 1.0.0.0", plugin.PluginName() + " " + plugin.PluginVersion());
        }

        [Fact]
        public void NameAloneMergesLastFMByNameWithDiscogs()
        {
            // With a name alone, the id stays empty, the biography comes from Last.fm by name and
            // the image from Discogs.
            Assert.Equal("The Placeholders||Last.fm, by name: a band that stands in for others.|http://localhost/discogs/placeholders.jpg",
                describe(search("The Placeholders")));
        }

        [Fact]
        public void MusicBrainzIdIsUsedForMusicBrainzAndLastFM()
        {
            // With an id given, both the biography and the image come from Last.fm looked up by
            // that id.
            Assert.Equal("The Placeholders|" + placeholdersId + "|Last.fm, by id: four musicians who stand in for others.|http://localhost/lastfm/placeholders.jpg",
                describe(search("The Placeholders|" + placeholdersId)));
        }

        [Fact]
        public void PUIDFindsTheIdThatLastFMIsAskedBy()
        {
            // Only a lower-case name and a PUID are given. The plugin finds the same id from the
            // PUID and returns the same artist as the id search.
            Assert.Equal("The Placeholders|" + placeholdersId + "|Last.fm, by id: four musicians who stand in for others.|http://localhost/lastfm/placeholders.jpg",
                describe(search("placeholders||ad6a9c46-1b4b-4d30-9e2e-bbd0b1d7c7a1")));
        }

        [Fact]
        public void UnknownArtistGivesEmptyFields()
        {
            // An unmatched name still yields one result item, but every field is null or empty.
            Assert.Equal("|||", describe(search("Nobody Known")));
        }
    }
}
