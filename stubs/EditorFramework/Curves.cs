// Stand-in for the route editor's API (EditorFramework): the geometry of a ribbon's curves
// (cCurveStraight, cCurveCatenary, cCurveArc, cCurveEasement), in metres, 1024 to a tile.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using EditorFramework.Physics;

namespace EditorFramework.Physics
{
	/// <summary>A point on a curve and the heading there, in radians from the X axis towards Z.</summary>
	public class NetworkCurvePosition
	{
		public NetworkCurvePosition(double x, double z, double angle)
		{
			X = x;
			Z = z;
			Angle = angle;
		}

		public double X { get; private set; }
		public double Z { get; private set; }
		public double Angle { get; private set; }

		/// <summary>The same point in route coordinates, from coordinates relative to tile (tileX, tileZ).</summary>
		public NetworkCurvePosition Expand(short tileX, short tileZ)
		{
			return new NetworkCurvePosition(X + tileX * 1024.0, Z + tileZ * 1024.0, Angle);
		}
	}
}

namespace EditorFramework.Routes.Tiles
{
	public class NetworkCurvesCollection
	{
		private const string START = "StartPos/cFarVector2/{0}/cFarCoordinate/";
		private const int STEPS = 64;

		private NetworkCurvesCollection(NetworkCurvePosition begin, NetworkCurvePosition end)
		{
			BeginPosition = begin;
			EndPosition = end;
		}

		/// <summary>Where the first curve starts, relative to tile (tileX, tileZ).</summary>
		public NetworkCurvePosition BeginPosition { get; private set; }
		/// <summary>Where the last curve ends, relative to tile (tileX, tileZ).</summary>
		public NetworkCurvePosition EndPosition { get; private set; }

		/// <summary>Reads the curves under a Curve element.</summary>
		public static NetworkCurvesCollection FromXml(XmlNode curves, short tileX, short tileZ)
		{
			var list = curves.ChildNodes.OfType<XmlElement>().ToList();
			return new NetworkCurvesCollection(Start(list[0], tileX, tileZ), End(list[list.Count - 1], tileX, tileZ));
		}

		private static NetworkCurvePosition Start(XmlElement curve, short tileX, short tileZ)
		{
			var tangent = curve["StartTangent"];
			var cos = tangent.FirstChild is XmlElement ? tangent.ChildNodes[0].InnerText : tangent.InnerText.Split(' ')[0];
			var sin = tangent.FirstChild is XmlElement ? tangent.ChildNodes[1].InnerText : tangent.InnerText.Split(' ')[1];
			return new NetworkCurvePosition(Coordinate(curve, "X", tileX), Coordinate(curve, "Z", tileZ),
				Math.Atan2(Parse(sin), Parse(cos)));
		}

		/// <summary>
		/// Follows the heading along the curve: an arc turns by Curvature a metre, an easement by
		/// Sharpness x (L0 + TraversalSign x s) at s metres from its start, both away from CurveSign.
		/// Each step is the chord of an arc turning at its mean rate, exact for arcs and straights.
		/// </summary>
		private static NetworkCurvePosition End(XmlElement curve, short tileX, short tileZ)
		{
			var start = Start(curve, tileX, tileZ);
			double length = Number(curve, "Length");
			Func<double, double> turn = s => 0;
			if (curve.Name == "cCurveArc")
			{
				double rate = -Number(curve, "CurveSign") * Number(curve, "Curvature");
				turn = s => rate * s;
			}
			else if (curve.Name == "cCurveEasement")
			{
				double rate = -Number(curve, "CurveSign") * Number(curve, "Sharpness"), l0 = Number(curve, "L0"), traversal = Number(curve, "TraversalSign");
				turn = s => rate * (l0 * s + traversal * s * s / 2);
			}
			double x = start.X, z = start.Z, h = length / STEPS;
			for (int i = 0; i < STEPS; i++)
			{
				double delta = turn((i + 1) * h) - turn(i * h);
				double chord = delta == 0 ? h : h * Math.Sin(delta / 2) / (delta / 2);
				double heading = start.Angle + turn(i * h) + delta / 2;
				x += chord * Math.Cos(heading);
				z += chord * Math.Sin(heading);
			}
			double angle = start.Angle + turn(length);
			return new NetworkCurvePosition(x, z, Math.Atan2(Math.Sin(angle), Math.Cos(angle)));
		}

		private static double Coordinate(XmlElement curve, string axis, short tile)
		{
			var path = string.Format(START, axis);
			return (Number(curve, path + "RouteCoordinate/cRouteCoordinate/Distance") - tile) * 1024
				+ Number(curve, path + "TileCoordinate/cTileCoordinate/Distance");
		}

		private static double Number(XmlNode node, string xpath)
		{
			return Parse(node.SelectSingleNode(xpath).InnerText);
		}

		private static double Parse(string text)
		{
			return double.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
