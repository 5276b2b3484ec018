// Stand-in for the route editor's API (EditorFramework): the plug-in attribute that the editor looks for.
using System;

namespace EditorFramework.Plugins
{
	public enum PluginCategory
	{
		Route,
		Scenario,
		Tracks,
		TrackTile,
		RoadTile,
		LoftTile,
	}

	public static class PluginCapabilities
	{
		public const uint PerformAction = 0x01000000;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class PluginAttribute : Attribute
	{
		public PluginAttribute(PluginCategory category, uint capabilities, string name, string author, string icon, string description)
		{
			Category = category;
			Name = name;
			Description = description;
		}

		public PluginCategory Category { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
	}
}
