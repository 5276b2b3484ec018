/*
 * Sets the end heights of track ribbons that meet at a junction to one shared value, chosen by the
 * first argument (lower, upper, middle or average). After the user picks tiles, each node with two
 * or more connections becomes a list of ribbon IDs, each flagged with which end touches the node.
 * GetEdgeIndex finds that end's height point, and CalculateHeight merges those points into the
 * shared value. The editor saves only if a marker changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EditorFramework;
using EditorFramework.Plugins;
using EditorFramework.Routes.Model;
using EditorFramework.Routes.Tiles;
using EditorFramework.UI;
using Console = EditorFramework.Console;

namespace StockPlugins {
	public static class FixNodeHeight {

		[Plugin(PluginCategory.Tracks, PluginCapabilities.PerformAction, "Fix Height of Junctions", "plugin-author", null, "Aligns origin height markers in nodes to the same level.")]
		public static void FixNodeHeightInTracks(TrackTilesCollection tracks, string[] args) {
			// Matching ignores case, and an unrecognised argument leaves the Lower default.
			AlignMethod method = AlignMethod.Lower;
			if (args.Length > 0) {
				switch (args[0].ToLower()) {
					case "lower":
						method = AlignMethod.Lower;
						break;
					case "upper":
						method = AlignMethod.Upper;
						break;
					case "middle":
						method = AlignMethod.Middle;
						break;
					case "average":
						method = AlignMethod.Average;
						break;
				}
			}

			var tilesCollection = tracks.ToArray<Tile>();
			//Let user select tiles of interest
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			// The dialog replaces tilesCollection with the user's selection; any result other than
			// OK exits before an editor is created.
			if (TilesDialog.ShowDialog(tracks, ref tilesCollection) != System.Windows.Forms.DialogResult.OK) {
				return;
			}

			TracksEditor editor = tracks.CreateEditor();

			Console.LeaveVisible = 20;
			Console.WriteLine("Scanning nodes...");
			// An End of 0 marks the ribbon's start, which GetEdgeIndex maps to its lowest-position
			// height point.
			List<List<Tuple<Guid, bool>>> nodes = editor.Nodes
				.Where(e => e.Connections.Count > 1)
				.Select(e => e.Connections.Select(t => new Tuple<Guid, bool>(t.ID, t.End == 0)).ToList())
				.ToList();
			Console.WriteLine("{0} available nodes found.", nodes.Count);

			var ribbons = new SortedDictionary<Guid, TrackRibbon>(editor.Ribbons.ToDictionary(e => e.RibbonID, e => e.Ribbon));
			Console.WriteLine("Aligning height markers...");
			int total = 0;
			foreach (var list in nodes) {
				// A cancel here returns before Save is reached.
				if (Controller.CancelRequested) {
					return;
				}

				// A connection whose ID has no ribbon is dropped; if one ID appears twice in a
				// node, First supplies the end flag.
				var items = ribbons.Where(e => list.Exists(t => t.Item1 == e.Key))
					.Select(e => new Tuple<TrackRibbon, bool>(e.Value, list.First(t => t.Item1 == e.Key).Item2))
					.ToArray();
				// Only the first matched ribbon's route tile is checked against the selection.
				if (items.Length > 0 && tilesCollection.FirstOrDefault(e => e.X == items[0].Item1.RouteX && e.Z == items[0].Item1.RouteZ) != null) {
					double allValue = CalculateHeight(items.Select(e => e.Item1.Height[GetEdgeIndex(e.Item1.Height, e.Item2)]), method);

					foreach (var item in items) {
						var points = item.Item1.Height;
						int index = GetEdgeIndex(points, item.Item2);

						// The 0.01 tolerance keeps markers that are already aligned out of the
						// count.
						if (Math.Abs(points[index].Height - allValue) > 0.01) {
							points[index].Height = allValue;
							item.Item1.Height = points;
							total++;
						}
					}
				}
			}

			Console.WriteLine("{0} markers aligned.", total);

			if (total > 0) {
				editor.Save();
			}
		}

		/// <summary>
		/// Ties keep the earlier index, and an empty array yields 0. For positions {5, 0, 10},
		/// begin gives 1 and end gives 2.
		/// </summary>
		private static int GetEdgeIndex(HeightPoint[] points, bool begin) {
			int index = 0;
			if (begin) {
				for (int i = 1; i < points.Length; i++) {
					if (points[i].Position < points[index].Position) {
						index = i;
					}
				}
			} else {
				for (int i = 1; i < points.Length; i++) {
					if (points[i].Position > points[index].Position) {
						index = i;
					}
				}
			}

			return index;
		}

		/// <summary>
		/// For heights 2, 4 and 9: Lower gives 2, Upper 9, Middle 5.5, Average 5.
		/// </summary>
		private static double CalculateHeight(IEnumerable<HeightPoint> values, AlignMethod method) {
			switch (method) {
				case AlignMethod.Lower:
					return values.Min(e => e.Height);

				case AlignMethod.Upper:
					return values.Max(e => e.Height);

				case AlignMethod.Middle:
					return (values.Max(e => e.Height) + values.Min(e => e.Height)) / 2;

				case AlignMethod.Average:
					return values.Sum(e => e.Height) / values.Count();
			}

			throw new ArgumentException();
		}

		private enum AlignMethod {
			Lower,
			Upper,
			Middle,
			Average,
		}
	}
}
