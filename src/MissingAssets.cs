/*
 * Scans a route's or scenario's XML data for asset references that do not exist and prints a
 * grouped report to the editor console. Each plugin entry point builds fresh result dictionaries
 * keyed by section name. It runs ProcessXml with a fixed list of XPath queries over each content
 * part that is present, then hands both dictionaries to ShowResult. ProcessXml turns every matched
 * node into an Asset and passes it to AddAsset, which keeps only assets that are not found and
 * counts them per section. Whole files are scanned one after another, while tile collections are
 * scanned in parallel, so every write to the result dictionaries goes through a lock on the
 * dictionary instance.
 */
using EditorFramework;
using EditorFramework.Assets;
using EditorFramework.Plugins;
using EditorFramework.Routes;
using EditorFramework.Routes.Scenarios;
using EditorFramework.Routes.Tiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Console = EditorFramework.Console;

namespace StockPlugins
{
    /// <summary>
    /// All results live in locals of one plugin call; the static fields hold only names and query
    /// lists that the code never changes, so repeated runs share no results.
    /// </summary>
    public static class MissingAssets
    {
        private const string RESULT_FORMAT_GENERIC = "  > {0}  --  {1} items in {2} tiles.";
        /// <summary>
        /// These names serve twice: as the section keys of the per-file result dictionary and as
        /// the headings printed in "Missing assets in {0}:".
        /// </summary>
        private const string BIN_RPROPERTIES = "RouteProperties.xml";
        private const string BIN_SPROPERTIES = "ScenarioProperties.xml";
        private const string BIN_NETWORK = "NetworkProperties.xml";
        private const string BIN_GSCENERY = "GlobalScenery.bin";
        private const string BIN_SCENARIO = "Scenario.bin";
        private const string BIN_TRACKS = "Tracks.bin";

        /// <summary>
        /// Section keys for tile-based results; ShowResult prints them after "Missing", giving for
        /// example "Missing roads:".
        /// </summary>
        private const string TILES_ROADS = "roads";
        private const string TILES_LOFTS = "lofts";
        private const string TILES_SCENERY = "scenery";

        /// <summary>
        /// Every node a query below matches is passed to Asset.FromXml; a query that matches
        /// nothing simply contributes no assets.
        /// </summary>
        private static string[] XPATH_RPROPERTIES = new[]
        {
            // SWHeader
            "/cRouteProperties/BlueprintID",
            // Sky
            "/cRouteProperties/Skies/cRouteBlueprint-sSkies/SpringSkyBlueprint",
            "/cRouteProperties/Skies/cRouteBlueprint-sSkies/SummerSkyBlueprint",
            "/cRouteProperties/Skies/cRouteBlueprint-sSkies/AutumnSkyBlueprint",
            "/cRouteProperties/Skies/cRouteBlueprint-sSkies/WinterSkyBlueprint",
            // Weather
            "/cRouteProperties/WeatherBlueprint",
            // Terrain
            "/cRouteProperties/TerrainBlueprint",
            // Atlas
            "/cRouteProperties/MapBlueprint",
        };

        /// <summary>
        /// The leading //BlueprintID[not(@*)] matches a BlueprintID element at any depth that has
        /// no attributes, while the longer absolute paths reach the secondary, electrification and
        /// track rule references by fixed location.
        /// </summary>
        private static string[] XPATH_ROADS = new[]
        {
            // Roads
            "//BlueprintID[not(@*)]",
            // Network-cSectionGenericProperties
            "/cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/SecondaryBlueprintID",
            "/cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/ElectrificationBlueprintID",
            // Network-cTrackNetworkTrackRule
            "/cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule",
        };

        private static string[] XPATH_LOFTS = new[]
        {
            // Lofts
            "//BlueprintID[not(@*)]",
            // Network-cSectionGenericProperties
            "/cRecordSet/Record/Network-cRibbonContainerStreamed/Ribbon/Network-cLoftRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/SecondaryBlueprintID",
            "/cRecordSet/Record/Network-cRibbonContainerStreamed/Ribbon/Network-cLoftRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/ElectrificationBlueprintID",
        };

