using System.Xml;

namespace AlviVik
{
    /// <summary>
    /// The state of one .docx being written: the main part's writer, the page size in pixels at the page's DPI,
    /// the scale factor, and the ids of the hatch patterns.
    /// </summary>
    internal class DocxVariables
    {
        public XmlTextWriter MainPartWriter;
        public double dFactor;
        public int uPageWidth;
        public int uPageHeight;
        public int xDpi;
        public int yDpi;
        public int[] arrHatchIds;
    }
}
