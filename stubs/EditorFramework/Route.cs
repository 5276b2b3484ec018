// Stand-in for the route editor's API (EditorFramework): a route, <install>/Content/Routes/<route guid>,
// and a scenario of it, <route>/Scenarios/<scenario guid>.
using System;
using System.IO;
using EditorFramework.Assets;
using EditorFramework.Routes.Tiles;

namespace EditorFramework.Routes
{
	public class Route
	{
		public enum ContentFlags
		{
			RouteProperties,
			Tracks,
			Roads,
			Lofts,
			Scenery,
			GlobalScenery,
		}

		public class RouteInfo
		{
			public string Name { get; internal set; }
		}

		private readonly string folder;

		public Route(string folder)
		{
			this.folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
			Asset.InstallPath = Path.GetFullPath(Path.Combine(this.folder, "..", "..", ".."));
			UUID = Guid.Parse(Path.GetFileName(this.folder));
			Info = new RouteInfo { Name = DisplayName(Properties, "/cRouteProperties") };
			TrackTiles = new TrackTilesCollection(Path.Combine(this.folder, "Networks", "Track Tiles"), Path.Combine(this.folder, "Networks", "Tracks.bin"));
			RoadTiles = new RoadTilesCollection(Path.Combine(this.folder, "Networks", "Road Tiles"));
			LoftTiles = new LoftTilesCollection(Path.Combine(this.folder, "Networks", "Loft Tiles"));
			SceneryTiles = new SceneryTilesCollection(Path.Combine(this.folder, "Scenery"));
		}

		public RouteInfo Info { get; private set; }
		public Guid UUID { get; private set; }
		public TrackTilesCollection TrackTiles { get; private set; }
		public RoadTilesCollection RoadTiles { get; private set; }
		public LoftTilesCollection LoftTiles { get; private set; }
		public SceneryTilesCollection SceneryTiles { get; private set; }

		public XmlEditor Properties
		{
			get { return XmlEditor.Create(Path.Combine(folder, "RouteProperties.xml")); }
		}

		public bool Present(ContentFlags flag)
		{
			switch (flag)
			{
				case ContentFlags.RouteProperties:
					return File.Exists(Path.Combine(folder, "RouteProperties.xml"));
				case ContentFlags.Tracks:
					return File.Exists(TrackTiles.TracksPath);
				case ContentFlags.Roads:
					return RoadTiles.Count > 0;
				case ContentFlags.Lofts:
					return LoftTiles.Count > 0;
				case ContentFlags.Scenery:
					return SceneryTiles.Count > 0;
				default:
					return File.Exists(SceneryTiles.GlobalSceneryPath);
			}
		}

		/// <summary>The English display name of a properties file, "" when there is none.</summary>
		internal static string DisplayName(XmlEditor properties, string root)
		{
			var name = properties == null ? null : properties[root + "/DisplayName/Localisation-cUserLocalisedString/English"];
			return name == null ? "" : name.InnerText;
		}
	}
}

namespace EditorFramework.Routes.Scenarios
{
	public class Scenario
	{
		public enum ContentFlags
		{
			ScenarioProperties,
			ScenarioData,
			NetworkProperties,
			ScenarioScenery,
		}

		public class ScenarioInfo
		{
			public string DisplayName { get; internal set; }
		}

		private readonly string folder;

		public Scenario(string folder)
		{
			this.folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
			Asset.InstallPath = Path.GetFullPath(Path.Combine(this.folder, "..", "..", "..", "..", ".."));
			UUID = Guid.Parse(Path.GetFileName(this.folder));
			Info = new ScenarioInfo { DisplayName = Route.DisplayName(Properties, "/cScenarioProperties") };
			SceneryTiles = new SceneryTilesCollection(Path.Combine(this.folder, "Scenery"));
		}

		public ScenarioInfo Info { get; private set; }
		public Guid UUID { get; private set; }
		public SceneryTilesCollection SceneryTiles { get; private set; }

		public XmlEditor Properties
		{
			get { return XmlEditor.Create(Path.Combine(folder, "ScenarioProperties.xml")); }
		}

		public XmlEditor ScenarioData
		{
			get { return XmlEditor.Create(Path.Combine(folder, "Scenario.bin")); }
		}

		public XmlEditor RailNetworkProperties
		{
			get { return XmlEditor.Create(Path.Combine(folder, "NetworkProperties.xml")); }
		}

		public bool Present(ContentFlags flag)
		{
			switch (flag)
			{
				case ContentFlags.ScenarioProperties:
					return File.Exists(Path.Combine(folder, "ScenarioProperties.xml"));
				case ContentFlags.ScenarioData:
					return File.Exists(Path.Combine(folder, "Scenario.bin"));
				case ContentFlags.NetworkProperties:
					return File.Exists(Path.Combine(folder, "NetworkProperties.xml"));
				default:
					return SceneryTiles.Count > 0;
			}
		}
	}
}