        private static string[] XPATH_TRACKS = new[]
        {
            // Tracks
            "//BlueprintID[not(@*)]",
            "//ReskinBlueprintID[not(@*)]",
            // Network-cSectionGenericProperties
            "/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/SecondaryBlueprintID",
            "/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon/Properties/Network-cPropertyContainer/Property/Network-cSectionGenericProperties/ElectrificationBlueprintID",
            // Network-cTrackNetworkTrackRule
            "/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon/Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule",
            "/cRecordSet/Record/Network-cTrackNetwork/RibbonContainer/Network-cRibbonContainerUnstreamed/Ribbon/Network-cTrackRibbon/Properties/Network-cPropertyContainer/Property/Network-cTrackNetworkTrackBedRumble/Property/Network-iTrackNetworkTrackBedRumble-cPropertyValue/TrackBedRumble",
        };

        /// <summary>
        /// Shared by the route's scenery tiles, the route's global scenery file and the scenario's
        /// scenery tiles.
        /// </summary>
        private static string[] XPATH_SCENERY = new[]
        {
            // Tiles
            "/cRecordSet/Record/cDynamicEntity/BlueprintID",
            "/cRecordSet/Record/cDynamicEntity/ReskinBlueprintID",
            // Decorators
            "/cRecordSet/Record/cDynamicEntity/Component/cAssetBlockComponent/AssetBP",
            "/cRecordSet/Record/cDynamicEntity/Component/cAssetBlockComponent/AssetBP2",
        };

        private static string[] XPATH_SCENARIO = new[]
        {
            "/cScenarioProperties/WeatherBlueprint",
            "/cScenarioProperties/WeatherExtensionBlueprint",
            "/cScenarioProperties/FrontEndDriverList/sDriverFrontEndDetails/LocoBP",
            "/cScenarioProperties/Gizmo/cOwnedEntity/BlueprintID",
            "/cScenarioProperties/Gizmo/cOwnedEntity/ReskinBlueprintID",
        };

        /// <summary>
        /// Only the vehicles of each consist are read from the scenario data file.
        /// </summary>
        private static string[] XPATH_SCENARIO_BIN = new[]
        {
            // Rolling stock
            "/cRecordSet/Record/cConsist/RailVehicles/cOwnedEntity/BlueprintID",
            "/cRecordSet/Record/cConsist/RailVehicles/cOwnedEntity/ReskinBlueprintID",
        };

        /// <summary>
        /// Read from the scenario's network properties: signal entities with their reskins, and the
        /// blueprints that replace track section properties.
        /// </summary>
        private static string[] XPATH_NETWORK = new[]
        {
            // SignalProperties
            "/cRecordSet/Record/cScenarioNetworkProperties/Property/cScenarioNetworkProperties-cUnlinkedPropertyPair/Property/Network-cTrackMarkerProperty/Entity/cOwnedEntity/BlueprintID",
            // SignalReSkinProperties
            "/cRecordSet/Record/cScenarioNetworkProperties/Property/cScenarioNetworkProperties-cUnlinkedPropertyPair/Property/Network-cTrackMarkerProperty/Entity/cOwnedEntity/ReskinBlueprintID",
            // TrackType decorators
            "/cRecordSet/Record/cScenarioNetworkProperties/SimpleValuePropertyReplacement/cScenarioNetworkProperties-cNetworkRibbonSimplePropertyReplacement/Property/Network-cSectionGenericProperties/BlueprintID",
            "/cRecordSet/Record/cScenarioNetworkProperties/SimpleValuePropertyReplacement/cScenarioNetworkProperties-cNetworkRibbonSimplePropertyReplacement/Property/Network-cSectionGenericProperties/SecondaryBlueprintID",
            "/cRecordSet/Record/cScenarioNetworkProperties/SimpleValuePropertyReplacement/cScenarioNetworkProperties-cNetworkRibbonSimplePropertyReplacement/Property/Network-cSectionGenericProperties/ElectrificationBlueprintID",
            "/cRecordSet/Record/cScenarioNetworkProperties/SimpleValuePropertyReplacement/cScenarioNetworkProperties-cNetworkRibbonSimplePropertyReplacement/Property/Network-cTrackNetworkTrackRule/Property/Network-iTrackNetworkTrackRule-cPropertyValue/TrackRule",
        };


