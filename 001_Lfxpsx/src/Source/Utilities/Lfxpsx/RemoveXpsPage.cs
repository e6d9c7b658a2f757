/*
 * Removes one page from an XPS file by opening its package for read-write and walking the pages of
 * the first fixed document. Each page whose PageNumber equals m_pageToRemove has its part deleted,
 * and every other page's URI is written into a new page list in memory. That list then overwrites
 * the fixed document part, and closing the package saves the change in place.
 */
using System;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using System.IO;
using System.Xml;

namespace SOLTATRO.FieldWorks.Lfxpsx
{
	/// <summary>
	/// Removes a page from an XPS file in place.
	/// </summary>
	class RemoveXpsPage : XpsUtility
	{
		public string m_FileName;
		public int m_pageToRemove;

		protected override int DoWork()
		{
			var package = Package.Open(m_FileName, FileMode.Open, FileAccess.ReadWrite);
			var doc = new XpsDocument(package);
			var rdrFDs = doc.FixedDocumentSequenceReader;

			// process the first FD
			var rdrFD = rdrFDs.FixedDocuments[0];
			var ms = new MemoryStream();

			var xw = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
			xw.WriteStartDocument();
			xw.WriteStartElement("FixedDocument", "http://schemas.microsoft.com/xps/2005/06");
			// process FPs
			for (int x = 0; x < rdrFD.FixedPages.Count; x++)
			{
				var rdrFP = rdrFD.FixedPages[x];

				// The match is on the reader's PageNumber, not on the loop index x.
				if (m_pageToRemove == rdrFP.PageNumber)
				{
					package.DeletePart(rdrFP.Uri);
					continue;
				}

				xw.WriteStartElement("PageContent");
				xw.WriteAttributeString("Source", rdrFP.Uri.ToString());
				xw.WriteEndElement();
			}
			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Flush();
			xw.Close();
			byte[] fixedDocBuffer = ms.ToArray();
			ms.Close();

			var fdPart = package.GetPart(rdrFD.Uri);
			// FileMode.Create truncates the part's stream, so the old page list is fully replaced
			// rather than partly overwritten.
			var fixedDocStream = fdPart.GetStream(FileMode.Create);
			fixedDocStream.Write(fixedDocBuffer, 0, fixedDocBuffer.Length);
			fixedDocStream.Close();
			package.Close();
			return 1;
		}
	}
}
