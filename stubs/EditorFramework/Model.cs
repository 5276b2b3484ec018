// Stand-in for the route editor's API (EditorFramework): the track network of Networks/Tracks.bin,
// its ribbons with their height markers and its nodes with their connections.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using EditorFramework.Routes.Tiles;

namespace EditorFramework.Routes.Model
{
	public class TracksEditor
	{
		private const string CONTAINER = "/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/";
		private const string ID = "cGUID/DevString";
		private readonly XmlEditor tracks;

		internal TracksEditor(XmlEditor tracks, TrackTilesCollection tiles)
		{
			this.tracks = tracks;
			// Each ribbon's curves lie in the track tile that holds the ribbon.
			var holders = new Dictionary<Guid, Tile>();
			foreach (var tile in tiles)
				foreach (XmlNode curves in tile.Edit().GetNodes("/cRecordSet/Record/Network-cNetworkRibbonUnstreamed-cCurveContainerUnstreamed"))
					holders[Guid.Parse(curves["RibbonID"].SelectSingleNode(ID).InnerText)] = tile;
			Ribbons = tracks.GetNodes(CONTAINER + "Ribbon/Network-cTrackRibbon").Cast<XmlNode>()
				.Select(e => new TrackRibbonEntry(Guid.Parse(e["RibbonID"].SelectSingleNode(ID).InnerText), e, holders))
				.ToList();
			Nodes = tracks.GetNodes(CONTAINER + "Node/Network-cTrackNode").Cast<XmlNode>()
				.Select(e => new TrackNode(e.SelectNodes("Connection/Network-cNetworkNode-sRConnection").Cast<XmlNode>()
					.Select(c => new TrackConnection(Guid.Parse(c["_id"].SelectSingleNode(ID).InnerText),
						double.Parse(c.SelectSingleNode("_end/cNormFloat/Position").InnerText, CultureInfo.InvariantCulture)))
					.ToList()))
				.ToList();
		}

		public IList<TrackNode> Nodes { get; private set; }
		public IList<TrackRibbonEntry> Ribbons { get; private set; }

		public void Save()
		{
			tracks.Save();
		}
	}

	public class TrackNode
	{
		internal TrackNode(IList<TrackConnection> connections)
		{
			Connections = connections;
		}

		public IList<TrackConnection> Connections { get; private set; }
	}

	public class TrackConnection
	{
		internal TrackConnection(Guid id, double end)
		{
			ID = id;
			End = end;
		}

		/// <summary>The connected ribbon.</summary>
		public Guid ID { get; private set; }
		/// <summary>0 for the ribbon's start, 1 for its end.</summary>
		public double End { get; private set; }
	}

	public class TrackRibbonEntry
	{
		internal TrackRibbonEntry(Guid id, XmlNode ribbon, IDictionary<Guid, Tile> holders)
		{
			RibbonID = id;
			Tile tile;
			holders.TryGetValue(id, out tile);
			Ribbon = new TrackRibbon(ribbon, tile);
		}

		public Guid RibbonID { get; private set; }
		public TrackRibbon Ribbon { get; private set; }
	}

	public class TrackRibbon
	{
		private readonly XmlNode ribbon;

		internal TrackRibbon(XmlNode ribbon, Tile tile)
		{
			this.ribbon = ribbon;
			RouteX = tile == null ? short.MinValue : tile.X;
			RouteZ = tile == null ? short.MinValue : tile.Z;
		}

		/// <summary>The tile that holds the ribbon's curves; short.MinValue when no track tile does.</summary>
		public short RouteX { get; private set; }
		public short RouteZ { get; private set; }

		/// <summary>The height markers; the setter writes them back into the document.</summary>
		public HeightPoint[] Height
		{
			get
			{
				return Markers().Select(e => new HeightPoint
				{
					Position = double.Parse(e["_position"].InnerText, CultureInfo.InvariantCulture),
					Height = double.Parse(e["_height"].InnerText, CultureInfo.InvariantCulture),
				}).ToArray();
			}
			set
			{
				var markers = Markers().ToArray();
				for (int i = 0; i < markers.Length && i < value.Length; i++)
				{
					markers[i]["_position"].InnerText = value[i].Position.ToString("R", CultureInfo.InvariantCulture);
					markers[i]["_height"].InnerText = value[i].Height.ToString("R", CultureInfo.InvariantCulture);
				}
			}
		}

		private IEnumerable<XmlElement> Markers()
		{
			return ribbon.SelectNodes("Height/Network-iRibbon-cHeight").Cast<XmlElement>();
		}
	}

	public class HeightPoint
	{
		public double Position { get; set; }
		public double Height { get; set; }
	}
}