        /// <summary>
        /// Counts how many times one missing asset was met; every call to Add is one matching XML
        /// node, so a reference repeated in one file counts more than once.
        /// </summary>
        private class Entry
        {
            private int count;
            public int Count { get { return count; } }
            public void Add()
            {
                count++;
            }
        }

        /// <summary>
        /// Also remembers which tiles held the asset. The set keeps each tile once, so Count grows
        /// with every node while TilesCount grows only with new tiles: three nodes in two tiles
        /// give Count 3 and TilesCount 2.
        /// </summary>
        private class TileEntry : Entry
        {
            private ICollection<Tile> tiles = new SortedSet<Tile>();
            public int TilesCount { get { return tiles.Count; } }
            public IEnumerable<Tile> Tiles { get { return tiles; } }
            public void Add(Tile tile)
            {
                tiles.Add(tile);
                Add();
            }
        }

        /// <summary>
        /// Maps each missing asset to its counter; the SortedList keeps assets in their sort order,
        /// which is the order ShowResult prints them in.
        /// </summary>
        private class Entries<T> : IEnumerable<KeyValuePair<Asset, T>>
            where T : Entry, new()
        {
            private IDictionary<Asset, T> entries
                = new SortedList<Asset, T>();
            public int Count
            {
                get
                {
                    return entries.Count;
                }
            }
            /// <summary>
            /// Looking up an asset that is not yet present creates and stores a new counter, so
            /// this getter is the only way entries are added and callers never see a missing key.
            /// It has no locking of its own; AddAsset holds a lock while calling it.
            /// </summary>
            public T this[Asset asset]
            {
                get
                {
                    if (entries.ContainsKey(asset))
                        return entries[asset];
                    var entry = new T();
                    entries.Add(asset, entry);
                    return entry;
                }
            }


            public IEnumerator<KeyValuePair<Asset, T>> GetEnumerator()
            {
                return entries.GetEnumerator();
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return entries.GetEnumerator();
            }
        }

