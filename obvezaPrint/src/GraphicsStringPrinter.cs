/*
 * Draws one text line per call in black with the font given at construction; with a null Graphics
 * nothing is drawn.
 */
using System.Drawing;

namespace obveza.Print
{
	internal class GraphicsStringPrinter : IEventStringPrinter
	{
		private readonly Font PrintFont;
		private readonly StringFormat StringFormat = new StringFormat();

		public GraphicsStringPrinter(Font printFont)
		{
			PrintFont = printFont;
		}

		public void printForEvent(Graphics graphics, float xPos, float yPos, string text)
		{
			graphics?.DrawString(text, PrintFont, Brushes.Black, xPos, yPos, StringFormat);
		}
	}
}
