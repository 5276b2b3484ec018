/*
 * Runs the map export as a route plugin: it asks which layers to draw with what colours and scale,
 * asks for a target file, picks the renderer by extension, sizes the area from the layers' tile
 * edges and renders on a background worker behind a progress dialog. Layers go one after another,
 * while each layer's tiles are rendered in parallel and merged into the shared renderer under a
 * lock. The image is saved only when the progress dialog returns OK.
 */
using EditorFramework;
using EditorFramework.Plugins;
using EditorFramework.Routes;
using EditorFramework.Routes.Tiles;
using StockPlugins.Generic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using d = System.Drawing; // Graphics, Pen, Color, RectangleF

namespace StockPlugins.Routes.CreateMapImage
{
	public static class MapImageCreator
	{
		private const string XPATH_TRACKS = "/cRecordSet/Record/Network-cNetworkRibbonUnstreamed-cCurveContainerUnstreamed/Curve";
		private const string XPATH_ROADS = "/cRecordSet/Record/Network-cRoadRibbonContainer/Ribbon/Network-cRoadRibbon/Curves/Network-cNetworkRibbonStreamed-cCurveContainerStreamed/Curve";
		private const string XPATH_LOFTS = "/cRecordSet/Record/Network-cRibbonContainerStreamed/Ribbon/Network-cLoftRibbon/Curves/Network-cNetworkRibbonStreamed-cCurveContainerStreamed/Curve";

		private class RenderEntity
		{
			public RenderEntity(TilesCollection tiles, string xpath, d.Color color, string name)
			{
				this.Tiles = tiles;
				this.XPath = xpath;
				this.Color = color;
				this.Name = name;
			}

			public TilesCollection Tiles { get; private set; }
			public string XPath { get; private set; }
			public d.Color Color { get; private set; }
			public string Name { get; private set; }
		}

		private class BackgroundRenderer : BackgroundWorker
		{
			private MapRenderer renderer;
			private IEnumerable<RenderEntity> entities;

			public BackgroundRenderer(MapRenderer renderer, IEnumerable<RenderEntity> entities)
			{
				this.renderer = renderer;
				this.entities = entities;
				this.WorkerReportsProgress = true;
				this.WorkerSupportsCancellation = true;
			}

			protected override void OnDoWork(DoWorkEventArgs e)
			{
				// Layers run in list order (lofts, roads, then tracks), and each Parallel.ForEach
				// finishes before the next layer starts, so later layers are drawn over earlier
				// ones.
				foreach (var item in entities)
				{
					if (CancellationPending)
						break;
					if (Controller.CancelRequested)
						return;

					Parallel.ForEach(item.Tiles, (tile, state) =>
					{
						if (CheckCancellation(state))
							return;

						this.ProcessTile(item, tile, state);
					});
				}
			}

			private void ProcessTile(RenderEntity layer, Tile tile, ParallelLoopState state)
			{
				this.ReportProgress(0, new ProgressInfo("Generating map image...",
					string.Format("Rendering {0}...", layer.Name),
					"Processing tile: " + tile.Name));

				var t = renderer.BeginTile(tile, layer.Color);

				try
				{
					// Reading and parsing happen outside the lock, so only the merge below is
					// serialized; a cancellation return here also skips EndTile, dropping that
					// tile's partial output.
					foreach (XmlNode node in tile.Edit().GetNodes(layer.XPath))
					{
						if (CheckCancellation(state))
							return;

						t.RenderRibbon(node);
					}
				}
				catch (Exception ex)
				{
					// A tile that can't be read fails the export, so no incomplete image is saved.
					throw new InvalidDataException("Tile " + tile.Name + ": " + ex.Message, ex);
				}

				// EndTile writes to the shared Graphics or XML writer, which parallel tile threads
				// must not touch at the same time.
				lock (this)
				{
					renderer.EndTile(t);
				}
			}

