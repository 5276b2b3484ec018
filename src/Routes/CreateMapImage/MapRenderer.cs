/*
 * Defines the renderer contract the export drives and the XML reading both output formats share. A
 * MapRenderer gets Initialize once, a BeginTile/EndTile pair per tile, then Finish once. BeginTile
 * returns a MapTileRenderer that receives each ribbon node through RenderRibbon and builds its
 * output privately. Its static helpers parse curve fields with the invariant culture and split
 * easements into straight steps.
 */
using EditorFramework.Routes;
using EditorFramework.Routes.Tiles;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using drw = System.Drawing; // RectangleF, Color

namespace StockPlugins.Routes.CreateMapImage
{
	internal abstract class MapRenderer
	{
		/// <summary>
		/// Invariant culture keeps the decimal point a period, both in the parsed curve XML and in
		/// the numbers written to SVG.
		/// </summary>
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
			private const string SHARPNESS = "Sharpness";
			private const string OFFSET = "L0";
			private const string TRAVERSAL = "TraversalSign";
			private const int EASEMENT_STEPS = 16;

			public abstract void RenderRibbon(XmlNode container);

			public Tile Tile { get; private set; }
			public drw.Color Color { get; private set; }

			protected MapTileRenderer(Tile tile, drw.Color color)
			{
				this.Tile = tile;
				this.Color = color;
			}

			protected static double StartX(XmlNode node)
			{
				// The absolute position is the route coordinate in whole tiles of 1024 units plus
				// the offset within the tile: route 3 and tile 100.5 give 3172.5.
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
			protected static double Radius(XmlNode node)
			{
				// Zero curvature gives an infinite radius under double division rather than an
				// exception.
				return 1 / double.Parse(node.SelectSingleNode(CURVATURE).InnerText, IC);
			}
			protected static double Direction(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(SIGN).InnerText, IC);
			}
			protected static double Sharpness(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(SHARPNESS).InnerText, IC);
			}
			protected static double L0(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(OFFSET).InnerText, IC);
			}
			protected static double TraversalSign(XmlNode node)
			{
				return double.Parse(node.SelectSingleNode(TRAVERSAL).InnerText, IC);
			}
			/// <summary>
			/// Splits an easement into short straight steps, each given as its X and Z offset from the
			/// previous point. Its curvature at distance s from its start is Sharpness x (L0 +
			/// TraversalSign x s), turning to the side of CurveSign as an arc does, so the heading
			/// changes by -CurveSign x Sharpness x (L0 x s + TraversalSign x s^2 / 2). Each step is the
			/// chord of an arc turning at the step's mean rate.
			/// </summary>
			protected static IEnumerable<double[]> EasementSteps(XmlNode node)
			{
				double heading = Math.Atan2(Sin(node), Cos(node)), step = Length(node) / EASEMENT_STEPS;
				double sign = Direction(node), sharpness = Sharpness(node), l0 = L0(node), traversal = TraversalSign(node);
				Func<double, double> turn = s => -sign * sharpness * (l0 * s + traversal * s * s / 2);
				for (int i = 0; i < EASEMENT_STEPS; i++)
				{
					// begin is the heading change reached at the step's start and delta the change
					// within the step; the chord points along the midpoint heading.
					double begin = turn(i * step), delta = turn((i + 1) * step) - begin;
					// An arc chord with turn delta is step x sin(delta/2)/(delta/2), falling back
					// to step when delta is zero to avoid dividing by zero: step 10 and delta 0.2
					// give about 9.983.
					double chord = delta == 0 ? step : step * Math.Sin(delta / 2) / (delta / 2);
					yield return new[] { chord * Math.Cos(heading + begin + delta / 2), chord * Math.Sin(heading + begin + delta / 2) };
				}
			}
			protected static double Cos(XmlNode node)
			{
				// StartTangent holds cos and sin either as space-separated text such as "0.6 0.8"
				// or as two child elements in that order; the first child's node type tells which.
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