        /// <summary>
        /// Pre-creates one empty bucket per section so that entries[section] in AddAsset finds it;
        /// a section not passed here would make that lookup throw. Keys compare case-insensitively,
        /// and a duplicate name would make ToDictionary throw.
        /// </summary>
        private static IDictionary<string, Entries<Entry>> CreateDictionaryForFiles(params string[] items)
        {
            return items.ToDictionary(e => e,
                e => new Entries<Entry>(),
                StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Same as CreateDictionaryForFiles, but each bucket also records tiles per asset.
        /// </summary>
        private static IDictionary<string, Entries<TileEntry>> CreateDictionaryForTiles(params string[] items)
        {
            return items.ToDictionary(e => e,
                e => new Entries<TileEntry>(),
                StringComparer.InvariantCultureIgnoreCase);
        }


        /// <summary>
        /// Registered as a route action; args is not read.
        /// </summary>
        [Plugin(PluginCategory.Route, PluginCapabilities.PerformAction, "List Missing Assets", "plugin-author", null, "Checks a route for the missing assets.")]
        public static void ListMissingAssetsInRoute(Route route, string[] args)
        {
            // Route-level files and tile groups get separate dictionaries because tile results
            // carry tile counts in the report.
            var items = CreateDictionaryForFiles(BIN_RPROPERTIES, BIN_GSCENERY, BIN_TRACKS);
            var tile_items = CreateDictionaryForTiles(TILES_ROADS, TILES_LOFTS, TILES_SCENERY);
            // Only the route scan reports its duration, measured from here to the end of the last
            // ProcessXml call.
            var start = DateTime.Now;
            Console.LeaveVisible = 60;
            Console.WriteLine(string.Format("List of missing assets for the route \"{0}\", UUID: {1:D}", route.Info.Name, route.UUID));
            // Each part is scanned only when the route reports it present; for single files,
            // ProcessXml also returns at once when the editor is null.
            if (route.Present(Route.ContentFlags.RouteProperties))
            {
                ProcessXml(BIN_RPROPERTIES, BIN_RPROPERTIES, items, route.Properties, XPATH_RPROPERTIES);
            }
            if (route.Present(Route.ContentFlags.Tracks))
            {
                ProcessXml(BIN_TRACKS, BIN_TRACKS, items, route.TrackTiles.Tracks, XPATH_TRACKS);
            }
            if (route.Present(Route.ContentFlags.Roads))
            {
                // The prompt is used only in the progress line ("Scanning road tiles ..."), while
                // the section picks the result bucket.
                ProcessXml("road", TILES_ROADS, tile_items, route.RoadTiles, XPATH_ROADS);
            }
            if (route.Present(Route.ContentFlags.Lofts))
            {
                ProcessXml("loft", TILES_LOFTS, tile_items, route.LoftTiles, XPATH_LOFTS);
            }
            if (route.Present(Route.ContentFlags.Scenery))
            {
                ProcessXml(TILES_SCENERY, TILES_SCENERY, tile_items, route.SceneryTiles, XPATH_SCENERY);
            }
            if (route.Present(Route.ContentFlags.GlobalScenery))
            {
                // Global scenery is a single file read with the scenery queries and collected per
                // file, so its report lists paths without tile counts.
                ProcessXml(BIN_GSCENERY, BIN_GSCENERY, items, route.SceneryTiles.GlobalScenery, XPATH_SCENERY);
            }
            Console.WriteLine("Scan complete in {0} seconds.", (int)Math.Round((DateTime.Now - start).TotalSeconds));
            ShowResult(items, tile_items);
        }




        /// <summary>
        /// Same flow as the route action but over the scenario's own files; no timing is printed.
        /// </summary>
        [Plugin(PluginCategory.Scenario, PluginCapabilities.PerformAction, "List Missing Assets", "plugin-author", null, "Checks a scenario for the missing assets.")]
        public static void ListMissingAssetsInScenario(Scenario scenario, string[] args)
        {
            var items = CreateDictionaryForFiles(BIN_SPROPERTIES, BIN_SCENARIO, BIN_NETWORK);
            // Scenario scenery tiles are pooled under the "scenery" section; it is the only tile
            // key created here, so no other section can be passed for tiles.
            var tile_items = CreateDictionaryForTiles(TILES_SCENERY);
            Console.LeaveVisible = 60;
            Console.WriteLine(string.Format("List of missing assets for the scenario \"{0}\", UUID: {1:D}", scenario.Info.DisplayName, scenario.UUID));

            if (scenario.Present(Scenario.ContentFlags.ScenarioProperties))
            {
                ProcessXml(BIN_SPROPERTIES, BIN_SPROPERTIES, items, scenario.Properties, XPATH_SCENARIO);
            }
            if (scenario.Present(Scenario.ContentFlags.ScenarioData))
            {
                ProcessXml(BIN_SCENARIO, BIN_SCENARIO, items, scenario.ScenarioData, XPATH_SCENARIO_BIN);
            }
            if (scenario.Present(Scenario.ContentFlags.NetworkProperties))
            {
                ProcessXml(BIN_NETWORK, BIN_NETWORK, items, scenario.RailNetworkProperties, XPATH_NETWORK);
            }
            if (scenario.Present(Scenario.ContentFlags.ScenarioScenery))
            {
                // The prompt here only affects the progress message; results go to the "scenery"
                // bucket.
                ProcessXml(BIN_GSCENERY, TILES_SCENERY, tile_items, scenario.SceneryTiles, XPATH_SCENERY);
            }
            ShowResult(items, tile_items);
        }


        private static void ShowResult(IDictionary<string, Entries<Entry>> items, IDictionary<string, Entries<TileEntry>> tile_items)
        {
            // The total counts distinct missing assets per section, not occurrences: an asset
            // missing in two sections adds 2, and one met five times in one section adds 1.
            var missing_assets = items.Values.Sum(e => e.Count) + tile_items.Values.Sum(e => e.Count);

            // With nothing missing only the success line is printed and no section headings
            // appear.
            if (missing_assets == 0)
            {
                Console.SetColor(0x008000);
                Console.WriteLine("No missing assets found.");
                return;
            }
            else
            {
                Console.SetColor(0xB00000);
                Console.WriteLine("{0} missing assets found:", missing_assets);
                Console.SetColor(0);
                // Sections with no missing assets are skipped, so only sections with results get a
                // heading and a trailing blank line.
                foreach (var i in items)
                {
                    if (i.Value.Count == 0) continue;
                    Console.WriteLine("Missing assets in {0}:", i.Key);
                    foreach (var entry in i.Value)
                    {
                        Console.WriteLine("  > " + entry.Key.Path);
                    }
                    Console.WriteLine();
                }
                foreach (var i in tile_items)
                {
                    if (i.Value.Count == 0) continue;
                    Console.WriteLine("Missing {0}:", i.Key);
                    foreach (var entry in i.Value)
                    {
                        // For example, an asset met three times across two tiles prints "<path> --
                        // 3 items in 2 tiles".
                        Console.WriteLine("  > {0} -- {1} items in {2} tiles", entry.Key.Path, entry.Value.Count, entry.Value.TilesCount);
                    }
                    Console.WriteLine();
                }
            }
        }


        /// <summary>
        /// Scans one whole XML file sequentially. Every query runs in order, and every node it
        /// returns becomes an asset passed to AddAsset without a tile. Unlike the tile version, an
        /// exception from a query or from Asset.FromXml is not caught here, so it leaves the plugin
        /// call before ShowResult runs.
        /// </summary>
        private static void ProcessXml(string prompt, string section, IDictionary<string, Entries<Entry>> entries, XmlEditor xml, string[] xpath)
        {
            if (xml == null) return;
            Console.WriteLine("Scanning {0} ...", prompt);
            foreach (var path in xpath)
            {
                foreach (System.Xml.XmlNode node in xml.GetNodes(path))
                {
                    AddAsset(section, entries, Asset.FromXml(node));
                }
            }
        }

        /// <summary>
        /// Scans tiles in parallel; each worker opens its tile with Edit and runs every query over
        /// it. Results from all workers meet in the shared dictionary through AddAsset's lock, and
        /// because the SortedList keeps assets sorted, the listed order does not depend on which
        /// worker finished first.
        /// </summary>
        private static void ProcessXml(string prompt, string section,
            IDictionary<string, Entries<TileEntry>> entries,
            IEnumerable<Tile> tiles, string[] xpath)
        {
            Console.WriteLine("Scanning {0} tiles ...", prompt);
            Parallel.ForEach(tiles, (Tile e, ParallelLoopState state) =>
            {
                // Stop keeps new tiles from being started once cancellation is requested; the tile
                // already taken by this worker is still scanned to the end.
                if (Controller.CancelRequested)
                {
                    state.Stop();
                }
                // A tile whose Edit yields null is skipped without a message.
                var xml = e.Edit();
                if (xml == null) return;
                foreach (var path in xpath)
                {
                    // An exception here ends only the current path for this tile and is reported.
                    // Nodes already added from that path stay counted, and the next path still runs.
                    try
                    {
                        foreach (System.Xml.XmlNode node in xml.GetNodes(path))
                        {
                            AddAsset(section, entries, Asset.FromXml(node), e);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error scanning tile {0}: {1}", e.Name, ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Records an asset only when it is non-null, not Asset.Empty and not present (Exists is
        /// false); anything else is dropped silently.
        /// </summary>
        private static void AddAsset(string section, IDictionary<string, Entries<Entry>> entries, Asset asset)
        {
            if (asset == null) return;
            if (asset == Asset.Empty) return;
            if (asset.Exists) return;
            // The lock is taken on the dictionary passed in, which is the same object for every
            // caller within one scan, so concurrent tile workers cannot interleave the
            // lookup-or-create in the Entries indexer.
            lock (entries)
            {
                entries[section][asset].Add();
            }
        }

        /// <summary>
        /// Tile variant: same filtering and locking, but the tile is recorded too, so the report
        /// can show how many distinct tiles refer to the asset.
        /// </summary>
        private static void AddAsset(string section, IDictionary<string, Entries<TileEntry>> entries, Asset asset, Tile tile)
        {
            if (asset == null) return;
            if (asset == Asset.Empty) return;
            if (asset.Exists) return;
            lock (entries)
            {
                entries[section][asset].Add(tile);
            }
        }
    }
}
