/*
 * Walks the XML report file CPrm.SrcFileName node by node. It stores layout settings in
 * CReportPrm, copies report body lines to CPrm.DatFileName and writes tag records with line
 * numbers to CPrm.TagFileName. Each element name is kept in nodeName, so the Text or CDATA node
 * that follows is routed by its element: plain text feeds header settings, CDATA feeds title,
 * footer and data. The line counter ties tags to data lines and restarts at each XML declaration
 * or report element.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace obveza.Print
{
	public class Parser
	{
		private readonly char[] delimiter = "\n".ToCharArray();
		internal Encoding Encoding { get; set; } = Encoding.GetEncoding("windows-1251");
		private CTagDsc td;
		private CBlockTag BlockTag;
		private StreamWriter sw;
		private BinaryWriter bw;

		/// <summary>
		/// 1-based number of the next line to be written to the data file; tag records store it to
		/// mark positions.
		/// </summary>
		private uint line = 1;

		internal void parse(ParseMode parseMode)
		{
			// sw and bw are valid only inside this block, and every helper below writes through
			// them.
			using (var reader = new XmlTextReader(CPrm.SrcFileName))
			using (sw = new StreamWriter(CPrm.DatFileName, false, Encoding))
			using (bw = new BinaryWriter(new FileStream(CPrm.TagFileName, FileMode.Create), Encoding))
			{
				BlockTag = new CBlockTag(bw);

				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.XmlResolver = null;
				string nodeName = null;
				// перебор всех узлов
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							setElementSettings(reader, ref nodeName);
							break;
						case XmlNodeType.Text:
							try
							{
								// Runs in pm_header or pm_all mode only. A bad number in a header
								// value throws from Convert or int.Parse, and the message box
								// shows it instead of ending the parse.
								if (parseMode == ParseMode.pm_header || parseMode == ParseMode.pm_all)
									setHeaderParameter(nodeName, reader.Value);
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message);
							}
							break;
						case XmlNodeType.CDATA:
							setReportParameter(nodeName, reader.Value);
							break;
						case XmlNodeType.EndElement:
							// In header mode, closing the reader at </parameters> makes the next
							// Read return false, so nothing after the header is parsed.
							if (parseMode == ParseMode.pm_header && reader.Name == "parameters")
								reader.Close();
							break;
						case XmlNodeType.XmlDeclaration:
							CReportPrm.init();
							line = 1;
							break;
					}
				}
			}
		}

		private void setHeaderParameter(string nodeName, string value)
		{
			switch (nodeName)
			{
				case "reportId":
					CReportPrm.ReportId = value;
					break;
				case "top":
					CReportPrm.Top = Convert.ToInt32(value);
					break;
				case "bottom":
					CReportPrm.Bottom = Convert.ToInt32(value);
					break;
				case "left":
					CReportPrm.Left = Convert.ToInt32(value);
					break;
				case "right":
					CReportPrm.Right = Convert.ToInt32(value);
					break;
				case "margins":
					SetMargins(value);
					break;
				case "fontsize":
				case "charwidth":
					SetFont(nodeName, int.Parse(value));
					break;
				case "media":
					SetMedia(value);
					break;
				case "orientation":
					SetOrientation(value);
					break;
				case "repname":
					CReportPrm.ReportName = value;
					break;
				case "fragname":
					CReportPrm.FragmentName = value;
					break;
			}
		}

		private void setReportParameter(string nodeName, string value)
		{
			switch (nodeName)
			{
				case "title":
					SetTitle(value);
					break;
				case "pagetitle":
					SetPageTitle(value);
					break;
				case "pagefooter":
					SetPageFooter(value);
					break;
				case "footer":
					SetFooter(value);
					break;
				case "data":
					setDataReportParameter(value);
					break;
			}
		}

		private void setDataReportParameter(string value)
		{
			var sr = new StringReader(value);
			string readedLine;
			while ((readedLine = sr.ReadLine()) != null)
			{
				// Only lines with a "$" can be control lines. "$newPage", "$blockBegin..." and
				// "$blockEnd" are consumed and never written, and each first closes any open
				// block.
				if (readedLine.Length > 0 && readedLine.Contains("$"))
				{
					if (readedLine == "$newPage")
					{
						BlockTag.end(line);
						setTagInfo(TagTypes.PAGE);
						continue;
					}

					if (readedLine.StartsWith("$blockBegin"))
					{
						BlockTag.end(line);
						BlockTag.begin(readedLine, line);
						continue;
					}

					if (readedLine == "$blockEnd")
					{
						BlockTag.end(line);
						continue;
					}

					// Page number placeholders get a NONE tag at their own line and are still
					// written out.
					if (readedLine.Contains("$pageNum$") || readedLine.Contains("$pageCount$"))
						setTagInfo(TagTypes.NONE);
				}

				// Incremented before the write: while the first body line is handled, line is 1,
				// and afterwards it is 2.
				line++;
				sw.WriteLine(readedLine);
			}
		}

		private void setTagInfo(TagTypes tagType)
		{
			td.Tag = tagType;
			td.Line = line;
			td.WriteTag(bw);
		}


		private void setElementSettings(XmlTextReader reader, ref string nodeName)
		{
			switch (reader.Name)
			{
				case "report":
					CReportPrm.init();
					line = 1;
					break;
				case "fragment":
					CReportPrm.HasFragments = true;
					td.Tag = TagTypes.FRAGMENT;
					td.Line = line;
					td.BlockLen = 0;
					td.Pos = (uint)sw.BaseStream.Position;
					var amount = reader.GetAttribute("amount");
					// A missing amount attribute converts to 0 and is raised to 1.
					td.FragmentAmount = Math.Max((byte)Convert.ToSByte(amount), (byte)1);
					td.FragmentName = reader.GetAttribute("id");
					td.WriteTag(bw);
					break;
				default:
					// Only other elements become nodeName, so text inside report or fragment is
					// routed by the last ordinary element seen.
					nodeName = reader.Name;
					break;
			}
		}

		private void SetMargins(string value)
		{
			// Only the presets set1 and set2 change the margins, given in millimetres; any other
			// value leaves them unchanged.
			switch (value)
			{
				case "set1":
					CReportPrm.Top = 11;
					CReportPrm.Bottom = 14;
					CReportPrm.Left = 20;
					CReportPrm.Right = 5;
					break;
				case "set2":
					CReportPrm.Top = 20;
					CReportPrm.Bottom = 10;
					CReportPrm.Left = 10;
					CReportPrm.Right = 10;
					break;
			}
		}

		private void SetFont(string nodeName, int fontSize)
		{
			switch (nodeName)
			{
				case "fontsize":
					CReportPrm.FontSize = fontSize;
					break;
				case "charwidth":
					// charwidth values map to font sizes: 10 gives 12, 15 gives 8, 17 gives 7, 22
					// gives 6 and anything else gives 10.
					switch (fontSize)
					{
						case 10:
							CReportPrm.FontSize = 12;
							break;
						case 15:
							CReportPrm.FontSize = 8;
							break;
						case 17:
							CReportPrm.FontSize = 7;
							break;
						case 22:
							CReportPrm.FontSize = 6;
							break;
						default:
							CReportPrm.FontSize = 10;
							break;
					}
					break;
			}

			// The font is rebuilt after either setting, so whichever of fontsize and charwidth
			// comes later wins.
			CReportPrm.Font = new System.Drawing.Font("Courier new", CReportPrm.FontSize);
		}

		private void SetMedia(string value)
		{
			// Values other than A3 and A4 leave PageFormat unchanged; SetOrientation likewise
			// accepts only port and land.
			if (value == "A3")
				CReportPrm.PageFormat = PageFormat.pf_A3;
			if (value == "A4")
				CReportPrm.PageFormat = PageFormat.pf_A4;
		}

		private void SetOrientation(string value)
		{
			if (value == "port")
				CReportPrm.PageOrientation = PageOrientation.po_port;
			if (value == "land")
				CReportPrm.PageOrientation = PageOrientation.po_land;
		}

		private void SetTitle(string value)
		{
			// Carriage returns become spaces before the split on \n, so "a\r\nb" gives "a " and
			// "b".
			CReportPrm.Title = value.Replace('\r', ' ').Split(delimiter);
		}

		private void SetPageTitle(string value)
		{
			CReportPrm.PageTitle = value.Replace('\r', ' ').Split(delimiter);
		}

		private void SetPageFooter(string value)
		{
			CReportPrm.PageFooter = value.Replace('\r', ' ').Split(delimiter);
		}

		private void SetFooter(string value)
		{
			CReportPrm.Footer = value.Replace('\r', ' ').Split(delimiter);
		}
	}
}
