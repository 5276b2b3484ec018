// Stand-in for the route editor's API (EditorFramework): the tile files of a route, one folder of
// them per kind, each file named after its tile, such as +000001-000002.bin for X = 1, Z = -2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EditorFramework.Routes.Model;

namespace EditorFramework.Routes.Tiles
{
	public class Tile : IComparable<Tile>
	{
		internal Tile(string fullPath)
		{
			FullPath = fullPath;
			Name = Path.GetFileName(fullPath);
			X = short.Parse(Name.Substring(0, 7), CultureInfo.InvariantCulture);
			Z = short.Parse(Name.Substring(7, 7), CultureInfo.InvariantCulture);
		}

		public string Name { get; private set; }
		public string FullPath { get; private set; }
		public short X { get; private set; }
		public short Z { get; private set; }

		public XmlEditor Edit()
		{
			return XmlEditor.Create(FullPath);
		}

		public int CompareTo(Tile other)
		{
			return string.CompareOrdinal(FullPath, other.FullPath);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public abstract class TilesCollection : IEnumerable<Tile>
	{
		private readonly List<Tile> tiles;

		protected TilesCollection(string folder)
		{
			tiles = (Directory.Exists(folder) ? Directory.GetFiles(folder, "*.bin") : new string[0])
				.Where(e => System.Text.RegularExpressions.Regex.IsMatch(Path.GetFileName(e), @"^[+-]\d{6}[+-]\d{6}\.bin$"))
				.Select(e => new Tile(e)).OrderBy(e => e).ToList();
		}

		public int Count
		{
			get { return tiles.Count; }
		}

		public int LeftEdge { get { return tiles.Select(e => (int)e.X).DefaultIfEmpty().Min(); } }
		public int RightEdge { get { return tiles.Select(e => (int)e.X).DefaultIfEmpty().Max(); } }
		public int BottomEdge { get { return tiles.Select(e => (int)e.Z).DefaultIfEmpty().Min(); } }
		public int TopEdge { get { return tiles.Select(e => (int)e.Z).DefaultIfEmpty().Max(); } }

		public IEnumerator<Tile> GetEnumerator()
		{
			return tiles.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return tiles.GetEnumerator();
		}
	}

	/// <summary>Networks/Track Tiles, which hold the curves of the track ribbons, and Networks/Tracks.bin, which holds the ribbons and nodes.</summary>
	public class TrackTilesCollection : TilesCollection
	{
		internal TrackTilesCollection(string folder, string tracksPath) : base(folder)
		{
			TracksPath = tracksPath;
		}

		internal string TracksPath { get; private set; }

		public XmlEditor Tracks
		{
			get { return XmlEditor.Create(TracksPath); }
		}

		public TracksEditor CreateEditor()
		{
			return new TracksEditor(Tracks, this);
		}
	}

	public class RoadTilesCollection : TilesCollection
	{
		internal RoadTilesCollection(string folder) : base(folder) { }
	}

	public class LoftTilesCollection : TilesCollection
	{
		internal LoftTilesCollection(string folder) : base(folder) { }
	}

	/// <summary>Scenery tiles, and the GlobalScenery.bin beside them.</summary>
	public class SceneryTilesCollection : TilesCollection
	{
		internal SceneryTilesCollection(string folder) : base(folder)
		{
			GlobalSceneryPath = Path.Combine(folder, "GlobalScenery.bin");
		}

		internal string GlobalSceneryPath { get; private set; }

		public XmlEditor GlobalScenery
		{
			get { return XmlEditor.Create(GlobalSceneryPath); }
		}
	}
}
