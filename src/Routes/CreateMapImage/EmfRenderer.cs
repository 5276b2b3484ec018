/*
 * Records map curves into an in-memory enhanced metafile through GDI+ and copies it to disk when
 * the export is kept. Initialize sizes the metafile frame and sets up one shared Graphics.
 * BeginTile hands out a per-tile renderer that only buffers line and arc objects, and EndTile
 * replays that buffer onto the shared Graphics. Finish releases the pens and the Graphics, then
 * writes or discards the metafile, so it must follow the last EndTile.
 */
using EditorFramework.Routes;
using EditorFramework.Routes.Tiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using s = System.Drawing; // Graphics
using i = System.Drawing.Imaging; // Metafile

namespace StockPlugins.Routes.CreateMapImage
{
	internal class EmfRenderer : MapRenderer
	{
		private string filename;
		private i.Metafile metafile;
		private s.Graphics g;
		/// <summary>
		/// Pen cache keyed by color; tile renderers on parallel threads fetch pens through GetPen,
		/// and Finish disposes every pen in it.
		/// </summary>
		private Dictionary<s.Color, s.Pen> pens;

		[System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		static extern int DeleteEnhMetaFile(IntPtr hemf);

		public override void Initialize(System.Drawing.RectangleF area, float scale, string filename)
		{
			this.filename = filename;
			// Dividing the scale by ten makes world units over it come out in millimetres, the
			// frame unit: a scale of 100 turns a 5120-unit area into a 512 mm frame.
			scale /= 10f;
			this.pens = new Dictionary<s.Color, s.Pen>();

			// The frame's top is -area.Bottom because InitializeGraphics flips the Y axis, so Z =
			// area.Bottom lands on the top edge.
			metafile = CreateMetafile(new s.RectangleF(area.Left / scale, -area.Bottom / scale,
				area.Width / scale, area.Height / scale));
			g = InitializeGraphics(metafile, scale);
		}

		public override MapTileRenderer BeginTile(Tile tile, System.Drawing.Color color)
		{
			return new EmfTileRenderer(tile, color, GetPen);
		}
		public override void EndTile(MapTileRenderer tileRenderer)
		{
			var renderer = tileRenderer as EmfTileRenderer;

			foreach (var item in renderer)
				item.Render(g);
		}

		public override void Finish(bool save)
		{
			foreach (var pen in pens.Values)
				pen.Dispose();
			// The Graphics is disposed before FinalizeMetafile because GDI+ completes the metafile
			// recording only when its Graphics is released.
			g.Dispose();

			FinalizeMetafile(metafile, save ? filename : null);
		}

		private s.Pen GetPen(s.Color color)
		{
			// Locked because renderers for different tiles call this from parallel loop threads;
			// an unseen color gets one new pen that is reused afterwards.
			lock (pens)
			{
				if (!pens.ContainsKey(color))
					pens.Add(color, new s.Pen(color));
				return pens[color];
			}
		}

		private class EmfTileRenderer : MapTileRenderer, IEnumerable<EmfObject>
		{
			private List<EmfObject> items = new List<EmfObject>();
			private Func<s.Color, s.Pen> get_pen;

			public EmfTileRenderer(Tile tile, s.Color color, Func<s.Color, s.Pen> getPen)
				: base(tile, color)
			{
				this.get_pen = getPen;
			}

			public override void RenderRibbon(XmlNode container)
			{
				foreach (XmlNode node in container.ChildNodes)
				{
					switch (node.Name)
					{
						case "cCurveCatenary":
						case "cCurveStraight":
							RenderStraightCurve(node);
							break;
						case "cCurveArc":
							RenderArcCurve(node);
							break;
						case "cCurveEasement":
							RenderEasementCurve(node);
							break;
					}
				}
			}

			private void RenderStraightCurve(XmlNode n)
			{
				float x = (float)StartX(n), y = (float)StartZ(n), d = (float)Length(n);
				items.Add(new EmfLine(get_pen(this.Color), x, y,
					x + d * (float)Cos(n), y + d * (float)Sin(n)));
			}
			private void RenderArcCurve(XmlNode n)
			{
				double startX = StartX(n);
				double startZ = StartZ(n);
				double radius = Radius(n);
				double length = Length(n);
				double direction = Direction(n);

				double sin = Sin(n);
				double cos = Cos(n);

				// The centre lies Radius away from the start, perpendicular to the tangent, on the
				// side given by CurveSign: tangent (1,0), radius 10 and sign 1 put it 10 below the
				// start in Z.
				double beginCenterX = startX + sin * radius * direction;
				double beginCenterZ = startZ - cos * radius * direction;

				// Start angle is the direction from centre to start, the tangent heading turned 90
				// degrees toward the sign; sweep is length over radius in degrees, negative for a
				// positive sign, so a quarter circle of radius 10 (length about 15.7) sweeps -90.
				float start = (float)(Math.Atan2(sin, cos) * 180.0 / Math.PI) + 90f * (float)direction;
				float sweep = -(float)direction * (float)(180.0 * length / radius / Math.PI);

				// DrawArc takes the circle's bounding square, so the corner is the centre minus
				// the radius and the side is the diameter.
				items.Add(new EmfArc(get_pen(this.Color),
					(float)(beginCenterX - radius), (float)(beginCenterZ - radius),
					(float)(radius * 2), start, sweep));
			}
			private void RenderEasementCurve(XmlNode n)
			{
				float x = (float)StartX(n), y = (float)StartZ(n);
				foreach (var step in EasementSteps(n))
				{
					items.Add(new EmfLine(get_pen(this.Color), x, y, x + (float)step[0], y + (float)step[1]));
					x += (float)step[0];
					y += (float)step[1];
				}
			}

			public IEnumerator<EmfObject> GetEnumerator()
			{
				return items.GetEnumerator();
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return items.GetEnumerator();
			}
		}

		private abstract class EmfObject
		{
			protected EmfObject(s.Pen pen)
			{
				Pen = pen;
			}
			public s.Pen Pen { get; private set; }
			public abstract void Render(s.Graphics g);
		}

		private class EmfLine : EmfObject
		{
			private float x1, x2, y1, y2;

			public EmfLine(s.Pen pen, float x1, float y1, float x2, float y2)
				: base(pen)
			{
				this.x1 = x1; this.x2 = x2;
				this.y1 = y1; this.y2 = y2;
			}

			public override void Render(s.Graphics g)
			{
				g.DrawLine(this.Pen, x1, y1, x2, y2);
			}
		}
		private class EmfArc : EmfObject
		{
			private float x, y, d, start, sweep;

			public EmfArc(s.Pen pen, float x, float y, float d, float start, float sweep)
				: base(pen)
			{
				this.x = x; this.y = y; this.d = d;
				this.start = start; this.sweep = sweep;
			}

			public override void Render(s.Graphics g)
			{
				g.DrawArc(this.Pen, x, y, d, d, start, sweep);
			}
		}

		private static i.Metafile CreateMetafile(s.RectangleF rectangle)
		{
			using (var mem = new MemoryStream())
			using (var graphics = s.Graphics.FromHwndInternal(IntPtr.Zero))
			{
				var hDC = graphics.GetHdc();
				// Recording goes into a memory stream against a screen reference device context,
				// with the frame in millimetres; FinalizeMetafile alone writes the file.
				var metafile = new i.Metafile(mem, hDC, rectangle, i.MetafileFrameUnit.Millimeter, i.EmfType.EmfPlusOnly);
				graphics.ReleaseHdc();
				return metafile;
			}
		}

		private static s.Graphics InitializeGraphics(i.Metafile metafile, float scale)
		{
			var g = s.Graphics.FromImage(metafile);
			var hdr = metafile.GetMetafileHeader();

			g.PageUnit = s.GraphicsUnit.Millimeter;

			g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			// The DPI ratio corrects for the difference between the metafile's recorded resolution
			// and the drawing context's, and the negative Y factor makes Z grow upward.
			g.ScaleTransform(hdr.DpiX / g.DpiX / scale, -hdr.DpiY / g.DpiY / scale);

			return g;
		}

		private static void FinalizeMetafile(i.Metafile metafile, string path)
		{
			// CopyEnhMetaFile writes the recording to the path and returns a handle to the copy,
			// released at once; the source handle is deleted too, so a null path just discards the
			// recording.
			var hEmf = metafile.GetHenhmetafile();

			if (path != null)
				DeleteEnhMetaFile(CopyEnhMetaFile(hEmf, path));

			DeleteEnhMetaFile(hEmf);
			metafile.Dispose();
		}
	}
}