			/// <summary>
			/// Stop keeps new tiles from starting after either the worker's own cancellation or the
			/// host's; tiles already running return at their next check.
			/// </summary>
			private bool CheckCancellation(ParallelLoopState state)
			{
				if (CancellationPending || Controller.CancelRequested)
				{
					state.Stop();
					return true;
				}
				return false;
			}
		}

		private static MapRendererInfo[] renderers = new MapRendererInfo[] {
			new MapRendererInfo("emf", ".emf", "Enhanced Metafile Format|*.emf", () => new EmfRenderer()),
			new MapRendererInfo("svg", ".svg", "Scalable Vector Graphics|*.svg", () => new SvgRenderer())
		};

		[STAThread]
		[Plugin(PluginCategory.Route, PluginCapabilities.PerformAction, "Create Route Map Image", "mapmaker", null,
			"Creates route image in EMF or SVG format. Image contains tracks, roads and lofts.")]
		public static void CreateMapImage(Route route, string[] args)
		{
			if (args.Length != 0) return;

			var entities = new List<RenderEntity>();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			float scale;
			// The form is told which content the route has; only the layers it marks as used
			// become entities.
			using (var f = new SelectionForm(route.Present(Route.ContentFlags.Tracks),
				route.Present(Route.ContentFlags.Roads), route.Present(Route.ContentFlags.Lofts)))
			{
				if (f.ShowDialog() != DialogResult.OK)
					return;

				if (f.UseLofts)
					entities.Add(new RenderEntity(route.LoftTiles, XPATH_LOFTS, f.ColorLofts, "lofts"));
				if (f.UseRoads)
					entities.Add(new RenderEntity(route.RoadTiles, XPATH_ROADS, f.ColorRoads, "roads"));
				if (f.UseTracks)
					entities.Add(new RenderEntity(route.TrackTiles, XPATH_TRACKS, f.ColorTracks, "tracks"));

				scale = f.ScaleFactor;
			}

			string filename;
			using (var f = new SaveFileDialog())
			{
				f.Filter = string.Join("|", renderers.Select((t) => t.Filter));
				f.DefaultExt = renderers[0].DefaultExtension;
				if (f.ShowDialog() != DialogResult.OK)
					return;

				filename = f.FileName;
			}

			// The match against DefaultExtension is a case-sensitive string comparison, and an
			// unmatched extension ends the command without output.
			var mri = renderers.FirstOrDefault((t) => t.DefaultExtension == Path.GetExtension(filename));
			if (mri == null)
				return;

			var renderer = mri.CreateRenderer();

			renderer.Initialize(MeasureArea(entities), scale, filename);
			// Finish runs whatever the dialog result, so the renderer's resources are released;
			// only OK saves the file. The summed tile count goes to the progress dialog.
			renderer.Finish(ProgressForm.ShowProgress(new BackgroundRenderer(renderer, entities),
				entities.Sum((e) => e.Tiles.Count)) == DialogResult.OK);
		}

		private static void CalcArea(TilesCollection tiles,
			ref int minX, ref int minZ, ref int maxX, ref int maxZ)
		{
			// A null collection leaves the bounds unchanged.
			if (tiles == null)
				return;

			minX = Math.Min(minX, tiles.LeftEdge);
			maxX = Math.Max(maxX, tiles.RightEdge);
			minZ = Math.Min(minZ, tiles.BottomEdge);
			maxZ = Math.Max(maxZ, tiles.TopEdge);
		}
		private static d.RectangleF MeasureArea(IEnumerable<RenderEntity> entities)
		{
			var minX = int.MaxValue; var maxX = int.MinValue;
			var minZ = int.MaxValue; var maxZ = int.MinValue;

			foreach (var e in entities)
				CalcArea(e.Tiles, ref minX, ref minZ, ref maxX, ref maxZ);

			// Edges are treated as inclusive tile indices of 1024 units, with one extra tile on
			// each side: edges 0 to 2 give X from -1024 with width 5120, covering tiles -1 to 3.
			return new d.RectangleF((minX - 1) * 1024f, (minZ - 1) * 1024f,
				(maxX - minX + 3) * 1024f, (maxZ - minZ + 3) * 1024f);
		}
	}
}
