/*
 * Tests FixNodesPlugins, which joins the loose nodes of road or loft ribbons whose ends meet.
 * Write puts ribbon 1 in tile (0, 0) and ribbon 2 in tile (1, 0), each with two nodes of one
 * connection. Run accepts the tile picker and captures the report. AssertJoined then expects
 * ribbon 2's start to appear as a second connection on the node at ribbon 1's end, and the node
 * that held it to be gone from tile (1, 0).
 */
using System;
using System.Xml;
using Xunit;
using static StockPlugins.Tests.TestRoute;

namespace StockPlugins.Tests
{
	public class FixNodesTests
	{
		private const string ROADS = "Networks/Road Tiles/";
		private const string LOFTS = "Networks/Loft Tiles/";

		private static string Connection(int ribbon, int end)
		{
			return N("Network-cNetworkNode-sRConnection", N("_id/cGUID/DevString", Id(ribbon)) + N("_end/cNormFloat/Position", end));
		}

		private static string Ribbon(string element, int id, string curves, int node)
		{
			// Each ribbon is followed by a Node element with one node per ribbon end, each holding
			// a single connection, so every end starts out loose.
			return N("Ribbon/" + element, N("RibbonID/cGUID/DevString", Id(id)) + N("Curves/Network-cNetworkRibbonStreamed-cCurveContainerStreamed/Curve", curves))
				+ N("Node", N("Network-cNode/Connection", Connection(id, 0)) + N("Network-cNode/Connection", Connection(id, 1)));
		}

		/// <summary>
		/// Ribbon 1 in tile (0, 0): a straight from (900, 500) east, then a right-hand quarter circle of
		/// radius 100 ending at (1050, 400) heading south. Ribbon 2 in tile (1, 0) starts there, moved
		/// by offset, and heads south, or at the given angle. Every ribbon end has a loose node.
		/// </summary>
		private static void Write(TestRoute r, string folder, string container, string element, double offset, double angle = -Math.PI / 2)
		{
			// The arc length 50π is a quarter of a circle of radius 1 / 0.01 = 100, which turns
			// the heading from east to south.
			r.Write(folder + "+000000+000000.bin", N("cRecordSet/Record/" + container, Ribbon(element, 1, Curve("cCurveStraight", 900, 500, 0, 50)
				+ Curve("cCurveArc", 950, 500, 0, 50 * Math.PI, N("Curvature", 0.01) + N("CurveSign", 1)), 0)));
			// Only the X of ribbon 2's start moves by offset; its 100-long straight runs at the
			// given angle.
			r.Write(folder + "+000001+000000.bin", N("cRecordSet/Record/" + container, Ribbon(element, 2, Curve("cCurveStraight", 1050 + offset, 400, angle, 100), 0)));
		}

		private static string Run(Action<string[]> plugin, params string[] args)
		{
			return Output(() => Answer(() => plugin(args), On("Select tiles", f => f.AcceptButton.PerformClick())));
		}

