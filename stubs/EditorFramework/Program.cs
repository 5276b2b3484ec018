// Stand-in for the route editor: loads StockPlugins.dll from this folder and calls one plug-in on a
// route or scenario folder, as the editor does.
//   EditorFramework.exe                          lists the plug-ins
//   EditorFramework.exe <PluginCategory> "<plug-in name>" <route or scenario folder> [arguments...]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using EditorFramework.Plugins;
using EditorFramework.Routes;
using EditorFramework.Routes.Scenarios;

namespace EditorFramework
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StockPlugins.dll"));
			var plugins = assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
				.Select(m => new { Method = m, Plugin = m.GetCustomAttribute<PluginAttribute>() })
				.Where(e => e.Plugin != null)
				.ToList();
			if (args.Length < 3)
			{
				foreach (var e in plugins)
					System.Console.WriteLine("{0,-10} {1,-25} {2}", e.Plugin.Category, e.Plugin.Name, e.Plugin.Description);
				if (args.Length > 0)
					System.Console.Error.WriteLine("usage: EditorFramework.exe <PluginCategory> \"<plug-in name>\" <route or scenario folder> [arguments...]");
				return args.Length == 0 ? 0 : 2;
			}

			PluginCategory category;
			var plugin = Enum.TryParse(args[0], true, out category)
				? plugins.FirstOrDefault(e => e.Plugin.Category == category && e.Plugin.Name == args[1]) : null;
			if (plugin == null)
			{
				System.Console.Error.WriteLine("No plug-in {0} \"{1}\".", args[0], args[1]);
				return 2;
			}
			object target;
			if (category == PluginCategory.Scenario)
				target = new Scenario(args[2]);
			else
			{
				var route = new Route(args[2]);
				switch (category)
				{
					case PluginCategory.Route: target = route; break;
					case PluginCategory.RoadTile: target = route.RoadTiles; break;
					case PluginCategory.LoftTile: target = route.LoftTiles; break;
					default: target = route.TrackTiles; break;
				}
			}

			System.Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				Controller.CancelRequested = true;
			};
			Exception error = null;
			var thread = new Thread(() =>
			{
				try
				{
					plugin.Method.Invoke(null, new object[] { target, args.Skip(3).ToArray() });
				}
				catch (TargetInvocationException e)
				{
					error = e.InnerException;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
			{
				System.Console.Error.WriteLine(error);
				return 1;
			}
			return 0;
		}
	}
}
