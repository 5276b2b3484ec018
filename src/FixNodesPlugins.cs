/*
 * Joins loose ends between road or loft sections. Nodes holding exactly one connection are
 * collected from the tiles the user selects. The position of the ribbon end each one refers to is
 * computed with its tile coordinates, and ends that EdgeComparer treats as equal are grouped in a
 * SortedList. In each group of two or more, the first node receives a connection for every other
 * node, the others are removed, and each changed tile is saved once at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EditorFramework;
using EditorFramework.Plugins;
using EditorFramework.Routes.Tiles;
using System.Windows;
using EditorFramework.Physics;
using EditorFramework.UI;
using System.Windows.Forms;
using System.Xml;
using Console = EditorFramework.Console;

namespace StockPlugins
{
	public static class FixNodesPlugins
	{
		/// <summary>
		/// Pairs a ribbon end position, expanded with its tile coordinates, with a flag telling
		/// whether it is the ribbon's begin.
		/// </summary>
		private struct CurvePosition
		{
			public NetworkCurvePosition Position;
			public bool Begin;

			public CurvePosition(bool begin, NetworkCurvePosition position, short tileX, short tileZ)
			{
				Begin = begin;
				Position = position.Expand(tileX, tileZ);
			}

			public double X { get { return Position.X; } }
			public double Z { get { return Position.Z; } }
			public double Angle { get { return Position.Angle; } }
		}

		/// <summary>
		/// Orders positions by Z, then X, then angle, treating differences smaller than
		/// 10^-accuracy as equal; accuracy 2 gives a tolerance of 0.01.
		/// </summary>
		private class EdgeComparer : IComparer<CurvePosition>
		{
			private double accuracy;

			public EdgeComparer(int accuracy)
			{
				this.accuracy = Math.Pow(0.1, accuracy);
			}
			// Check if two connections are on the same curve.
			public int Compare(CurvePosition x, CurvePosition y)
			{	// Consider two nodes as identical if the difference between coordinates is smaller than the accuracy
				if (Math.Abs(x.Z - y.Z) > accuracy)
					return Math.Sign(x.Z - y.Z);
				if (Math.Abs(x.X - y.X) > accuracy)
					return Math.Sign(x.X - y.X);
				// Angles also match when they differ by about π, so ends pointing in opposite
				// directions still group; with tolerance 0.01, angles 0.5 and 0.5 + π - 0.005
				// compare as 0.
				if (Math.Abs(x.Angle - y.Angle) < accuracy || Math.Abs(Math.PI - Math.Abs(x.Angle - y.Angle)) < accuracy)
					return 0;
				return Math.Sign(x.Angle - y.Angle);
			}
		}

		/// <summary>
		/// {0} and {1} take the GUID's bytes as two 64-bit halves, {2} the same GUID as text, and
		/// {3} and {4} values chosen by whether the connection is to the ribbon's begin.
		/// </summary>
		private const string CONNECTION_TEMPLATE = "<Network-cNetworkNode-sRConnection xmlns:d=\"http://www.kuju.com/TnT/2003/Delta\"><_id><cGUID><UUID><e d:type=\"sUInt64\">{0}</e><e d:type=\"sUInt64\">{1}</e></UUID><DevString d:type=\"cDeltaString\">{2:D}</DevString></cGUID></_id><_end><cNormFloat><Position d:type=\"sFloat32\" d:alt_encoding=\"000000000000{3}\" d:precision=\"string\">{4}</Position></cNormFloat></_end></Network-cNetworkNode-sRConnection>";
		private static System.Globalization.CultureInfo IC = System.Globalization.CultureInfo.InvariantCulture;

		[Plugin(PluginCategory.RoadTile, PluginCapabilities.PerformAction, "Fix Nodes", "plugin-author", null, "Fixes red squares between sections of roads.")]
		public static void FixNodesInRoads(RoadTilesCollection roads, string[] args)
		{
			FixNodes(roads, args, "/cRecordSet/Record/Network-cRoadRibbonContainer");
		}

		[Plugin(PluginCategory.LoftTile, PluginCapabilities.PerformAction, "Fix Nodes", "plugin-author", null, "Fixes red squares between sections of lofts.")]
		public static void FixNodesInLofts(LoftTilesCollection lofts, string[] args)
		{
			FixNodes(lofts, args, "/cRecordSet/Record/Network-cRibbonContainerStreamed");
		}

		private static void FixNodes(TilesCollection tiles, string[] args, string subPath)
		{
			int accuracy = 2;
			// The optional first argument sets the accuracy; absent, it stays 2, and non-numeric
			// or out-of-range values end the plugin before any tile is read.
			if (args.Length > 0 && (!int.TryParse(args[0], out accuracy) || accuracy < 0 || accuracy > 4))
			{
				Console.LeaveVisible = 10;
				Console.WriteLine("Invalid accuracy. Value must be between 0 and 4.");
				return;
			}
			var selectedTiles = new List<Tile>(tiles).ToArray();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// selectedTiles starts as every tile and is replaced by the user's choice; closing the
			// dialog without OK ends the plugin.
			if (TilesDialog.ShowDialog(tiles, ref selectedTiles) != System.Windows.Forms.DialogResult.OK)
				return;
			Console.LeaveVisible = 30;
			int tileCounter = 0;
			// Read all loose nodes.
			List<Tuple<Guid, bool, short, short, XmlEditor, XmlNode>> looseNodes = new List<Tuple<Guid, bool, short, short, XmlEditor, XmlNode>>();
			foreach (var tile in selectedTiles)
			{
				// The percentage uses the count before this tile, so with 4 tiles it shows 0, 25,
				// 50 and 75.
				Console.Write("Scanning tiles. {0}% complete.", (tileCounter++ * 100 / selectedTiles.Length));
				var editor = tile.Edit();
				foreach (XmlNode node in editor[subPath]["Node"].ChildNodes)
				{
					// A node with a single connection is loose; the tuple keeps that connection's
					// GUID, whether its end Position is 0 (the begin), the tile coordinates, the
					// tile's editor and the node.
					if (node["Connection"].ChildNodes.Count == 1)
					{
						looseNodes.Add(new Tuple<Guid,bool,short,short,XmlEditor,XmlNode>(
							Guid.Parse(node["Connection"]["Network-cNetworkNode-sRConnection"]["_id"]["cGUID"]["DevString"].InnerText),
							int.Parse(node["Connection"]["Network-cNetworkNode-sRConnection"]["_end"]["cNormFloat"]["Position"].InnerText, IC) == 0,
							tile.X, tile.Z, editor, node));
					}
				}
				Console.ClearLine();
			}
			// Associate the two edges at each curve end.
			Console.Write("Scanning curves...");
			SortedList<CurvePosition, List<Tuple<Guid, bool, short, short, XmlEditor, XmlNode>>> curveEdges
				= new SortedList<CurvePosition, List<Tuple<Guid,bool,short,short,XmlEditor,XmlNode>>>(new EdgeComparer(accuracy));
			foreach (var node in looseNodes)
			{
				try
				{
					var edge = GetEdgeCoordinates(node.Item5[subPath]["Ribbon"].ChildNodes, node.Item1, node.Item2, node.Item3, node.Item4);
					// Because the comparer has a tolerance, ContainsKey also finds a key merely
					// near this edge, so nearby ends land in the same list.
					if (curveEdges.ContainsKey(edge))
					{
						curveEdges[edge].Add(node);
					}
					else
					{
						curveEdges[edge] = new List<Tuple<Guid, bool, short, short, XmlEditor, XmlNode>>() { node };
					}
				}
				catch (Exception)
				{	// Exception means that curve not found for given node.
					// It happens when node being used in .con file, but its ribbon has no curves.
				}
			}
			Console.ClearLine();

			var modifiedEditors = new List<XmlEditor>();
			Console.WriteLine("Joining nodes...");
			int countNode = 0;
			// Create connections for each curve end with two edges.
			foreach (var connections in curveEdges.Values)
			{
				// countNode counts groups, so a group of three adds one even though two nodes are
				// removed.
				if (connections.Count >= 2)
				{
					countNode += 1;
					for (int i = 1; i < connections.Count; ++i)
					{
						var con = connections[i];
						// Create connection to the first node.
						var frag1 = connections[0].Item5.Document.CreateDocumentFragment();
						frag1.InnerXml = string.Format(IC, CONNECTION_TEMPLATE, BitConverter.ToUInt64(con.Item1.ToByteArray(), 0), BitConverter.ToUInt64(con.Item1.ToByteArray(), 8), con.Item1, con.Item2 ? "0000" : "F03F", con.Item2 ? "0" : "1");
						connections[0].Item6["Connection"].AppendChild(frag1);
						// Remove the loose connection.
						con.Item6.ParentNode.RemoveChild(con.Item6);
						if (!modifiedEditors.Contains(con.Item5))
							modifiedEditors.Add(con.Item5);
					}
					if (!modifiedEditors.Contains(connections[0].Item5))
						modifiedEditors.Add(connections[0].Item5);
				}
			}
			if (countNode == 0)
				Console.WriteLine("No mathing nodes found.");
			else
				Console.WriteLine("Joined {0} nodes.", countNode);
			if (modifiedEditors.Count > 0)
				Console.WriteLine("Storing changes...");
			foreach (var editor in modifiedEditors)
				editor.Save();
		}

		/// <summary>
		/// Finds the ribbon whose RibbonID equals the connection GUID and returns its begin or end
		/// curve position; with no match it throws, and FixNodes then skips that node.
		/// </summary>
		private static CurvePosition GetEdgeCoordinates(XmlNodeList ribbons, Guid ribbonID, bool begin, short tileX, short tileZ)
		{
			foreach (XmlNode xml_node in ribbons)
			{
				if (Guid.Parse(xml_node["RibbonID"]["cGUID"]["DevString"].InnerText) == ribbonID)
				{
					var curves = EditorFramework.Routes.Tiles.NetworkCurvesCollection.FromXml(xml_node["Curves"]["Network-cNetworkRibbonStreamed-cCurveContainerStreamed"]["Curve"], tileX, tileZ);
					return new CurvePosition(begin, begin ? curves.BeginPosition : curves.EndPosition, tileX, tileZ);
				}
			}
			throw new ArgumentOutOfRangeException();
		}
	}
}
