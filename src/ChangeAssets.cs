/*
 * Registers editor plugins that swap one asset reference for another across a route. They cover
 * track blueprints and track rules in the track network document, and road, loft and track-rule
 * references in road and loft tiles. Each plugin hands AssetsReplaceForm.Start two delegates. The
 * first gathers every asset currently referenced into a collection. The second receives a map from
 * found asset to replacement, rewrites matching XML nodes and saves a document only when something
 * changed. Both delegates poll e.Cancel and Controller.CancelRequested and stop early when either
 * is set.
 */
using System;
using System.Collections.Generic;
using EditorFramework;
using EditorFramework.Assets;
using EditorFramework.Plugins;
using EditorFramework.Routes.Tiles;
using EditorFramework.UI;
using StockPlugins.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using System.Windows.Forms;

namespace StockPlugins
{
	public static class ChangeAssets
	{
		/// <summary>
		/// Each path ends at the BlueprintID or TrackRule node itself, so the shared tile delegates
		/// pass every matched node straight to Asset.FromXml and overwrite its inner XML in place.
		/// </summary>
		private const string XPATH_ROAD_ASSETS = "/cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/BlueprintID";
		private const string XPATH_ROAD_RULES  = "/cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule";
		private const string XPATH_LOFT_ASSETS = "/cRecordSet/Record/Network-cRibbonContainerStreamed/Ribbon/Network-cLoftRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/BlueprintID";
		private const string XPATH_LOFT_RULES  = "/cRecordSet/Record/Network-cRibbonContainerStreamed/Ribbon/Network-cLoftRibbon/Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule";

		[System.STAThread, Plugin(PluginCategory.TrackTile, PluginCapabilities.PerformAction, "Replace tracks", "plugin-author", null, "Changes tracks on the route.")]
		public static void ReplaceTracksAssets(TrackTilesCollection tracks, string[] args)
		{
			// The track plugins work on the single document in tracks.Tracks, so they pass true
			// and no tile collection, and write their delegates inline instead of using the
			// per-tile factories below.
			AssetsReplaceForm.Start(
				"cTrackSectionBlueprint",
				"Replace Tracks",
				true,
				null,
				(e, progress, assets) =>
				{
					if (e.Cancel || Controller.CancelRequested)
						return;
					// Each child of the unstreamed Ribbon container is one ribbon; a ribbon whose
					// BlueprintID cannot be read throws inside the try and is simply left out of
					// the collected assets.
					foreach (XmlNode node in tracks.Tracks.Document.SelectSingleNode("/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon").ChildNodes)
					{
						if (e.Cancel || Controller.CancelRequested)
							return;
						try
						{
							assets.Add(Asset.FromXml(node.SelectSingleNode("Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/BlueprintID")));
						}
						catch
						{ }
					}
				},
				(e, progress, assets, tiles) =>
				{
					XmlEditor editor = tracks.Tracks;
					// store stays false unless at least one node is rewritten, so an untouched
					// document is not saved.
					bool store = false;
					if (e.Cancel || Controller.CancelRequested)
						return;
					foreach (XmlNode node in editor.Document.SelectSingleNode("/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon").ChildNodes)
					{
						// Returning here also skips the Save below, so rewrites already made in
						// this document are not written.
						if (e.Cancel || Controller.CancelRequested)
							return;
						try
						{
							var replaceNode = node.SelectSingleNode("Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/BlueprintID");
							if (replaceNode == null)
								continue;
							var asset = Asset.FromXml(replaceNode);
							// Keys are assets found in the route and values their chosen
							// replacements; assets absent from the map stay as they are.
							if (assets.ContainsKey(asset))
							{
								replaceNode.InnerXml = Asset.ToXml(assets[asset]);
								store = true;
							}
						}
						catch
						{

						}
					}
					if (store)
						editor.Save();
				}
			);
		}

		[System.STAThread, Plugin(PluginCategory.TrackTile, PluginCapabilities.PerformAction, "Replace Track Rules", "plugin-author", null, "Replaces track rules of tracks on the route.")]
		public static void ReplaceTracksRulesInTracks(TrackTilesCollection tracks, string[] args)
		{
			AssetsReplaceForm.Start(
				"cTrackRulesBlueprint",
				"Replace Track Rules in Tracks",
				true,
				null,
				(e, progress, assets) =>
				{
					// Unlike the blueprint scan, this selects only Network-cTrackRibbon children
					// and reads each one's TrackRule node.
					foreach (XmlNode node in tracks.Tracks.GetNodes("/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon"))
					{
						if (e.Cancel || Controller.CancelRequested)
							return;
						try
						{
							assets.Add(Asset.FromXml(node.SelectSingleNode("Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule")));
						}
						catch
						{ }
					}
				},
				(e, progress, assets, tiles) =>
				{
					XmlEditor editor = tracks.Tracks;
					bool store = false;
					if (e.Cancel || Controller.CancelRequested)
						return;
					foreach (XmlNode node in editor.GetNodes("/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon"))
					{
						if (e.Cancel || Controller.CancelRequested)
							return;
						try
						{
							var replaceNode = node.SelectSingleNode("Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule");
							if (replaceNode == null)
								continue;
							var asset = Asset.FromXml(replaceNode);
							if (assets.ContainsKey(asset))
							{
								replaceNode.InnerXml = Asset.ToXml(assets[asset]);
								store = true;
							}
						}
						catch
						{

						}
					}
					if (store)
						editor.Save();
				}
			);
		}

