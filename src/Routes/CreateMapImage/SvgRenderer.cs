/*
 * Writes the map as an SVG document into an in-memory buffer and copies it to the target file when
 * the export is kept. Each tile renderer builds one path string of relative drawing commands.
 * EndTile, run one tile at a time, turns each non-empty string into a path element in its layer's
 * colour. Z is flipped through a shared maxZ so that larger Z points up.
 */
using EditorFramework.Routes;
using EditorFramework.Routes.Tiles;
using System;
using System.IO;
using System.Text;
using System.Xml;
using drw = System.Drawing; // RectangleF

namespace StockPlugins.Routes.CreateMapImage
{
	internal class SvgRenderer : MapRenderer
	{
		private XmlWriter svg;
		private string filename;
		private float maxZ;
		private MemoryStream mem;

		public override void Initialize(drw.RectangleF area, float scale, string filename)
		{
			this.filename = filename;
			// Flipping with y = Top + Bottom - z maps the Z range onto itself reversed, so the
			// viewBox keeps Top and Left: Top -1024 and Bottom 4096 give maxZ 3072, and z -1024
			// becomes y 4096.
			this.maxZ = area.Top + area.Bottom;

			this.mem = new MemoryStream(2097152);
			this.svg = XmlWriter.Create(this.mem, new XmlWriterSettings()
			{
				Encoding = new UTF8Encoding(false),
				Indent = true,
				IndentChars = "\t"
			});

			svg.WriteStartDocument(true);
			svg.WriteStartElement("svg", "http://www.w3.org/2000/svg");
			// Physical size is the area over the scale, rounded up to whole centimetres: width
			// 5120 at scale 100 gives 52cm.
			svg.WriteAttributeString("width", string.Format(IC, "{0}cm", Math.Ceiling(area.Width / scale)));
			svg.WriteAttributeString("height", string.Format(IC, "{0}cm", Math.Ceiling(area.Height / scale)));
			svg.WriteAttributeString("viewBox", string.Format(IC, "{0} {1} {2} {3}", area.Left, area.Top, area.Width, area.Height));
			svg.WriteAttributeString("version", "1.1");
		}

		public override MapTileRenderer BeginTile(Tile tile, drw.Color color)
		{
			return new SvgTileRenderer(tile, color, this.maxZ);
		}
		public override void EndTile(MapTileRenderer tileRenderer)
		{
			var tr = tileRenderer as SvgTileRenderer;
			if (tr.StreamedData.Length == 0)
				return;

			var c = tr.Color;

			svg.WriteStartElement("path");
			svg.WriteAttributeString("stroke", string.Format(IC, "#{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B));
			svg.WriteAttributeString("fill", "none");
			svg.WriteAttributeString("stroke-width", "1px");
			svg.WriteAttributeString("vector-effect", "non-scaling-stroke");
			svg.WriteAttributeString("d", tr.StreamedData);
			svg.WriteEndElement();
			svg.Flush();
		}

		public override void Finish(bool save)
		{
			// WriteEndDocument closes the still-open svg element before the buffer is rewound and
			// copied.
			svg.WriteEndDocument();
			svg.Flush();

			mem.Position = 0;

			if (save)
			{
				using (var t = new FileStream(this.filename, FileMode.Create))
					mem.CopyTo(t);
			}

			mem.Close();
		}

		private class SvgTileRenderer : MapTileRenderer
		{
			private float maxZ;
			private StringBuilder path = new StringBuilder();

			public SvgTileRenderer(Tile tile, drw.Color color, float maxZ)
				: base(tile, color)
			{
				this.maxZ = maxZ;
			}

			public override void RenderRibbon(XmlNode container)
			{
				// Each ribbon begins with an absolute move to its first curve's start; later
				// curves are relative, each continuing from the previous one's end.
				bool first = true;
				foreach (XmlNode node in container.ChildNodes)
				{
					if (first)
					{
						DrawBeginCurve(node, path);
						first = false;
					}

					switch (node.Name)
					{
						case "cCurveCatenary":
						case "cCurveStraight":
							DrawStraightCurve(node, path);
							break;
						case "cCurveArc":
							DrawArcCurve(node, path);
							break;
						case "cCurveEasement":
							DrawEasementCurve(node, path);
							break;
					}
				}
			}

			public string StreamedData { get { return path.ToString().Trim(); } }

			private void DrawBeginCurve(XmlNode node, StringBuilder sb)
			{
				sb.AppendFormat(IC, "M{0},{1} ",
					StartX(node), this.maxZ - StartZ(node));
			}
			private void DrawStraightCurve(XmlNode node, StringBuilder sb)
			{
				// Z offsets are negated because the output y axis runs opposite to Z.
				sb.AppendFormat(IC, "l{0},{1} ",
					Length(node) * Cos(node), -Length(node) * Sin(node));
			}
			private void DrawArcCurve(XmlNode node, StringBuilder sb)
			{
				double startX = StartX(node);
				double startZ = StartZ(node);
				double radius = Radius(node);
				double length = Length(node);
				double direction = Direction(node);

				// The end point is the start rotated about the centre by length over radius, with
				// the same centre and sign convention as the EMF arc.
				double angle = -direction * length / radius;
				double beginCenterX = startX + Sin(node) * radius * direction;
				double beginCenterZ = startZ - Cos(node) * radius * direction;

				double endX = System.Math.Cos(angle) * (startX - beginCenterX)
					- System.Math.Sin(angle) * (startZ - beginCenterZ) + beginCenterX;
				double endZ = System.Math.Cos(angle) * (startZ - beginCenterZ)
					+ System.Math.Sin(angle) * (startX - beginCenterX) + beginCenterZ;

				// The arc command gets the radius, a large-arc flag of 0, a sweep flag of 1 unless
				// CurveSign is negative, and the end as an offset with Z negated.
				sb.AppendFormat(IC, "a{0},{0},0,0,{1},{2},{3} ",
					System.Math.Abs(radius), direction < 0 ? 0 : 1, endX - startX, -(endZ - startZ));
			}
			private void DrawEasementCurve(XmlNode node, StringBuilder sb)
			{
				foreach (var step in EasementSteps(node))
					sb.AppendFormat(IC, "l{0},{1} ", step[0], -step[1]);
			}
		}
	}
}
