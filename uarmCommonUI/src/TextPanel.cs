/*
 * A label drawn as a raised frame with a sunken inner edge and a drop shadow at the right and
 * bottom; text that does not fit can be dragged with the mouse. MeasureText sizes the text, padded
 * by a tenth, and stores in szExtra how far it overflows. Dragging moves pntOrigin within that
 * range, and OnPaint draws the text at pntOrigin inside the clipped frame. One static StringFormat
 * is shared by all instances, so each method sets its fields again before measuring or painting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace uarm.Common.UI
{
	public class TextPanel : System.Windows.Forms.Label
	{
		/// <summary>
		/// Width in pixels of the shadow strips, and the amount cut from the frame's right and
		/// bottom.
		/// </summary>
		private int nShadowSize = 3;
		private bool bWrapText = false;
		/// <summary>
		/// Offset of the text from the frame's inner corner. It stays between szExtra and 0, so
		/// text can shift left or up only as far as it overflows.
		/// </summary>
		private Point pntOrigin = new Point(0,0);
		private SizeF szText = SizeF.Empty;
		/// <summary>
		/// Overflow of the padded text beyond the inner area on each axis, as zero or a negative
		/// number.
		/// </summary>
		private Size szExtra = Size.Empty;
		/// <summary>
		/// Screen position where the mouse went down; Point.Empty means no drag is in progress.
		/// </summary>
		private Point pntCapture = Point.Empty;
		private Point pntOffset = Point.Empty;

		public TextPanel()
		{
			BorderStyle = System.Windows.Forms.BorderStyle.None;
		}

		[Browsable(true)]
		[Description("The shadow size in pixels"),Category("Appearance")]
		public int ShadowSize
		{
			get{return nShadowSize;}
			// Measuring needs a window handle, so before one exists only a repaint is queued.
			set{nShadowSize = value; if (IsHandleCreated) MeasureText(); Invalidate();}
		}

		public override string Text
		{
			get{return base.Text;}
			set{base.Text = value; MeasureText();}
		}
		
		[Browsable(true)]
		[Description("Wrap text in panel"),Category("Appearance")]
		public bool WrapText
		{
			get{return bWrapText;}
			set{bWrapText = value; if (IsHandleCreated) MeasureText(); Invalidate();}
		}

		protected override void OnResize(EventArgs e)
		{
			// The frame size changes with the control, so the overflow and the drag range are
			// measured again.
			if (IsHandleCreated)
				MeasureText();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			RectangleF rc = DrawFrame(e.Graphics);
			
			sf.LineAlignment = StringAlignment.Center;
			if (TextAlign < ContentAlignment.MiddleCenter)
				sf.LineAlignment = StringAlignment.Near;
			else if (TextAlign > ContentAlignment.MiddleRight)
				sf.LineAlignment = StringAlignment.Far;

			sf.Alignment = StringAlignment.Center;
			if (TextAlign == ContentAlignment.BottomLeft || TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.TopLeft)
				sf.Alignment = StringAlignment.Near;
			else if (TextAlign == ContentAlignment.BottomRight || TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.TopRight)
				sf.Alignment = StringAlignment.Far;

			sf.FormatFlags = bWrapText ? StringFormatFlags.FitBlackBox : StringFormatFlags.NoWrap;

			// The text rectangle starts at the frame's inner corner plus pntOrigin and has the
			// measured size, so a negative origin pushes overflowing text past the clip set in
			// DrawFrame.
			rc = new RectangleF(
				pntOrigin.X + rc.Location.X,
				pntOrigin.Y + rc.Location.Y, szText.Width, szText.Height);
			
			e.Graphics.DrawString(Text, Font, SystemBrushes.ControlText, rc, sf);
		}

		/// <summary>
		/// Frames the client area less the shadow, then fills the shadow strips and clips later
		/// drawing to an area 4 pixels inside the frame. For example, a 100 by 50 client with
		/// shadow 3 gets a 97 by 47 frame and an 89 by 39 inner area at (4,4).
		/// </summary>
		private Rectangle DrawFrame(Graphics gr)
		{
			Rectangle rc = this.ClientRectangle;
			rc.Width -= nShadowSize;
			rc.Height -= nShadowSize;

			ControlPaint.DrawBorder3D(gr, rc, Border3DStyle.Raised);
			rc.Inflate(-2,-2);
			ControlPaint.DrawBorder3D(gr, rc, Border3DStyle.SunkenOuter);
			rc.Inflate(-2,-2);
			gr.FillRectangle(SystemBrushes.ControlDark, this.ClientRectangle.Left + nShadowSize, this.ClientRectangle.Bottom - nShadowSize,
				this.ClientRectangle.Width - nShadowSize, nShadowSize);
			
			gr.FillRectangle(SystemBrushes.ControlDark, this.ClientRectangle.Right - nShadowSize, this.ClientRectangle.Top + nShadowSize,
				nShadowSize, this.ClientRectangle.Height - nShadowSize);

			gr.Clip = new Region(rc);
			return rc;
		}

		private void MeasureText()
		{
			Graphics gr = Graphics.FromHwnd(this.Handle);

		
			sf.LineAlignment = StringAlignment.Center;
			if (TextAlign < ContentAlignment.MiddleCenter)
				sf.LineAlignment = StringAlignment.Near;
			else if (TextAlign > ContentAlignment.MiddleRight)
				sf.LineAlignment = StringAlignment.Far;

			sf.Alignment = StringAlignment.Center;
			if (TextAlign == ContentAlignment.BottomLeft || TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.TopLeft)
				sf.Alignment = StringAlignment.Near;
			else if (TextAlign == ContentAlignment.BottomRight || TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.TopRight)
				sf.Alignment = StringAlignment.Far;

			sf.FormatFlags = bWrapText ? StringFormatFlags.FitBlackBox : StringFormatFlags.NoWrap;
			// The wrap width is the inner width divided by 1.1, which leaves room for the tenth
			// added below. For example, a width of 100 with shadow 3 gives 100 - 10 = 90, which
			// wraps at 81.
			int nWrapWidth = bWrapText ? (int)((this.ClientRectangle.Width - ((2 * nShadowSize) + 4)) / 1.1f) : 0;
			szText = gr.MeasureString(Text, Font, nWrapWidth, sf);
			gr.Dispose();
			szText.Width += (szText.Width / 10.0f);
			szText.Height += (szText.Height / 10.0f);

			// A negative result means the text is larger than the area. Positive results are
			// clamped to 0, which leaves nothing to drag.
			szExtra.Width = this.ClientRectangle.Width - ((2 * nShadowSize) + 4) - (int)szText.Width;
			szExtra.Height = this.ClientRectangle.Height - ((2 * nShadowSize) + 4) - (int)szText.Height;
			
			if (szExtra.Width > 0)
				szExtra.Width = 0;

			if (szExtra.Height > 0)
				szExtra.Height = 0;

			// Pulls the origin back into range once the text shrinks or the control grows.
			if (pntOrigin.X < szExtra.Width)
				pntOrigin.X = szExtra.Width;

			if (pntOrigin.Y < szExtra.Height)
				pntOrigin.Y = szExtra.Height;

			// A hand cursor shows that the text overflows and can be dragged.
			this.Cursor = (szExtra.Width < 0 || szExtra.Height < 0) ? Cursors.Hand : Cursors.Default;
		}

		/// <summary>
		/// One StringFormat shared by all instances; OnPaint and MeasureText set its alignment and
		/// flags before each use.
		/// </summary>
		static private StringFormat sf = new StringFormat();

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pntCapture = Cursor.Position;
			pntOffset = pntOrigin;
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			pntCapture = Point.Empty;
			base.OnMouseUp (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!pntCapture.IsEmpty)
			{
				Point pnt = Cursor.Position;
				// The new origin is the start origin plus the cursor's travel, then clamped
				// between szExtra and 0. For example, with szExtra.X -40, a start of 0 and a move
				// of 60 left, -60 is clamped to -40.
				pntOrigin.X = pntOffset.X + pnt.X - pntCapture.X;
				pntOrigin.Y = pntOffset.Y + pnt.Y - pntCapture.Y;
				
				if (pntOrigin.X < szExtra.Width)
					pntOrigin.X = szExtra.Width;

				if (pntOrigin.X > 0)
					pntOrigin.X = 0;

				if (pntOrigin.Y < szExtra.Height)
					pntOrigin.Y = szExtra.Height;

				if (pntOrigin.Y > 0)
					pntOrigin.Y = 0;

				Invalidate();
				// Update paints at once instead of waiting, so the text follows the cursor.
				Update();
			}
			base.OnMouseMove (e);
		}

		private void InitializeComponent()
		{
		}
	}
}