		[System.STAThread, Plugin(PluginCategory.RoadTile, PluginCapabilities.PerformAction, "Replace Track Rules", "plugin-author", null, "Replaces track rules of roads on the route.")]
		public static void ReplaceTrackRulesInRoads(RoadTilesCollection roads, string[] args)
		{
			// The road and loft plugins differ only in blueprint type, title, tile collection and
			// the XPath given to the shared factories.
			AssetsReplaceForm.Start(
				"cTrackRulesBlueprint",
				"Replace Track Rules in Roads",
				false,
				roads,
				CreateTilesAssetsEnumerator(roads, XPATH_ROAD_RULES),
				CreateTilesAssetsReplace(XPATH_ROAD_RULES)
			);
		}

		[System.STAThread, Plugin(PluginCategory.LoftTile, PluginCapabilities.PerformAction, "Replace Track Rules", "plugin-author", null, "Replaces track rules of lofts on the route.")]
		public static void ReplaceTrackRulesInLofts(LoftTilesCollection lofts, string[] args)
		{
			AssetsReplaceForm.Start(
				"cTrackRulesBlueprint",
				"Replace Track Rules in Lofts",
				false,
				lofts,
				CreateTilesAssetsEnumerator(lofts, XPATH_LOFT_RULES),
				CreateTilesAssetsReplace(XPATH_LOFT_RULES)
			);
		}

		[System.STAThread, Plugin(PluginCategory.RoadTile, PluginCapabilities.PerformAction, "Replace roads", "plugin-author", null, "Changes roads on the route.")]
		public static void ReplaceRoadsAssets(RoadTilesCollection roads, string[] args)
		{
			AssetsReplaceForm.Start(
				"cRoadSectionBlueprint",
				"Replace Roads",
				false,
				roads,
				CreateTilesAssetsEnumerator(roads, XPATH_ROAD_ASSETS),
				CreateTilesAssetsReplace(XPATH_ROAD_ASSETS)
			);
		}

		[System.STAThread, Plugin(PluginCategory.LoftTile, PluginCapabilities.PerformAction, "Replace lofts", "plugin-author", null, "Changes lofts on the route.")]
		public static void ReplaceLoftsAssets(LoftTilesCollection lofts, string[] args)
		{
			AssetsReplaceForm.Start(
				"",
				"Replace Lofts",
				false,
				lofts,
				CreateTilesAssetsEnumerator(lofts, XPATH_LOFT_ASSETS),
				CreateTilesAssetsReplace(XPATH_LOFT_ASSETS)
			);
		}

		/// <summary>
		/// Builds the gathering delegate for tiled plugins: every tile in the collection is opened
		/// and scanned in parallel, and each node matching xpath becomes an Asset added to the
		/// shared collection.
		/// </summary>
		private static Action<DoWorkEventArgs, Action<int, int>, ICollection<Asset>> CreateTilesAssetsEnumerator(TilesCollection tiles, string xpath)
		{
			return (e, progress, assets) =>
			{
				object sync = new object();
				var total = tiles.Count;
				var current = 0;
				// The loop state ls lets a cancelled iteration call Stop, which keeps further
				// tiles from being started.
				Parallel.ForEach(tiles, (tile, ls) =>
				{
					var editor = XmlEditor.Create(tile.FullPath);
					if (e.Cancel || Controller.CancelRequested)
					{
						ls.Stop();
						return;
					}
					foreach (XmlNode node in editor.GetNodes(xpath))
					{
						if (e.Cancel || Controller.CancelRequested)
						{
							ls.Stop();
							return;
						}
						try
						{
							// assets is shared by all parallel iterations, so every Add is made
							// under the same lock.
							lock (sync)
							{
								assets.Add(Asset.FromXml(node));
							}
						}
						catch
						{ }
					}
					// current is incremented and reported under the lock so counts never repeat;
					// with 4 tiles, progress receives (1,4) through (4,4) in completion order, and
					// a tile left through cancellation reports nothing.
					lock (sync) progress(++current, total);
				});
			};
		}

		/// <summary>
		/// Builds the rewriting delegate: only the tiles passed in are processed in parallel, each
		/// with its own editor and store flag, so each tile is saved independently of the others.
		/// </summary>
		private static Action<DoWorkEventArgs, Action<int, int>, IDictionary<Asset, Asset>, Tile[]> CreateTilesAssetsReplace(string xpath)
		{
			return (e, progress, assets, tiles) =>
			{
				object sync = new object();
				var current = 0;
				Parallel.ForEach(tiles, (tile, ls) =>
				{
					var store = false;
					var editor = XmlEditor.Create(tile.FullPath);
					if (e.Cancel || Controller.CancelRequested)
					{
						ls.Stop();
						return;
					}
					foreach (XmlNode node in editor.GetNodes(xpath))
					{
						if (e.Cancel || Controller.CancelRequested)
						{
							ls.Stop();
							return;
						}
						try
						{
							Asset asset = Asset.FromXml(node);
							if (assets.ContainsKey(asset))
							{
								node.InnerXml = Asset.ToXml(assets[asset]);
								store = true;
							}
						}
						catch
						{

						}
					}
					if (store)
						editor.Save();

					// Progress here counts against tiles.Length, the passed array, rather than the
					// whole collection used when gathering.
					lock (sync) progress(++current, tiles.Length);
				});
			};
		}
	}
}
