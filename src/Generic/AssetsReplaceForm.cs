using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using EditorFramework.Assets;
using EditorFramework.Routes.Tiles;
using EditorFramework.UI;

namespace StockPlugins.Generic
{
	/// <summary>
	/// Lists the assets that a scan finds and lets the user pick a replacement for each among the
	/// installed blueprints of one class, then runs the replace pass on the tiles the user picks.
	/// </summary>
	public partial class AssetsReplaceForm : Form
	{
		private bool noProgress;
		private TilesCollection tiles;
		private Action<DoWorkEventArgs, Action<int, int>, IDictionary<Asset, Asset>, Tile[]> replace;
		private List<Asset> installed;
		private Dictionary<Asset, Asset> replacements = new Dictionary<Asset, Asset>();

		private AssetsReplaceForm(string blueprintClass, string title, bool noProgress, TilesCollection tiles, IEnumerable<Asset> found,
			Action<DoWorkEventArgs, Action<int, int>, IDictionary<Asset, Asset>, Tile[]> replace)
		{
			InitializeComponent();

			this.Text = title;
			this.noProgress = noProgress;
			this.tiles = tiles;
			this.replace = replace;
			this.installed = Asset.GetInstalled(blueprintClass).ToList();

			foreach (var asset in found)
				listAssets.Items.Add(new ListViewItem(new[] { asset.Path, "" }) { Tag = asset });
			comboReplacement.Items.Add("(keep)");
			foreach (var asset in installed)
				comboReplacement.Items.Add(asset.Path);

			listAssets.SelectedIndexChanged += OnAssetSelected;
			comboReplacement.SelectedIndexChanged += OnReplacementSelected;
			buttonReplace.Click += OnReplaceClick;
		}

		/// <summary>
		/// Scans for the assets in use, then shows the dialog. When noProgress is set the passes
		/// report no progress and the bar only shows that work goes on; when tiles is given the user
		/// picks the tiles to change, else replace gets an empty array.
		/// </summary>
		public static void Start(string blueprintClass, string title, bool noProgress, TilesCollection tiles,
			Action<DoWorkEventArgs, Action<int, int>, ICollection<Asset>> scan,
			Action<DoWorkEventArgs, Action<int, int>, IDictionary<Asset, Asset>, Tile[]> replace)
		{
			var assets = new SortedSet<Asset>();
			if (RunPass(title, "Scanning assets...", noProgress ? 0 : tiles.Count, (e, progress) => scan(e, progress, assets)) != DialogResult.OK)
				return;

			using (var f = new AssetsReplaceForm(blueprintClass, title, noProgress, tiles, assets.Where(e => e != null), replace))
				f.ShowDialog();
		}

		/// <summary>
		/// Runs a pass behind the progress dialog. The passes poll DoWorkEventArgs.Cancel, so while
		/// one runs a request to cancel the worker is handed on to it.
		/// </summary>
		private static DialogResult RunPass(string title, string status, int total, Action<DoWorkEventArgs, Action<int, int>> pass)
		{
			var worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			worker.DoWork += (sender, e) =>
			{
				var task = Task.Run(() => pass(e, (current, count) => worker.ReportProgress(0,
					new ProgressInfo(title, status, string.Format("Tile {0} of {1}", current, count)))));
				while (!task.Wait(50))
				{
					if (worker.CancellationPending)
						e.Cancel = true;
				}
			};
			return ProgressForm.ShowProgress(worker, total);
		}

		private void OnAssetSelected(object sender, EventArgs e)
		{
			comboReplacement.Enabled = listAssets.SelectedItems.Count == 1;
			if (!comboReplacement.Enabled)
				return;

			Asset replacement;
			replacements.TryGetValue((Asset)listAssets.SelectedItems[0].Tag, out replacement);
			comboReplacement.SelectedIndex = installed.IndexOf(replacement) + 1;
		}

		private void OnReplacementSelected(object sender, EventArgs e)
		{
			if (listAssets.SelectedItems.Count != 1)
				return;

			var item = listAssets.SelectedItems[0];
			var replacement = comboReplacement.SelectedIndex > 0 ? installed[comboReplacement.SelectedIndex - 1] : null;
			if (replacement != null)
				replacements[(Asset)item.Tag] = replacement;
			else
				replacements.Remove((Asset)item.Tag);
			item.SubItems[1].Text = replacement != null ? replacement.Path : "";
		}

		private void OnReplaceClick(object sender, EventArgs e)
		{
			var chosen = new Tile[0];
			if (tiles != null)
			{
				chosen = tiles.ToArray();
				if (TilesDialog.ShowDialog(tiles, ref chosen) != DialogResult.OK)
					return;
			}

			var pairs = new Dictionary<Asset, Asset>(replacements);
			RunPass(Text, "Replacing assets...", noProgress ? 0 : chosen.Length, (w, progress) => replace(w, progress, pairs, chosen));
			DialogResult = DialogResult.OK;
		}
	}
}
