/*
 * Loads an image file into a WPF Image and writes it as the only FixedPage of a new XPS file,
 * replacing any file already at m_fileName. The page size comes either from the pixel size scaled
 * by DPI or from the raw pixel counts.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Media;
using System.IO;

namespace SOLTATRO.FieldWorks.Lfxpsx
{
	/// <summary>
	/// Saves an image (jpg, bmp, etc.) as a single-page XPS file.
	/// </summary>
	class SaveXpsPngPage : XpsUtility
	{
		public string m_fileName;
		public string m_imageFile;
		public int m_imageWidth, m_imageHeight;
		public int m_xDPI;
		public int m_yDPI;
		public int m_bUseImageDPI;

		protected override int DoWork()
		{
			var source = new BitmapImage();
			source.BeginInit();
			source.UriSource = new Uri(m_imageFile);
			source.EndInit();

			var image = new Image();
			image.Source = source;

			if (File.Exists(m_fileName))
				File.Delete(m_fileName);

			var doc = new XpsDocument(m_fileName, FileAccess.ReadWrite);
			var writer = XpsDocument.CreateXpsDocumentWriter(doc);

			var myFP = new FixedPage();
			if(m_bUseImageDPI != 0)
			{
				// Pixels over DPI gives inches, and times 96 gives page units: 1200 pixels at 300
				// DPI gives 4 inches, which is 384 units.
				myFP.Width = ((double)m_imageWidth / m_xDPI) * 96;
				myFP.Height = ((double)m_imageHeight / m_yDPI) * 96;
			}
			else
			{
				// Here each pixel counts as one unit, and the image is sized to match the page.
				myFP.Width = m_imageWidth;
				myFP.Height = m_imageHeight;
				image.Width = m_imageWidth;
				image.Height = m_imageHeight;
			}
			// Fill stretches the image to its bounds without keeping its aspect ratio.
			image.Stretch = Stretch.Fill;
			myFP.Children.Add(image);
			writer.Write(myFP);
			doc.Close();

			return 1;
		}
	}
}
