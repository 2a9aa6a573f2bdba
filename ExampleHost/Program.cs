using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BradevexSoftware;

namespace ExampleHost
{
	/// <summary>
	/// Does the host program's part: loads the plug-in, searches for the artist given as the argument
	/// and prints the result of the one search item.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "MultipleArtistInformationPlugin.dll"));
			Type pluginType = assembly.GetTypes().First(t => typeof(IBradevexPluginInterface).IsAssignableFrom(t));
			IBradevexPluginInterface plugin = (IBradevexPluginInterface)Activator.CreateInstance(pluginType);
			if (plugin.InternalPluginType() != BradevexPluginType.ArtistInformationPlugin)
			{
				Console.WriteLine("{0} is not an artist information plug-in", plugin.PluginName());
				return;
			}
			Console.WriteLine("{0} {1}", plugin.PluginName(), plugin.PluginVersion());
			IBradevexArtistInformationEx artistInformation = (IBradevexArtistInformationEx)plugin;
			XElement item = XElement.Parse(artistInformation.GetArtistSearch(args[0], 0)).Descendants("SearchResultItem").First();
			Console.WriteLine(artistInformation.GetArtistResult((string)item.Element("ID"), (string)item.Element("Details")));
		}
	}
}
