// Stand-in for the route editor's API (EditorFramework): the editor's tile picker, here a plain
// dialog that lists the tiles with check boxes.
using System.Linq;
using System.Windows.Forms;
using EditorFramework.Routes.Tiles;

namespace EditorFramework.UI
{
	public static class TilesDialog
	{
		/// <summary>Checks the tiles in selected; OK hands back the checked ones, Cancel leaves selected as it was.</summary>
		public static DialogResult ShowDialog(TilesCollection tiles, ref Tile[] selected)
		{
			using (var form = new Form { Text = "Select tiles", Width = 320, Height = 400, StartPosition = FormStartPosition.CenterScreen })
			{
				var list = new CheckedListBox { Name = "listTiles", Dock = DockStyle.Fill, CheckOnClick = true };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
				var chosen = selected;
				foreach (var tile in tiles)
					list.Items.Add(tile, chosen.Any(e => e.CompareTo(tile) == 0));
				form.Controls.AddRange(new Control[] { list, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				var result = form.ShowDialog();
				if (result == DialogResult.OK)
					selected = list.CheckedItems.Cast<Tile>().ToArray();
				return result;
			}
		}
	}
}
