/*
 * Holds the rendering settings shared by chart drawing: scale, dpi, culture, an OpenXML theme and
 * its major and minor font names, a native drawing engine pointer, and a clip rectangle with its
 * restore flag. The constructor nulls both pointers and zeroes officeVersion and chartColorTheme.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Globalization;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::ltdrw;

namespace ChartsWindows
{
	internal class GeneralProperties
	{
		public double scale;

		public uint dpi;

		public global::System.Globalization.CultureInfo culture;

		public global::DocumentFormat.OpenXml.Drawing.Theme theme;

		public string themeMajorFont;

		public string themeMinorFont;

		public unsafe global::ltdrw.Engine* utilEngine;

		public int restoreClip;

		public unsafe global::L_RECTD* clipRect;

		public int officeVersion;

		public int chartColorTheme;

		public unsafe GeneralProperties()
		{
			utilEngine = null;
			clipRect = null;
			officeVersion = 0;
			chartColorTheme = 0;
		}
	}
}
