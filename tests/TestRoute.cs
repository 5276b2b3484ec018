using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EditorFramework.Assets;
using EditorFramework.Routes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StockPlugins.Tests
{
	/// <summary>
	/// An install folder made for one test, with one route in it: <install>/Content/Routes/<guid>
	/// and <install>/Assets/Test/Pack/..., every .bin holding its XML form.
	/// </summary>
	internal sealed class TestRoute : IDisposable
	{
		public readonly string Install = Path.Combine(Path.GetTempPath(), "stockplugins-" + Guid.NewGuid().ToString("N"));
		public readonly string Folder;

		public TestRoute()
		{
			Folder = Path.Combine(Install, "Content", "Routes", Guid.NewGuid().ToString());
			Write("RouteProperties.xml", N("cRouteProperties/DisplayName/Localisation-cUserLocalisedString/English", "Test route"));
		}

		public Route Route { get { return new Route(Folder); } }

		/// <summary>Writes a file of the route, giving its root element the serz namespace.</summary>
		public string Write(string file, string xml)
		{
			var path = Path.Combine(Folder, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var root = xml.IndexOf('>');
			File.WriteAllText(path, xml.Substring(0, root) + " xmlns:d=\"http://www.kuju.com/TnT/2003/Delta\"" + xml.Substring(root));
			return path;
		}

		public string Read(string file)
		{
			return File.ReadAllText(Path.Combine(Folder, file));
		}

		/// <summary>Installs the blueprint Test\Pack\{id}.xml as a .bin of the given class.</summary>
		public void AddBlueprint(string id, string blueprintClass)
		{
			var path = Path.Combine(Install, "Assets", "Test", "Pack", id + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, N("cBlueprintLoader/Blueprint/" + blueprintClass, ""));
		}

		public void Dispose()
		{
			Directory.Delete(Install, true);
		}

		/// <summary>Nests inner in the elements of a path: N("a/b", "x") is &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;.</summary>
		public static string N(string path, object inner)
		{
			var names = path.Split('/');
			return string.Concat(names.Select(e => "<" + e + ">")) + string.Format(CultureInfo.InvariantCulture, "{0}", inner)
				+ string.Concat(names.Reverse().Select(e => "</" + e + ">"));
		}

		/// <summary>A blueprint reference to Test\Pack\{id}.xml, as the element name holds it.</summary>
		public static string Ref(string name, string id)
		{
			return N(name, Asset.ToXml(id == null ? Asset.Empty : new Asset("Test", "Pack", id + ".xml")));
		}

		public static string Id(int i)
		{
			return new Guid(i, 0, 0, new byte[8]).ToString();
		}

		/// <summary>A curve starting at route coordinates (x, z) with heading angle (radians).</summary>
		public static string Curve(string kind, double x, double z, double angle, double length, string more = "")
		{
			Func<string, double, string> coordinate = (axis, v) => N(axis + "/cFarCoordinate",
				N("RouteCoordinate/cRouteCoordinate/Distance", Math.Floor(v / 1024)) + N("TileCoordinate/cTileCoordinate/Distance", v - Math.Floor(v / 1024) * 1024));
			return N(kind, N("Length", length) + N("StartPos/cFarVector2", coordinate("X", x) + coordinate("Z", z))
				+ N("StartTangent", string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R}", Math.Cos(angle), Math.Sin(angle))) + more);
		}

		/// <summary>
		/// Runs a plug-in and answers its dialogs in turn: each step is handed the newest open window
		/// and says whether it was the one it waits for. A Windows Forms timer ticks inside the modal
		/// loops.
		/// </summary>
		public static void Answer(Action run, params Func<Form, bool>[] steps)
		{
			var done = new System.Collections.Generic.HashSet<Form>();
			int next = 0, unexpected = 0;
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (sender, e) =>
				{
					var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
					if (form == null || !done.Add(form))
						return;
					if (next < steps.Length && steps[next](form))
						next++;
					else if (next == steps.Length && form.Name != "ProgressForm")
					{
						unexpected++;
						form.BeginInvoke(new Action(form.Close));
					}
					else
						done.Remove(form);
				};
				timer.Start();
				run();
			}
			Assert.Equal(steps.Length, next);
			Assert.Equal(0, unexpected);
		}

		/// <summary>A step for the window of that name or caption; it acts once the timer's tick has ended.</summary>
		public static Func<Form, bool> On(string name, Action<Form> act)
		{
			return f =>
			{
				if (f.Name != name && f.Text != name)
					return false;
				f.BeginInvoke(new Action(() => act(f)));
				return true;
			};
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>Captures what the plug-in writes to the editor's console.</summary>
		public static string Output(Action run)
		{
			var old = Console.Out;
			var text = new StringWriter();
			Console.SetOut(text);
			try
			{
				run();
			}
			finally
			{
				Console.SetOut(old);
			}
			return text.ToString();
		}
	}
}
