/*
 * Tests FixNodeHeight.FixNodeHeightInTracks, which brings the height markers at the ribbon ends
 * meeting at a track node to one height, chosen by a method name. Each test writes Tracks.bin with
 * ribbons that carry position and height markers and with nodes that list ribbon ends. It also
 * writes track tiles naming the ribbons they hold. Run answers the tile picker and captures the
 * printed report, and Heights then reads the markers back for the assertions.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static StockPlugins.Tests.TestRoute;

namespace StockPlugins.Tests
{
	public class FixNodeHeightTests
	{
		private const string CONTAINER = "cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed";

		/// <summary>A ribbon with height markers given as position, height pairs.</summary>
		private static string Ribbon(int id, params double[] markers)
		{
			var heights = "";
			// Ribbon(1, 0, 5, 100, 10) gives a marker at position 0 with height 5 and one at
			// position 100 with height 10.
			for (int i = 0; i < markers.Length; i += 2)
				heights += N("Network-iRibbon-cHeight", N("_position", markers[i]) + N("_height", markers[i + 1]));
			return N("Network-cTrackRibbon", N("RibbonID/cGUID/DevString", Id(id)) + N("Height", heights));
		}

		/// <summary>A node joining ribbon ends, each given as the ribbon and 0 for its start or 1 for its end.</summary>
		private static string Node(params int[] ends)
		{
			var connections = "";
			// Node(1, 1, 2, 0, 3, 0) joins the end of ribbon 1 to the starts of ribbons 2 and 3.
			for (int i = 0; i < ends.Length; i += 2)
				connections += N("Network-cNetworkNode-sRConnection", N("_id/cGUID/DevString", Id(ends[i])) + N("_end/cNormFloat/Position", ends[i + 1]));
			return N("Network-cTrackNode/Connection", connections);
		}

		/// <summary>Track tiles holding the curves of the given ribbons.</summary>
		private static void Tile(TestRoute r, string name, params int[] ribbons)
		{
			r.Write("Networks/Track Tiles/" + name, N("cRecordSet/Record", string.Concat(ribbons.Select(e =>
				N("Network-cNetworkRibbonUnstreamed-cCurveContainerUnstreamed", N("RibbonID/cGUID/DevString", Id(e)) + N("Curve", ""))))));
		}

		/// <summary>The heights of a ribbon's markers in Tracks.bin.</summary>
		private static double[] Heights(TestRoute r, int id)
		{
			var tracks = new XmlDocument();
			tracks.LoadXml(r.Read("Networks/Tracks.bin"));
			// Selects the markers by the ribbon's DevString and keeps them in file order.
			return tracks.SelectNodes("//Network-cTrackRibbon[RibbonID/cGUID/DevString='" + Id(id) + "']/Height/*/_height").Cast<XmlNode>()
				.Select(e => double.Parse(e.InnerText, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		}

		private static string Run(TestRoute r, string method, System.Action<CheckedListBox> pick = null)
		{
			// Output captures the printed report; the method name is the plugin's only argument,
			// and pick may uncheck tiles before OK is clicked.
			return Output(() => Answer(() => FixNodeHeight.FixNodeHeightInTracks(r.Route.TrackTiles, new[] { method }),
				On("Select tiles", f =>
				{
					if (pick != null)
						pick(Find<CheckedListBox>(f, "listTiles"));
					f.AcceptButton.PerformClick();
				})));
		}

		[Fact]
		public void AlignsTheEndsOfTheRibbonsAtEachJunctionOfTheChosenTiles()
		{
			using (var r = new TestRoute())
			{
				// The first node joins the end of ribbon 1 (height 10 at position 100) with the
				// starts of ribbons 2 (12) and 3 (11, at position 0 though listed second), so
				// upper gives 12. The second node joins the starts of ribbons 4 and 5.
				r.Write("Networks/Tracks.bin", N(CONTAINER, N("Ribbon", Ribbon(1, 0, 5, 100, 10) + Ribbon(2, 0, 12, 50, 0)
					+ Ribbon(3, 80, 3, 0, 11) + Ribbon(4, 0, 1, 10, 1) + Ribbon(5, 0, 2, 10, 2))
					+ N("Node", Node(1, 1, 2, 0, 3, 0) + Node(4, 0, 5, 0))));
				Tile(r, "+000000+000000.bin", 1, 2, 3, 5);
				Tile(r, "+000001+000000.bin", 4);

				// Item 1 is +000001+000000.bin in ordinal path order, so the only tile holding
				// ribbon 4 is left out.
				var output = Run(r, "upper", tiles => tiles.SetItemChecked(1, false));

				// Both nodes count as available, yet only the two markers at the first node
				// change: 10 becomes 12 on ribbon 1 and 11 becomes 12 on ribbon 3, while ribbons 4
				// and 5 keep 1 and 2.
				Assert.Contains("2 available nodes found.", output);
				Assert.Contains("2 markers aligned.", output);
				Assert.Equal(new double[] { 5, 12 }, Heights(r, 1));
				Assert.Equal(new double[] { 12, 0 }, Heights(r, 2));
				Assert.Equal(new double[] { 3, 12 }, Heights(r, 3));
				Assert.Equal(new double[] { 1, 1 }, Heights(r, 4));
				Assert.Equal(new double[] { 2, 2 }, Heights(r, 5));
			}
		}

		[Fact]
		public void EachMethodGivesItsHeightAndMarkersAlreadyInPlaceAreLeft()
		{
			foreach (var method in new[] { "lower", "middle", "average", "unknown" })
			{
				using (var r = new TestRoute())
				{
					r.Write("Networks/Tracks.bin", N(CONTAINER, N("Ribbon", Ribbon(1, 0, 10) + Ribbon(2, 0, 11) + Ribbon(3, 0, 14))
						+ N("Node", Node(1, 0, 2, 0, 3, 0))));
					Tile(r, "+000000+000000.bin", 1, 2, 3);

					Run(r, method);

					// The starts sit at 10, 11 and 14. Lower gives 10, middle gives the halfway
					// point 12, average gives 35 / 3 (about 11.67), and an unknown method gives
					// the same 10 as lower.
					var expected = method == "middle" ? 12 : method == "average" ? 35 / 3.0 : 10;
					Assert.Equal(new[] { expected, expected, expected }, new[] { 1, 2, 3 }.Select(e => Heights(r, e)[0]));
				}
			}
			using (var r = new TestRoute())
			{
				// Heights only 0.005 apart count as already in place, so no marker is counted and
				// the file keeps the same text.
				r.Write("Networks/Tracks.bin", N(CONTAINER, N("Ribbon", Ribbon(1, 0, 10) + Ribbon(2, 0, 10.005))
					+ N("Node", Node(1, 0, 2, 0))));
				Tile(r, "+000000+000000.bin", 1, 2);
				var before = r.Read("Networks/Tracks.bin");

				Assert.Contains("0 markers aligned.", Run(r, "upper"));
				Assert.Equal(before, r.Read("Networks/Tracks.bin"));
			}
		}
	}
}
