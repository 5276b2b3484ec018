/*
 * Pairs an export format's identifier, file extension and save-dialog filter with a factory that
 * CreateRenderer calls to make the renderer.
 */
using System;

namespace StockPlugins.Routes.CreateMapImage
{
	internal class MapRendererInfo
	{
		private string id, extension, filter;
		private Func<MapRenderer> factory;

		public MapRendererInfo(string id, string extension, string filter, Func<MapRenderer> factory)
		{
			this.id = id;
			this.extension = extension;
			this.filter = filter;
			this.factory = factory;
		}

		public string ID { get { return this.id; } }
		public string DefaultExtension { get { return this.extension; } }
		public string Filter { get { return this.filter; } }

		public MapRenderer CreateRenderer()
		{
			return this.factory();
		}
	}
}
