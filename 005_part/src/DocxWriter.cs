/*
 * Writes pages of drawing into a WordprocessingML package. Save creates the main document part, a
 * theme part filled by Module1, and six one-bit BMP hatch images with relationship ids rIdHatch1
 * to rIdHatch6, then streams the document body. Before WritePage runs, each page's scaled size and
 * DPI go into the shared DocxVariables, which also carries the main part's XmlTextWriter to the
 * Module1 calls. WritePage turns a page into paragraphs of runs (WriteRun) and page-anchored VML
 * shapes (WriteShape), with arcs flattened by ArcPoints. Colours arrive as COLORREF and are
 * swapped to RGB before being written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;

namespace AlviVik
{
    /// <summary>A text drawn on a page: its top-left corner, width and baseline in pixels, its font and colour (COLORREF).</summary>
    public class DocxPageText
    {
        /// <summary>
        /// X and Y are the top-left corner in pixels; WritePage keeps a text in the flowing
        /// paragraphs only when it is alone on its line and its X is exactly 0.
        /// </summary>
        public double X, Y, Width;
        /// <summary>
        /// Texts are grouped into lines by exact equality of this value, so two texts one pixel
        /// apart land on different lines.
        /// </summary>
        public int BaseLine;
        public int FontHeight;
        public string FontName;
        public bool Bold, Italic;
        public uint Color;
        public string Text;
    }

    /// <summary>
    /// A shape drawn on a page, in pixels: "line" (X,Y to X2,Y2), "rect", "ellipse", "arc" (the box X,Y,Width,Height;
    /// an arc from StartAngle sweeping SweepAngle degrees, counter-clockwise from 3 o'clock), "polyline" or "polygon"
    /// (Points: x, y pairs). Pen: style (PS_*), width and colour; brush: none, solid colour, or hatch style (HS_*).
    /// </summary>
    public class DocxPageShape
    {
        public string Kind;
        public double X, Y, X2, Y2, Width, Height, StartAngle, SweepAngle;
        public double[] Points;
        /// <summary>
        /// PenWidth is converted to points with the horizontal DPI and written as the shape's
        /// strokeweight.
        /// </summary>
        public int PenStyle, PenWidth = 1;
        public uint PenColor;
        public bool Filled;
        public uint FillColor;
        /// <summary>
        /// -1 means no hatch; a value of 0 or more on a filled shape gives it a pattern fill whose
        /// image id comes from Module1.GetHatchId.
        /// </summary>
        public int Hatch = -1;
    }

    /// <summary>A page of drawing: its size in pixels at its DPI, its texts and its shapes.</summary>
    public class DocxPage
    {
        /// <summary>
        /// Width and Height are multiplied by the dFactor passed to Save before they go into
        /// DocxVariables; the DPI values are copied unscaled.
        /// </summary>
        public int Width, Height, XDpi = 96, YDpi = 96;
        public List<DocxPageText> Texts = new List<DocxPageText>();
        public List<DocxPageShape> Shapes = new List<DocxPageShape>();
    }

    /// <summary>
    /// The writer's start, as the host calls it: saves pages of drawing as a .docx, one section a page.
    /// </summary>
    public static class DocxWriter
    {
        const string Wordml = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        const string RelationshipsNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        const string OfficeDocument = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        const string ThemeRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
        const string ImageRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";

        // The 8 x 8 hatch patterns HS_HORIZONTAL .. HS_DIAGCROSS, one byte a row, set bits drawn in the fill colour.
        static readonly byte[][] HatchPatterns =
        {
            new byte[] { 0, 0, 0, 0xFF, 0, 0, 0, 0 },
            new byte[] { 8, 8, 8, 8, 8, 8, 8, 8 },
            new byte[] { 0x80, 0x40, 0x20, 0x10, 8, 4, 2, 1 },
            new byte[] { 1, 2, 4, 8, 0x10, 0x20, 0x40, 0x80 },
            new byte[] { 8, 8, 8, 0xFF, 8, 8, 8, 8 },
            new byte[] { 0x81, 0x42, 0x24, 0x18, 0x18, 0x24, 0x42, 0x81 },
        };

        /// <summary>
        /// FileMode.Create replaces any existing file at path. The theme part and the hatch images
        /// are written and their streams closed before the main part is opened. dFactor scales each
        /// page's size and is also passed to PixelsToPoints for every coordinate and font size.
        /// </summary>
        public static unsafe void Save(string path, IList<DocxPage> pages, double dFactor = 1.0)
        {
            using (Package package = Package.Open(path, FileMode.Create))
            {
                PackagePart main = package.CreatePart(new Uri("/word/document.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                package.CreateRelationship(main.Uri, TargetMode.Internal, OfficeDocument);

                PackagePart theme = package.CreatePart(new Uri("/word/theme/theme1.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.theme+xml");
                main.CreateRelationship(theme.Uri, TargetMode.Internal, ThemeRelationship);
                using (var themeWriter = new XmlTextWriter(theme.GetStream(FileMode.Create), System.Text.Encoding.UTF8))
                {
                    themeWriter.WriteStartDocument(true);
                    // The theme's root element is opened and closed here as raw text, around
                    // whatever InitializeThemePart writes.
                    themeWriter.WriteRaw("<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office Theme\">");
                    // Only a return of 1 counts as success; any other value throws and the save
                    // stops.
                    if (Module1.InitializeThemePart(themeWriter) != 1)
                        throw new InvalidOperationException("the theme part could not be written");
                    themeWriter.WriteRaw("</a:theme>");
                }

                // arrHatchIds[i] is set to i + 1, the same number used in the relationship id
                // below; WriteShape builds its r:id from Module1.GetHatchId, so that call must
                // yield one of these numbers for the fill to resolve.
                var docXVar = new DocxVariables { dFactor = dFactor, arrHatchIds = new int[HatchPatterns.Length] };
                for (int i = 0; i < HatchPatterns.Length; i++)
                {
                    // Part names run hatch1.bmp to hatch6.bmp, one per entry of HatchPatterns in
                    // order.
                    PackagePart image = package.CreatePart(new Uri("/word/media/hatch" + (i + 1) + ".bmp", UriKind.Relative), "image/bmp");
                    using (Stream stream = image.GetStream(FileMode.Create))
                        WriteHatchBitmap(stream, HatchPatterns[i]);
                    docXVar.arrHatchIds[i] = i + 1;
                    main.CreateRelationship(image.Uri, TargetMode.Internal, ImageRelationship, "rIdHatch" + (i + 1));
                }

                // The using disposes the writer, and so closes the part stream, once the body is
                // done; every Module1 call that is given docXVar during the body can reach this
                // writer through it.
                using (docXVar.MainPartWriter = new XmlTextWriter(main.GetStream(FileMode.Create), System.Text.Encoding.UTF8))
                {
                    XmlTextWriter writer = docXVar.MainPartWriter;
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("w:document");
                    // The namespaces are declared by hand as attributes, since every element name
                    // in the body is written with its prefix as a plain string.
                    writer.WriteAttributeString("xmlns:w", Wordml);
                    writer.WriteAttributeString("xmlns:r", RelationshipsNs);
                    writer.WriteAttributeString("xmlns:v", "urn:schemas-microsoft-com:vml");
                    writer.WriteAttributeString("xmlns:o", "urn:schemas-microsoft-com:office:office");
                    writer.WriteStartElement("w:body");
                    for (int p = 0; p < pages.Count; p++)
                    {
                        DocxPage page = pages[p];
                        // The cast truncates: a 793-pixel width with dFactor 1.5 gives 1189, not
                        // 1189.5.
                        docXVar.uPageWidth = (int)(page.Width * dFactor);
                        docXVar.uPageHeight = (int)(page.Height * dFactor);
                        docXVar.xDpi = page.XDpi;
                        docXVar.yDpi = page.YDpi;
                        WritePage(docXVar, page);
                        // Every page but the last is followed by WritePageProperties and the last
                        // by WriteLastPageProperties; with an empty list only the last call runs,
                        // with page size and DPI still 0.
                        if (p < pages.Count - 1 && Module1.WritePageProperties(docXVar) != 1)
                            throw new InvalidOperationException("the page properties could not be written");
                    }
                    if (Module1.WriteLastPageProperties(docXVar) != 1)
                        throw new InvalidOperationException("the page properties could not be written");
                    // Closes w:body, then w:document.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
        }

        // The page's shapes go into its first paragraph, anchored to the page, and with them as frame text in text
        // boxes anchored to the page the texts that a flowing paragraph would put elsewhere (a text whose left is not
        // at the page's left edge, or that shares its baseline with another); the other texts follow, one paragraph
        // a line, from the top down.
        static unsafe void WritePage(DocxVariables docXVar, DocxPage page)
        {
            XmlTextWriter writer = docXVar.MainPartWriter;
            // Sorting by baseline then X before GroupBy gives groups in ascending baseline order
            // with each group's texts left to right, since GroupBy keeps the order in which keys
            // first appear. Example: texts at baseline 40 (X 100), 20 (X 0) and 40 (X 0) give the
            // lines [20: X 0] and [40: X 0, X 100].
            var lines = page.Texts.OrderBy(t => t.BaseLine).ThenBy(t => t.X).GroupBy(t => t.BaseLine).ToList();
            // A line becomes frames as a whole if it has more than one text or its leftmost text
            // is not at X 0; in the example the baseline-40 line goes to frames and only the
            // baseline-20 line stays.
            var frames = lines.Where(line => line.Count() > 1 || line.First().X != 0).SelectMany(line => line).ToList();
            // Checking each line's first text is enough, since frames holds either all texts of a
            // line or none of them.
            lines.RemoveAll(line => frames.Contains(line.First()));
            var logFont = new tagLOGFONTA();
            int previousBaseLine = -1;
            double previousY = 0;
            // Math.Max keeps at least one paragraph, so shapes and frames still have a paragraph
            // to go in when there are no texts or every text became a frame.
            for (int l = 0; l < Math.Max(1, lines.Count); l++)
            {
                Module1.BeginParagraph(docXVar);
                if (l < lines.Count)
                {
                    DocxPageText first = lines[l].First();
                    // The tallest font on the line sets the height passed to SetParagraphProp; the
                    // rest of the LOGFONT stays zero.
                    logFont.lfHeight = lines[l].Max(t => t.FontHeight);
                    // For the first line its own Y is passed as the previous Y and
                    // previousBaseLine is still -1; the last argument is 1 only for the first
                    // line.
                    Module1.SetParagraphProp(docXVar, l == 0 ? first.Y : previousY, first.Y, previousBaseLine, first.BaseLine, &logFont, 0, l == 0 ? 1 : 0);
                }
                // All shapes and frames go into the first paragraph, ahead of its runs. Each frame
                // is a rect of the text's width and font height at the text's corner, and each
                // z-index is 1024 above the previous frame's, so later frames stack over earlier
                // ones.
                if (l == 0)
                {
                    foreach (DocxPageShape shape in page.Shapes)
                        WriteShape(docXVar, page, shape);
                    // z-index as Word numbers the shapes in front of the text
                    for (int f = 0; f < frames.Count; f++)
                        WriteShape(docXVar, page, new DocxPageShape { Kind = "rect", X = frames[f].X, Y = frames[f].Y, Width = frames[f].Width, Height = frames[f].FontHeight, PenStyle = 5 },
                                   frames[f], 251659264 + 1024 * f);
                }
                if (l < lines.Count)
                {
                    foreach (DocxPageText text in lines[l])
                        WriteRun(docXVar, page, text);
                    // The key is the line's shared baseline; it and the line's first Y become the
                    // previous values for the next paragraph.
                    previousBaseLine = lines[l].Key;
                    previousY = lines[l].First().Y;
                }
                Module1.EndParagraph(docXVar);
            }
        }

        /// <summary>
        /// Colour and size are always written; fonts only when FontName is non-empty, and bold and
        /// italic as empty toggle elements.
        /// </summary>
        static void WriteRun(DocxVariables docXVar, DocxPage page, DocxPageText text)
        {
            XmlTextWriter writer = docXVar.MainPartWriter;
            CultureInfo cultureInfo = new CultureInfo("en-US");
            writer.WriteStartElement("w:r");
            writer.WriteStartElement("w:rPr");
            if (!string.IsNullOrEmpty(text.FontName))
            {
                writer.WriteStartElement("w:rFonts");
                writer.WriteAttributeString("w:ascii", text.FontName);
                writer.WriteAttributeString("w:hAnsi", text.FontName);
                writer.WriteEndElement();
            }
            if (text.Bold)
                writer.WriteElementString("w:b", "");
            if (text.Italic)
                writer.WriteElementString("w:i", "");
            writer.WriteStartElement("w:color");
            // The COLORREF is swapped to RGB first, so 0x000000FF is passed to ToHexString as
            // 0xFF0000.
            writer.WriteAttributeString("w:val", Module1.ToHexString(RgbFromColorRef(text.Color)));
            writer.WriteEndElement();
            writer.WriteStartElement("w:sz");
            // w:sz is in half-points, hence the doubling before rounding: a 10.5-point size
            // becomes 21.
            writer.WriteAttributeString("w:val", Convert.ToString((int)Math.Round(Module1.PixelsToPoints(text.FontHeight, docXVar.dFactor, page.YDpi) * 2), cultureInfo));
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("w:t");
            // preserve keeps leading and trailing spaces of the text in the run.
            writer.WriteAttributeString("xml:space", "preserve");
            writer.WriteString(text.Text);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // One VML shape, anchored to the page, with its pen as a v:stroke and its brush as a v:fill; a text's box
        // with the text as its frame text (a paragraph with no inset).
        static unsafe void WriteShape(DocxVariables docXVar, DocxPage page, DocxPageShape shape, DocxPageText text = null, int zIndex = 0)
        {
            XmlTextWriter writer = docXVar.MainPartWriter;
            CultureInfo cultureInfo = new CultureInfo("en-US");
            // Both converters go through float and PixelsToPoints with the page's DPI for their
            // own axis and the save's dFactor, and append pt; en-US keeps '.' as the decimal
            // point.
            Func<double, string> x = v => Convert.ToString(Module1.PixelsToPoints((float)v, docXVar.dFactor, page.XDpi), cultureInfo) + "pt";
            Func<double, string> y = v => Convert.ToString(Module1.PixelsToPoints((float)v, docXVar.dFactor, page.YDpi), cultureInfo) + "pt";
            string anchor = "position:absolute;mso-position-horizontal-relative:page;mso-position-vertical-relative:page";
            // box serves rect and ellipse; a line uses from and to instead, and polylines only the
            // anchor plus their points.
            string box = anchor + ";margin-left:" + x(shape.X) + ";margin-top:" + y(shape.Y) + ";width:" + x(shape.Width) + ";height:" + y(shape.Height);
            writer.WriteStartElement("w:r");
            writer.WriteStartElement("w:pict");
            switch (shape.Kind)
            {
                case "line":
                    writer.WriteStartElement("v:line");
                    writer.WriteAttributeString("style", anchor);
                    writer.WriteAttributeString("from", x(shape.X) + "," + y(shape.Y));
                    writer.WriteAttributeString("to", x(shape.X2) + "," + y(shape.Y2));
                    break;
                case "rect":
                    writer.WriteStartElement("v:rect");
                    // Only a frame's rect carries a z-index; the page's own shapes keep the
                    // default stacking.
                    writer.WriteAttributeString("style", text == null ? box : box + ";z-index:" + zIndex);
                    break;
                case "ellipse":
                    writer.WriteStartElement("v:oval");
                    writer.WriteAttributeString("style", box);
                    break;
                // Any Kind not matched above, not only polyline and polygon, is drawn from Points;
                // an arc computes its points first.
                default:
                    double[] coordinates = shape.Kind == "arc" ? ArcPoints(shape) : shape.Points;
                    var points = new List<string>();
                    // Coordinates are taken in x, y pairs; an odd trailing value is skipped.
                    for (int i = 0; i + 1 < coordinates.Length; i += 2)
                        points.Add(x(coordinates[i]) + "," + y(coordinates[i + 1]));
                    // A polygon is closed by repeating its first point at the end.
                    if (shape.Kind == "polygon")
                        points.Add(points[0]);
                    writer.WriteStartElement("v:polyline");
                    writer.WriteAttributeString("style", anchor);
                    writer.WriteAttributeString("points", string.Join(",", points));
                    break;
            }
            // All attributes come before WritePenStyle and the v:fill element, since XmlTextWriter
            // cannot add attributes to an element once content has been written into it.
            writer.WriteAttributeString("strokecolor", "#" + Module1.ToHexString(RgbFromColorRef(shape.PenColor)));
            // The pen width uses the horizontal DPI whatever the stroke's direction.
            writer.WriteAttributeString("strokeweight", x(shape.PenWidth));
            writer.WriteAttributeString("filled", shape.Filled ? "t" : "f");
            if (shape.Filled)
                writer.WriteAttributeString("fillcolor", "#" + Module1.ToHexString(RgbFromColorRef(shape.FillColor)));
            var pen = new tagLOGPEN { lopnStyle = (uint)shape.PenStyle };
            Module1.WritePenStyle(docXVar, &pen);
            // A pattern fill needs both Filled and a hatch of 0 or more; a solid brush only sets
            // fillcolor above.
            if (shape.Filled && shape.Hatch >= 0)
            {
                writer.WriteStartElement("v:fill");
                writer.WriteAttributeString("r:id", "rIdHatch" + Module1.GetHatchId(docXVar, (uint)shape.Hatch));
                writer.WriteAttributeString("type", "pattern");
                writer.WriteAttributeString("color2", "#ffffff");
                writer.WriteEndElement();
            }
            if (text != null)
            {
                writer.WriteStartElement("v:textbox");
                writer.WriteAttributeString("inset", "0,0,0,0");
                writer.WriteStartElement("w:txbxContent");
                var logFont = new tagLOGFONTA { lfHeight = text.FontHeight };
                Module1.BeginParagraph(docXVar);
                // Unlike the first flowing line, this call passes 1 as the sixth argument; the
                // text's own Y serves as both positions and the previous baseline is -1.
                Module1.SetParagraphProp(docXVar, text.Y, text.Y, -1, text.BaseLine, &logFont, 1, 1);
                WriteRun(docXVar, page, text);
                Module1.EndParagraph(docXVar);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // Closes the shape element, w:pict and w:r, in that order.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // An arc as the points of its ellipse, every 5 degrees at most, from its start angle over its sweep once
        // the angles are fixed (the start within 360 degrees, the sweep counter-clockwise).
        static unsafe double[] ArcPoints(DocxPageShape shape)
        {
            double start = shape.StartAngle, sweep = shape.SweepAngle;
            // The angles are passed by address so FixStartAndSweepAngles can replace both before
            // the steps are counted.
            Module1.FixStartAndSweepAngles(&start, &sweep);
            // No step exceeds 5 degrees: a 90-degree sweep gives 18 steps and 19 points, a
            // 92-degree sweep 19 steps of about 4.84 degrees, and a zero sweep still 1 step with
            // two equal points.
            int steps = Math.Max(1, (int)Math.Ceiling(sweep / 5.0));
            var points = new double[2 * (steps + 1)];
            for (int i = 0; i <= steps; i++)
            {
                double angle = (start + sweep * i / steps) * Math.PI / 180.0;
                points[2 * i] = shape.X + shape.Width / 2 * (1 + Math.Cos(angle));
                // Y subtracts the sine because pixel Y grows downward, so rising angles run
                // counter-clockwise on the page; angle 0 lands at (X + Width, Y + Height / 2), the
                // middle of the box's right side.
                points[2 * i + 1] = shape.Y + shape.Height / 2 * (1 - Math.Sin(angle));
            }
            return points;
        }

        // COLORREF 0x00BBGGRR to the 0xRRGGBB that ToHexString writes.
        static int RgbFromColorRef(uint color)
        {
            // Red and blue swap and green stays: 0x00112233 becomes 0x332211; the top byte is
            // dropped.
            return (int)(((color & 0xFF) << 16) | (color & 0xFF00) | ((color >> 16) & 0xFF));
        }

        // An 8 x 8 one-bit BMP: the pattern's set bits in black (palette entry 0), the rest white.
        static unsafe void WriteHatchBitmap(Stream stream, byte[] pattern)
        {
            // Entry 0 keeps the default all-zero value, black; entry 1 is white.
            var rgbQuads = new tagRGBQUAD[2];
            rgbQuads[1] = new tagRGBQUAD { rgbRed = 255, rgbGreen = 255, rgbBlue = 255 };
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            // File size: 14-byte file header, 40-byte info header, 8-byte two-entry palette and 32
            // bytes of pixels (8 rows padded to 4 bytes each); a reserved zero and the pixel data
            // offset, 62, follow.
            writer.Write(14 + 40 + 8 + 32);
            writer.Write(0);
            writer.Write(14 + 40 + 8);
            // Info header: its size, 8 x 8 pixels with a positive height so rows are stored
            // bottom-up, one plane, one bit a pixel, no compression, 32 bytes of image, the
            // resolution, and two palette colours.
            writer.Write(40);
            writer.Write(8);
            writer.Write(8);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(0);
            writer.Write(32);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(2);
            writer.Write(0);
            var palette = new byte[8];
            fixed (tagRGBQUAD* src = rgbQuads)
            fixed (byte* dest = palette)
                Module1.CopyRgbQuads((tagRGBQUAD*)dest, src, 8);
            writer.Write(palette);
            // Rows go from 7 down to 0 for the bottom-up order; each byte is inverted so the
            // pattern's set bits become index 0, black, and three zero bytes pad each row to 4
            // bytes.
            for (int row = 7; row >= 0; row--)
            {
                writer.Write((byte)~pattern[row]);
                writer.Write(new byte[3]);
            }
            // Flushed but not disposed: disposing the BinaryWriter would close the part stream,
            // which the caller's using closes instead.
            writer.Flush();
        }
    }
}
