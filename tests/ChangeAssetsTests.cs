/*
 * Runs the ChangeAssets replacements on a temporary route and checks which blueprint references in
 * its files change. Each test installs blueprints and writes network files that refer to them. It
 * then runs the plugin inside Answer, with steps that fill the forms the plugin opens: the
 * AssetsReplaceForm and, for road tiles, the Select tiles picker. Afterwards the files are read
 * back, either reduced by Blueprints to their names in order or compared whole with a copy taken
 * before the run.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using static StockPlugins.Tests.TestRoute;

namespace StockPlugins.Tests
{
	public class ChangeAssetsTests
	{
		/// <summary>
		/// TRACKS and ROADS lead to the ribbons of Tracks.bin and of a road tile; SECTION is the
		/// property path below a ribbon that holds its BlueprintID.
		/// </summary>
		private const string TRACKS = "cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon";
		private const string ROADS = "cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon";
		private const string SECTION = "Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties";

		private static string Ribbons(string path, string element, params string[] ids)
		{
			// Builds one ribbon under path per id, in the order given, each with a BlueprintID
			// reference; ids old, other, old give three ribbons that Blueprints reads back as old,
			// other, old.
			return N(path, string.Concat(ids.Select(e => N(element + "/" + SECTION, Ref("BlueprintID", e)))));
		}

		/// <summary>The blueprints that a file names, in order.</summary>
		private static string[] Blueprints(string xml)
		{
			return Regex.Matches(xml, @"(\w+)\.xml").Cast<Match>().Select(e => e.Groups[1].Value).ToArray();
		}

		/// <summary>A step that picks a replacement for one asset in the dialog and clicks Replace.</summary>
		private static Func<Form, bool> Replace(string asset, string replacement, int offered)
		{
			return On("AssetsReplaceForm", f =>
			{
				var combo = Find<ComboBox>(f, "comboReplacement");
				// The combo must hold one entry more than the offered replacements, and the
				// replacement is then chosen by its text rather than by a fixed index.
				Assert.Equal(offered + 1, combo.Items.Count);
				Find<ListView>(f, "listAssets").Items.Cast<ListViewItem>().Single(e => e.Text == "Test\\Pack\\" + asset + ".xml").Selected = true;
				combo.SelectedIndex = combo.Items.IndexOf("Test\\Pack\\" + replacement + ".xml");
				Find<Button>(f, "buttonReplace").PerformClick();
			});
		}

		[Fact]
		public void ReplacesTheChosenTrackInTracksBin()
		{
			using (var r = new TestRoute())
			{
				r.AddBlueprint("new", "cTrackSectionBlueprint");
				// A rules blueprint is installed as well, yet the step expects a single offer, so
				// only the section blueprint may be offered for a track.
				r.AddBlueprint("rule", "cTrackRulesBlueprint");
				r.Write("Networks/Tracks.bin", Ribbons(TRACKS, "Network-cTrackRibbon", "old", "other", "old"));

				Answer(() => ChangeAssets.ReplaceTracksAssets(r.Route.TrackTiles, new string[0]), Replace("old", "new", 1));

				Assert.Equal(new[] { "new", "other", "new" }, Blueprints(r.Read("Networks/Tracks.bin")));
			}
		}

		[Fact]
		public void ReplacesTheChosenRoadInTheChosenTiles()
		{
			using (var r = new TestRoute())
			{
				r.AddBlueprint("new", "cRoadSectionBlueprint");
				r.AddBlueprint("track", "cTrackSectionBlueprint");
				r.Write("Networks/Road Tiles/+000000+000000.bin", Ribbons(ROADS, "Network-cRoadRibbon", "old", "other"));
				r.Write("Networks/Road Tiles/+000001+000000.bin", Ribbons(ROADS, "Network-cRoadRibbon", "old"));
				// Taken before the run so that the unchosen tile can be compared whole afterwards.
				var unchosen = r.Read("Networks/Road Tiles/+000001+000000.bin");

				Answer(() => ChangeAssets.ReplaceRoadsAssets(r.Route.RoadTiles, new string[0]), Replace("old", "new", 1),
					On("Select tiles", f =>
					{
						// Tiles are listed in ordinal order of their paths, so index 1 is
						// +000001+000000.bin, which is left out of the change.
						Find<CheckedListBox>(f, "listTiles").SetItemChecked(1, false);
						f.AcceptButton.PerformClick();
					}));

				Assert.Equal(new[] { "new", "other" }, Blueprints(r.Read("Networks/Road Tiles/+000000+000000.bin")));
				Assert.Equal(unchosen, r.Read("Networks/Road Tiles/+000001+000000.bin"));
			}
		}

		[Fact]
		public void CancelLeavesTheFilesAsTheyWere()
		{
			using (var r = new TestRoute())
			{
				r.AddBlueprint("new", "cTrackRulesBlueprint");
				var rule = "Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue";
				r.Write("Networks/Road Tiles/+000000+000000.bin", N(ROADS + "/Network-cRoadRibbon/" + rule, Ref("TrackRule", "old")));
				var before = r.Read("Networks/Road Tiles/+000000+000000.bin");

				Answer(() => ChangeAssets.ReplaceTrackRulesInRoads(r.Route.RoadTiles, new string[0]), On("AssetsReplaceForm", f =>
				{
					var combo = Find<ComboBox>(f, "comboReplacement");
					// Picks the first asset and the second combo entry, then cancels; after that
					// the file must still match its earlier text.
					Find<ListView>(f, "listAssets").Items[0].Selected = true;
					combo.SelectedIndex = 1;
					Find<Button>(f, "buttonCancel").PerformClick();
				}));

				Assert.Equal(before, r.Read("Networks/Road Tiles/+000000+000000.bin"));
			}
		}
	}
}