		private static void AssertJoined(TestRoute r, string folder, string container)
		{
			var first = new XmlDocument();
			first.LoadXml(r.Read(folder + "+000000+000000.bin"));
			// Tile (0, 0) keeps two nodes: the start of ribbon 1, still alone, and its end, which
			// now also holds ribbon 2.
			var nodes = first.SelectNodes("/cRecordSet/Record/" + container + "/Node/*");
			Assert.Equal(2, nodes.Count);
			Assert.Equal(1, nodes[0]["Connection"].ChildNodes.Count);
			var joined = nodes[1]["Connection"].ChildNodes;
			Assert.Equal(2, joined.Count);
			var guid = Guid.Parse(Id(2));
			// The added connection is written out in full: bytes 0 to 7 and 8 to 15 of the GUID as
			// two sUInt64 values, the GUID's text as DevString, and end 0. The namespace
			// declaration is stripped before comparing.
			Assert.Equal(string.Format("<Network-cNetworkNode-sRConnection><_id><cGUID><UUID><e d:type=\"sUInt64\">{0}</e><e d:type=\"sUInt64\">{1}</e></UUID><DevString d:type=\"cDeltaString\">{2}</DevString></cGUID></_id><_end><cNormFloat><Position d:type=\"sFloat32\" d:alt_encoding=\"0000000000000000\" d:precision=\"string\">0</Position></cNormFloat></_end></Network-cNetworkNode-sRConnection>",
				BitConverter.ToUInt64(guid.ToByteArray(), 0), BitConverter.ToUInt64(guid.ToByteArray(), 8), guid), joined[1].OuterXml.Replace(" xmlns:d=\"http://www.kuju.com/TnT/2003/Delta\"", ""));

			var second = new XmlDocument();
			second.LoadXml(r.Read(folder + "+000001+000000.bin"));
			// Tile (1, 0) is left with a single node, the one at the end of ribbon 2.
			nodes = second.SelectNodes("/cRecordSet/Record/" + container + "/Node/*");
			Assert.Equal(1, nodes.Count);
			Assert.Equal(Id(2), nodes[0].SelectSingleNode("Connection/*/_id/cGUID/DevString").InnerText);
			Assert.Equal("1", nodes[0].SelectSingleNode("Connection/*/_end/cNormFloat/Position").InnerText);
		}

		[Fact]
		public void JoinsTheLooseNodesOfRoadsThatMeet()
		{
			using (var r = new TestRoute())
			{
				// With no accuracy argument, a gap of 0.005 is close enough for the ends to be
				// joined.
				Write(r, ROADS, "Network-cRoadRibbonContainer", "Network-cRoadRibbon", 0.005);

				Assert.Contains("Joined 1 nodes.", Run(args => FixNodesPlugins.FixNodesInRoads(r.Route.RoadTiles, args)));
				AssertJoined(r, ROADS, "Network-cRoadRibbonContainer");
			}
		}

		[Fact]
		public void JoinsTheLooseNodesOfLoftsThatMeet()
		{
			using (var r = new TestRoute())
			{
				Write(r, LOFTS, "Network-cRibbonContainerStreamed", "Network-cLoftRibbon", 0.005);

				Assert.Contains("Joined 1 nodes.", Run(args => FixNodesPlugins.FixNodesInLofts(r.Route.LoftTiles, args)));
				AssertJoined(r, LOFTS, "Network-cRibbonContainerStreamed");
			}
		}

		[Fact]
		public void AnInvalidAccuracyStopsAndEndsFartherApartOrAtASharpAngleAreNotJoined()
		{
			using (var r = new TestRoute())
			{
				// A non-number and 5 both print the error, while 3 is accepted further down.
				foreach (var accuracy in new[] { "x", "5" })
					Assert.Contains("Invalid accuracy.", Output(() => Answer(() => FixNodesPlugins.FixNodesInRoads(r.Route.RoadTiles, new[] { accuracy }))));

				Write(r, ROADS, "Network-cRoadRibbonContainer", "Network-cRoadRibbon", 0.005);
				var before = r.Read(ROADS + "+000000+000000.bin");
				// With accuracy 3 the same 0.005 gap is not joined, and the tile keeps its text.
				Assert.Contains("No mathing nodes found.", Run(args => FixNodesPlugins.FixNodesInRoads(r.Route.RoadTiles, args), "3"));
				Assert.Equal(before, r.Read(ROADS + "+000000+000000.bin"));

				// Headings 3.64 rad apart, more than PI, are neither the same nor opposite.
				Write(r, ROADS, "Network-cRoadRibbonContainer", "Network-cRoadRibbon", 0, Math.PI / 2 + 0.5);
				// Write replaces both tiles, so here the ends meet exactly and only their headings
				// tell them apart.
				Assert.Contains("No mathing nodes found.", Run(args => FixNodesPlugins.FixNodesInRoads(r.Route.RoadTiles, args)));
			}
		}
	}
}
