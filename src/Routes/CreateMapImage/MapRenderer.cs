using EditorFramework.Routes;
using EditorFramework.Routes.Tiles;
using System;
using System.Globalization;
using System.Xml;
using drw = System.Drawing; // RectangleF, Color

namespace StockPlugins.Routes.CreateMapImage
{
	internal abstract class MapRenderer
	{
		protected static CultureInfo IC = CultureInfo.InvariantCulture;

		public abstract void Initialize(drw.RectangleF area, float scale, string filename);
		public abstract MapTileRenderer BeginTile(Tile tile, drw.Color color);
		public abstract void EndTile(MapTileRenderer tileRenderer);
		public abstract void Finish(bool save);

		public abstract class MapTileRenderer
		{
			private const string CURVATURE = "Curvature";
			private const string LENGTH = "Length";
			private const string ROUTEX = "StartPos/cFarVector2/X/cFarCoordinate/RouteCoordinate/cRouteCoordinate/Distance";
			private const string ROUTEZ = "StartPos/cFarVector2/Z/cFarCoordinate/RouteCoordinate/cRouteCoordinate/Distance";
			private const string TILEX = "StartPos/cFarVector2/X/cFarCoordinate/TileCoordinate/cTileCoordinate/Distance";
			private const string TILEZ = "StartPos/cFarVector2/Z/cFarCoordinate/TileCoordinate/cTileCoordinate/Distance";
			private const string TANGENT = "StartTangent";
			private const string SIGN = "CurveSign";

			public abstract void RenderRibbon(XmlNode container);

			public Tile Tile { get; private set; }
			public drw.Color Color { get; private set; }

			protected MapTileRenderer(Tile tile, drw.Color color)
			{
				this.Tile = tile;
				this.Color = color;
			}

			/// <summary>
			/// World coordinate is the route tile index times 1024 plus the offset within the tile.
			/// </summary>
			protected static double StartX(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(ROUTEX).InnerText, IC) * 1024 +
					double.Parse(node.SelectSingleNode(TILEX).InnerText, IC);
			}
			protected static double StartZ(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(ROUTEZ).InnerText, IC) * 1024 +
					double.Parse(node.SelectSingleNode(TILEZ).InnerText, IC);
			}
			protected static double Length(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(LENGTH).InnerText, IC);
			}
			protected static double Curvature(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(CURVATURE).InnerText, IC);
			}
			/// <summary>
			/// Curvature is the inverse of radius; zero curvature gives an infinite radius.
			/// </summary>
			protected static double Radius(XmlNode node)
			{
				return 1 / double.Parse(node.SelectSingleNode(CURVATURE).InnerText, IC);
			}
			protected static double Direction(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(SIGN).InnerText, IC);
			}
			/// <summary>
			/// The tangent appears either as space-separated text "cos sin" or as two child
			/// elements; both forms are accepted.
			/// </summary>
			protected static double Cos(XmlNode node)
			{
				if (node[TANGENT].FirstChild.NodeType != XmlNodeType.Element)
					return double.Parse(node[TANGENT].InnerText.Split(' ')[0], IC);
				else
					return double.Parse(node[TANGENT].ChildNodes[0].InnerText, IC);
			}
			protected static double Sin(XmlNode node)
			{
				if (node[TANGENT].FirstChild.NodeType != XmlNodeType.Element)
					return double.Parse(node[TANGENT].InnerText.Split(' ')[1], IC);
				else
					return double.Parse(node[TANGENT].ChildNodes[1].InnerText, IC);
			}
		}
	}
}
