/*
 * Tests MapImageCreator.CreateMapImage, which writes the route's networks to an SVG file. The
 * track tile holds a chain of four curves, each placed at the end position that
 * NetworkCurvesCollection.FromXml reports for the curve before it. A road tile and a loft tile
 * each hold one straight. The test accepts the selection form and types the file name into the
 * save dialog. It then reads one path per stroke colour and checks that the steps of the track
 * path add up to the end of the chain.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using EditorFramework.Routes.Tiles;
using StockPlugins.Routes.CreateMapImage;
using Xunit;
using static StockPlugins.Tests.TestRoute;

namespace StockPlugins.Tests
{
	public class MapImageTests
	{
		private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
		{
			// Lists every descendant control depth first, each before its own children, so
			// controls nested inside the save dialog can be reached.
			return parent.Controls.Cast<Control>().SelectMany(e => new[] { e }.Concat(Controls(e)));
		}

		[Fact]
		public void WritesTheChosenPartsOfTheRouteAsSvg()
		{
			using (var r = new TestRoute())
			{
				// A straight, an arc, an easement and a straight, each starting where the one before ends.
				var curves = "";
				// The chain starts at (100, 100) heading 0; after the loop, end holds the point
				// where the last straight stops.
				var end = new EditorFramework.Physics.NetworkCurvePosition(100, 100, 0);
				foreach (var curve in new[] {
					new[] { "cCurveStraight", "50", "" },
					new[] { "cCurveArc", "50", N("Curvature", 0.01) + N("CurveSign", -1) },
					new[] { "cCurveEasement", "60", N("Sharpness", 0.0001) + N("L0", 100) + N("TraversalSign", 1) + N("CurveSign", -1) },
					new[] { "cCurveStraight", "40", "" } })
				{
					// Each entry gives the curve kind, its length and the extra elements that kind
					// needs.
					var xml = Curve(curve[0], end.X, end.Z, end.Angle, double.Parse(curve[1]), curve[2]);
					curves += xml;
					var node = new XmlDocument();
					node.LoadXml(N("Curve", xml));
					end = NetworkCurvesCollection.FromXml(node.DocumentElement, 0, 0).EndPosition;
				}
				// Tracks.bin is an empty record set, so the track curves exist only in the tile.
				r.Write("Networks/Tracks.bin", N("cRecordSet", ""));
				r.Write("Networks/Track Tiles/+000000+000000.bin", N("cRecordSet/Record/Network-cNetworkRibbonUnstreamed-cCurveContainerUnstreamed/Curve", curves));
				r.Write("Networks/Road Tiles/+000000+000000.bin", N("cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Curves/Network-cNetworkRibbonStreamed-cCurveContainerStreamed/Curve", Curve("cCurveStraight", 10, 10, 1, 30)));
				// The loft sits in tile X = -1, so the map spans tiles on both sides of 0.
				r.Write("Networks/Loft Tiles/-000001+000000.bin", N("cRecordSet/Record/Network-cRibbonContainerStreamed/Ribbon/Network-cLoftRibbon/Curves/Network-cNetworkRibbonStreamed-cCurveContainerStreamed/Curve", Curve("cCurveStraight", -10, 10, 1, 30)));
				var file = Path.Combine(r.Install, "map.svg");

				Answer(() => MapImageCreator.CreateMapImage(r.Route, new string[0]),
					On("SelectionForm", f => Find<Button>(f, "buttonOK").PerformClick()),
					On("Save As", f =>
					{
						// Mono's save dialog: its second plain ComboBox holds the file name.
						Controls(f).Where(e => e.GetType() == typeof(ComboBox)).ElementAt(1).Text = file;
						Controls(f).OfType<Button>().Single(e => e.Text == "Save").PerformClick();
					}));

				var svg = new XmlDocument();
				svg.Load(file);
				// ToDictionary throws on a repeated stroke, so each colour must head exactly one
				// path.
				var paths = svg.DocumentElement.ChildNodes.Cast<XmlElement>().ToDictionary(e => e.GetAttribute("stroke"), e => e.GetAttribute("d"));
				Assert.Equal(new[] { "#000000", "#87cefa", "#ff0000" }, paths.Keys.OrderBy(e => e));

				// The path ends where the last straight ends: nothing after the easement is shifted.
				var steps = paths["#000000"].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(e => e.Substring(1).Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray()).ToArray();
				// Each token drops its command letter; the first token holds the start, whose X
				// must be 100.
				Assert.Equal(100, steps[0][0], 6);
				// The later steps are relative, so summing their last pairs gives the offset from
				// the start; Z is negated because the y axis of SVG points down.
				double x = steps.Skip(1).Sum(e => e[e.Length - 2]), y = steps.Skip(1).Sum(e => e[e.Length - 1]);
				Assert.Equal(end.X - 100, x, 0.01);
				Assert.Equal(-(end.Z - 100), y, 0.01);
			}
		}
	}
}
