/*
 * Tests MissingAssets, which reports the blueprints that route or scenario files refer to but that
 * are not installed. Each test installs a few blueprints with AddBlueprint, writes files that name
 * those and others, captures the printed report and checks its total and its sections. Single
 * files such as RouteProperties.xml list the missing names. Tiled kinds such as roads also give
 * how many references and tiles name each asset.
 */
using System;
using EditorFramework.Routes.Scenarios;
using Xunit;
using static StockPlugins.Tests.TestRoute;

namespace StockPlugins.Tests
{
	public class MissingAssetsTests
	{
		private const string RIBBON = "cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon/Properties/Network-cPropertyContainer/Property";

		private static string Tile(string container, params string[] ids)
		{
			// Repeated ids stay separate references, which lets the item counts be tested.
			return N("cRecordSet/Record/" + container, string.Concat(Array.ConvertAll(ids, e => Ref("BlueprintID", e))));
		}

		[Fact]
		public void ListsMissingAssetsOfEachPartOfARoute()
		{
			using (var r = new TestRoute())
			{
				r.AddBlueprint("route", "cRouteBlueprint");
				r.AddBlueprint("track", "cTrackSectionBlueprint");
				// The route blueprint is installed, and the total of 6 leaves no room for the
				// weather reference that is given no asset.
				r.Write("RouteProperties.xml", N("cRouteProperties", Ref("BlueprintID", "route")
					+ N("Skies/cRouteBlueprint-sSkies", Ref("SpringSkyBlueprint", "sky")) + Ref("WeatherBlueprint", null)));
				// The installed track blueprint goes unreported, so only the rule is missing from
				// Tracks.bin.
				r.Write("Networks/Tracks.bin", N(RIBBON, N("Network-cSectionGenericProperties", Ref("BlueprintID", "track"))
					+ N("Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue", Ref("TrackRule", "rule"))));
				// Road appears twice here and once in tile (-1, 2), giving 3 items in 2 tiles,
				// while the installed track reference is not listed.
				r.Write("Networks/Road Tiles/+000000+000000.bin", Tile("Network-cRoadRibbonContainer", "road", "road", "track"));
				r.Write("Networks/Road Tiles/-000001+000002.bin", Tile("Network-cRoadRibbonContainer", "road"));
				r.Write("Networks/Loft Tiles/+000000+000000.bin", Tile("Network-cRibbonContainerStreamed", "loft"));
				r.Write("Scenery/+000000+000000.bin", Tile("cDynamicEntity", "tree"));
				r.Write("Scenery/GlobalScenery.bin", Tile("cDynamicEntity", "global"));

				var output = Output(() => MissingAssets.ListMissingAssetsInRoute(r.Route, new string[0]));

				// Six distinct names are missing (sky, rule, global, road, loft and tree); the
				// repeated road references count once.
				Assert.Contains("6 missing assets found:", output);
				Assert.Contains("Missing assets in RouteProperties.xml:\n  > Test\\Pack\\sky.xml\n\n", output);
				Assert.Contains("Missing assets in Tracks.bin:\n  > Test\\Pack\\rule.xml\n\n", output);
				Assert.Contains("Missing assets in GlobalScenery.bin:\n  > Test\\Pack\\global.xml\n\n", output);
				Assert.Contains("Missing roads:\n  > Test\\Pack\\road.xml -- 3 items in 2 tiles\n\n", output);
				Assert.Contains("Missing lofts:\n  > Test\\Pack\\loft.xml -- 1 items in 1 tiles\n\n", output);
				Assert.Contains("Missing scenery:\n  > Test\\Pack\\tree.xml -- 1 items in 1 tiles\n\n", output);
			}
		}

		[Fact]
		public void ListsMissingAssetsOfEachPartOfAScenario()
		{
			using (var r = new TestRoute())
			{
				// The folder is named by Id(1) because Scenario parses its folder name as a GUID.
				var folder = "Scenarios/" + Id(1) + "/";
				r.Write(folder + "ScenarioProperties.xml", N("cScenarioProperties", Ref("WeatherBlueprint", "weather")));
				r.Write(folder + "Scenario.bin", N("cRecordSet/Record/cConsist/RailVehicles/cOwnedEntity", Ref("BlueprintID", "loco")));
				r.Write(folder + "NetworkProperties.xml", N("cRecordSet/Record/cScenarioNetworkProperties/Property/cScenarioNetworkProperties-cUnlinkedPropertyPair/Property/Network-cTrackMarkerProperty/Entity/cOwnedEntity", Ref("BlueprintID", "signal")));
				// Two tree references in one tile give 2 items in 1 tiles but only one asset in
				// the total of 4.
				r.Write(folder + "Scenery/+000000+000000.bin", Tile("cDynamicEntity", "tree", "tree"));

				var output = Output(() => MissingAssets.ListMissingAssetsInScenario(new Scenario(r.Folder + "/" + folder), new string[0]));

				Assert.Contains("4 missing assets found:", output);
				Assert.Contains("Missing assets in ScenarioProperties.xml:\n  > Test\\Pack\\weather.xml\n\n", output);
				Assert.Contains("Missing assets in Scenario.bin:\n  > Test\\Pack\\loco.xml\n\n", output);
				Assert.Contains("Missing assets in NetworkProperties.xml:\n  > Test\\Pack\\signal.xml\n\n", output);
				Assert.Contains("Missing scenery:\n  > Test\\Pack\\tree.xml -- 2 items in 1 tiles\n\n", output);
			}
		}

		[Fact]
		public void ARouteWithEveryAssetInstalledHasNoneMissing()
		{
			using (var r = new TestRoute())
			{
				r.AddBlueprint("route", "cRouteBlueprint");
				// The only reference names an installed blueprint.
				r.Write("RouteProperties.xml", N("cRouteProperties", Ref("BlueprintID", "route")));

				Assert.Contains("No missing assets found.", Output(() => MissingAssets.ListMissingAssetsInRoute(r.Route, new string[0])));
			}
		}
	}
}
