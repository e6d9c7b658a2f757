// 002_target: pictures (inline, anchored, cropped), VML shapes and text boxes on the page drawn, through
// the start as the host calls it. Defaults as in DocxLayoutTests: Letter, 1" margins (body from 96,96), characters of
// 7 px, lines of 13 px (ascent 10) at 96 DPI.
extern alias target;
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using target::DocXFilter;
using Xunit;

public unsafe class DocxDrawingTests
{
    const string DrawingNs = "xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"";
    const string VmlNs = "xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"";
    const string Page = "mso-position-horizontal-relative:page;mso-position-vertical-relative:page";

    // a PNG (rIdPng, 40x20 px) and a JPEG (rIdJpg, 300x200 px): their headers, all the stand-in reads
    static string Write(string body)
    {
        string path = DocxSample.Write(body, theme: false);
        byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 40, 0, 0, 0, 20, 8, 2, 0, 0, 0 };
        byte[] jpg = { 0xFF, 0xD8, 0xFF, 0xE0, 0, 4, 0, 0, 0xFF, 0xC0, 0, 11, 8, 0, 200, 1, 44, 1, 1, 0x11, 0, 0xFF, 0xD9 };
        using (var doc = WordprocessingDocument.Open(path, true))
        {
            doc.MainDocumentPart.AddImagePart(ImagePartType.Png, "rIdPng").FeedData(new MemoryStream(png));
            doc.MainDocumentPart.AddImagePart(ImagePartType.Jpeg, "rIdJpg").FeedData(new MemoryStream(jpg));
        }
        return path;
    }

    static string[] Draw(string path, int page = 1)
    {
        // The engine outlives the filter: the filter is disposed before Calls is read, and Calls
        // is read before the engine's Dispose at the method's end.
        using var engine = new RecordingEngine();
        using (DocxFilter filter = DocxFilter.Open(path, 96, engine.Handle))
            filter.DrawPage(page);
        // Measuring calls are dropped so tests can count and index the drawing calls alone, as
        // calls.Take(3) does below.
        return engine.Calls.Where(c => !c.StartsWith("GetDrawTextExtent")).ToArray();
    }

    static string Graphic(string rId, string crop = "") => "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic><pic:nvPicPr><pic:cNvPr id=\"0\" name=\"i\"/><pic:cNvPicPr/></pic:nvPicPr>"
        + $"<pic:blipFill><a:blip r:embed=\"{rId}\"/>{crop}<a:stretch><a:fillRect/></a:stretch></pic:blipFill><pic:spPr/></pic:pic></a:graphicData></a:graphic>";

    // EMU: 9525 a pixel at 96 DPI
    static string Inline(string rId, int width, int height, string crop = "") => $"<w:r><w:drawing {DrawingNs}><wp:inline><wp:extent cx=\"{width * 9525}\" cy=\"{height * 9525}\"/><wp:docPr id=\"1\" name=\"p\"/>{Graphic(rId, crop)}</wp:inline></w:drawing></w:r>";

    /// <summary>
    /// dist is in EMU like the extent, so dist 12 puts 114300 between the picture and the text on
    /// each side.
    /// </summary>
    static string Anchor(string rId, int width, int height, string positionH, string positionV, string wrap = "<wp:wrapSquare wrapText=\"bothSides\"/>", int dist = 0)
        => $"<w:r><w:drawing {DrawingNs}><wp:anchor distT=\"0\" distB=\"0\" distL=\"{dist * 9525}\" distR=\"{dist * 9525}\" simplePos=\"0\" relativeHeight=\"1\" behindDoc=\"0\" locked=\"0\" layoutInCell=\"1\" allowOverlap=\"1\">"
            + $"<wp:simplePos x=\"0\" y=\"0\"/>{positionH}{positionV}<wp:extent cx=\"{width * 9525}\" cy=\"{height * 9525}\"/>{wrap}<wp:docPr id=\"2\" name=\"a\"/>{Graphic(rId)}</wp:anchor></w:drawing></w:r>";

    /// <summary>
    /// posOffset is in EMU too: 20 px gives 190500.
    /// </summary>
    static string Offset(string axis, string relativeFrom, int px) => $"<wp:position{axis} relativeFrom=\"{relativeFrom}\"><wp:posOffset>{px * 9525}</wp:posOffset></wp:position{axis}>";

    static string T(string text) => $"<w:r><w:t xml:space=\"preserve\">{text}</w:t></w:r>";

    static string Pict(string shape) => $"<w:r><w:pict {VmlNs}>{shape}</w:pict></w:r>";

    /// <summary>
    /// The words cycle through word0 to word9, 5 characters each, so n words take 42n - 7 px.
    /// Fifteen words fit the 624 px column, at 623 px.
    /// </summary>
    static string Words(int n) => string.Join(" ", Enumerable.Range(0, n).Select(k => "word" + k % 10));

    static string[] Texts(string[] calls) => calls.Where(c => c.StartsWith("ExtTextOutW ")).ToArray();

    /// <summary>
    /// Single throws unless the text is drawn exactly once, as one whole run.
    /// </summary>
    static string Text(string[] calls, string text) => calls.Single(c => c.StartsWith("ExtTextOutW ") && c.EndsWith(" text=" + text));

    static string Image(string[] calls, int k = 0) => calls.Where(c => c.StartsWith("GdipDrawImageRectI ")).ElementAt(k);

    [Fact]
    public void InlinePicturesStandOnTheBaselineAndWrapLikeWords()
    {
        // "Ab", a 96x48 picture, "cd": the line is 48 + 3 px high, the text's baseline at the picture's bottom
        string[] calls = Draw(Write($"<w:p>{T("Ab")}{Inline("rIdPng", 96, 48)}{T("cd")}</w:p>"));
        // "Ab" is 14 px wide, so the picture starts at 110. The baseline is the picture's bottom
        // at 144, and text is drawn from its top at 144 - 10. "cd" follows at 110 + 96.
        Assert.Equal("GdipDrawImageRectI x=110 y=96 w=96 h=48 imageWidth=40 imageHeight=20", Image(calls));
        Assert.StartsWith("ExtTextOutW x=96 y=134 ", Text(calls, "Ab"));
        Assert.StartsWith("ExtTextOutW x=206 y=134 ", Text(calls, "cd"));

        // a picture wider than what is left of the line starts the next one; the text after it goes on beside it
        calls = Draw(Write($"<w:p>{T(Words(12))}{Inline("rIdJpg", 200, 20)}{T("end")}</w:p>"));
        Assert.Equal("GdipDrawImageRectI x=96 y=109 w=200 h=20 imageWidth=300 imageHeight=200", Image(calls));
        Assert.StartsWith("ExtTextOutW x=296 y=119 ", Text(calls, "end"));
    }

    [Fact]
    public void AnchoredPicturesTakeTheirPlaceAndTextWrapsAroundThem()
    {
        // relative to the column and the paragraph, square wrapping 12 px off its sides: the lines beside it start
        // right of it (96 + 96 + 12), those below it at the margin; the text goes on in order
        string[] calls = Draw(Write($"<w:p>{Anchor("rIdJpg", 96, 96, Offset("H", "column", 0), Offset("V", "paragraph", 0), dist: 12)}{T(Words(150))}</w:p>"));
        Assert.Equal("GdipDrawImageRectI x=96 y=96 w=96 h=96 imageWidth=300 imageHeight=200", Image(calls));
        string[] texts = Texts(calls);
        // A call's third field is y=<value>.
        double Y(string c) => double.Parse(c.Split(' ')[2].Substring(2));
        Assert.All(texts.Where(c => Y(c) < 192), c => Assert.StartsWith("ExtTextOutW x=204 ", c));
        Assert.All(texts.Where(c => Y(c) >= 192), c => Assert.StartsWith("ExtTextOutW x=96 ", c));
        // Eight line tops lie above the picture's bottom at 96 + 96: 96, 109, and so on up to 187.
        Assert.Equal(8, texts.Count(c => Y(c) < 192));
        Assert.Equal(Words(150).Split(' '), texts.SelectMany(c => c.Substring(c.IndexOf(" text=") + 6).Split(' ', StringSplitOptions.RemoveEmptyEntries)));
        // paginating wraps the lines too: the lines the picture adds push the paragraph after onto the next page
        string fillers = string.Concat(Enumerable.Range(0, 59).Select(k => $"<w:p>{T("f")}</w:p>"));
        // The body holds 864 / 13 = 66 lines, so the fillers leave 7. Unwrapped, the 90 words take
        // 6 lines of 15 words and "after" would still fit. Beside the 200 px picture fewer words
        // fit on a line, so "after" lands on page 2's second line (96 + 13).
        calls = Draw(Write($"{fillers}<w:p>{Anchor("rIdJpg", 200, 60, Offset("H", "column", 0), Offset("V", "paragraph", 0))}{T(Words(90))}</w:p><w:p>{T("after")}</w:p>"), 2);
        Assert.StartsWith("ExtTextOutW x=96 y=109 ", Text(calls, "after"));

        // top and bottom: the text below the picture (the first line's ascent grows to its bottom)
        calls = Draw(Write($"<w:p>{Anchor("rIdPng", 96, 50, Offset("H", "column", 200), Offset("V", "paragraph", 0), "<wp:wrapTopAndBottom/>")}{T("below")}</w:p>"));
        // 146 is the picture's bottom, 96 + 50.
        Assert.StartsWith("ExtTextOutW x=96 y=146 ", Text(calls, "below"));

        // a VML shape that text wraps around (w10:wrap), 48 px high at the paragraph's top: 4 lines beside it
        calls = Draw(Write($"<w:p>{Pict("<v:rect style=\"position:absolute;width:72pt;height:36pt;z-index:1\"><w10:wrap xmlns:w10=\"urn:schemas-microsoft-com:office:word\" type=\"square\"/></v:rect>")}{T(Words(150))}</w:p>"));
        // 72pt by 36pt is 96 by 48 px, at 4/3 px a point. The lines at 96, 109, 122 and 135 start
        // above its bottom at 144.
        Assert.Contains("AddDrawRectangle pen=1 brush=2 x=96 y=96 w=96 h=48", calls);
        Assert.Equal(4, Texts(calls).Count(c => c.StartsWith("ExtTextOutW x=192 ")));

        // relative to the page, centred, and to the margin 20 px down, on a second paragraph; no wrapping: the text keeps the column
        calls = Draw(Write($"<w:p>{T("first")}</w:p><w:p>{Anchor("rIdPng", 100, 50, "<wp:positionH relativeFrom=\"page\"><wp:align>center</wp:align></wp:positionH>", Offset("V", "margin", 20), "<wp:wrapNone/>")}{T(Words(20))}</w:p>"));
        // Centred on the 816 px page: (816 - 100) / 2 = 358. The vertical position is the margin's
        // top, 96, plus 20.
        Assert.Equal("GdipDrawImageRectI x=358 y=116 w=100 h=50 imageWidth=40 imageHeight=20", Image(calls));
        Assert.All(Texts(calls), c => Assert.StartsWith("ExtTextOutW x=96 ", c));

        // anchored to a line and to the right margin's edge of the page, the picture is drawn on the page of its paragraph only
        string path = Write($"<w:p>{T("one")}</w:p><w:p><w:pPr><w:pageBreakBefore/></w:pPr>{T("two")}{Anchor("rIdPng", 30, 10, "<wp:positionH relativeFrom=\"margin\"><wp:align>right</wp:align></wp:positionH>", Offset("V", "line", 5), "<wp:wrapNone/>")}</w:p>");
        Assert.DoesNotContain(Draw(path, 1), c => c.StartsWith("GdipDrawImageRectI"));
        // 690 = 96 + 624 - 30, the column's right edge less the width. 101 is page 2's first line
        // top, 96, plus 5.
        Assert.Equal("GdipDrawImageRectI x=690 y=101 w=30 h=10 imageWidth=40 imageHeight=20", Image(Draw(path, 2)));

        // a picture and a VML shape 26 px high anchored to their line, the second (y 109): of the lines after it, the one
        // at 122 is beside it, the one at 135 below it
        foreach (string shape in new[] { Anchor("rIdJpg", 96, 26, Offset("H", "column", 0), Offset("V", "line", 0)),
            Pict("<v:rect style=\"position:absolute;width:72pt;height:19.5pt;z-index:1;mso-position-vertical-relative:line\"><w10:wrap xmlns:w10=\"urn:schemas-microsoft-com:office:word\" type=\"square\"/></v:rect>") })
            Assert.Equal(new[] { "ExtTextOutW x=192 y=122 " }, Texts(Draw(Write($"<w:p>{T(Words(20))}{shape}{T(Words(60))}</w:p>"))).Where(c => c.StartsWith("ExtTextOutW x=192 ")).Select(c => c.Substring(0, 24)));
    }

    [Fact]
    public void ACroppedPictureShowsItsSourceRectangleInItsExtent()
    {
        // a quarter cut off left and right, a tenth off the top: only the kept part of the 40x20 px image (10,2 20x18)
        // is drawn, on the 96x96 extent
        string[] calls = Draw(Write($"<w:p>{T("Crop")}{Inline("rIdPng", 96, 96, "<a:srcRect l=\"25000\" t=\"10000\" r=\"25000\"/>")}</w:p>"));
        // srcRect is in thousandths of a percent. 25000 is 25% of 40, so 10 comes off each side,
        // leaving 20. 10000 is 10% of 20, so 2 comes off the top, leaving 18. The picture follows
        // "Crop" at 96 + 28.
        Assert.Equal("GdipDrawImageRectRectI x=124 y=96 w=96 h=96 srcX=10 srcY=2 srcW=20 srcH=18 imageWidth=40 imageHeight=20", calls.Single(c => c.StartsWith("GdipDrawImage")));
        // The 96 px picture puts the baseline at 192, and the text's top is 10 above it.
        Assert.StartsWith("ExtTextOutW x=96 y=182 ", Text(calls, "Crop"));
    }

    [Fact]
    public void VmlShapesAreDrawnAtTheirStylesPlaceWithTheirFillAndStroke()
    {
        string body = "<w:p>" + Pict($"<v:rect style=\"position:absolute;margin-left:100pt;margin-top:500pt;width:72pt;height:36pt;z-index:1;{Page}\" fillcolor=\"#ff0000\" strokecolor=\"blue\" strokeweight=\"2pt\"/>")
            + Pict($"<v:oval style=\"position:absolute;margin-left:15pt;margin-top:30pt;width:60pt;height:30pt;z-index:2\" fillcolor=\"#00ff00\" stroked=\"f\"/>")
            + Pict($"<v:roundrect style=\"position:absolute;margin-left:300pt;margin-top:500pt;width:60pt;height:30pt;z-index:3;mso-position-horizontal-relative:margin;mso-position-vertical-relative:margin\" arcsize=\"0.25\"><v:fill on=\"f\"/><v:stroke color=\"#808080\" dashstyle=\"dash\"/></v:roundrect>")
            + Pict($"<v:line style=\"position:absolute;z-index:4;{Page}\" from=\"72pt,600pt\" to=\"144pt,648pt\" strokecolor=\"#808080\"/>")
            + Pict($"<v:shape style=\"position:absolute;margin-left:400pt;margin-top:550pt;width:75pt;height:75pt;z-index:5;{Page}\" coordsize=\"100,100\" path=\"m0,0l100,0,100,100c50,100,0,50,0,0xe\" fillcolor=\"#0000ff\"/>")
            + Pict("<v:shapetype id=\"_x0000_t4\" coordsize=\"200,200\" path=\"m100,l,100,100,200,200,100xe\"/>"
                + $"<v:shape type=\"#_x0000_t4\" style=\"position:absolute;margin-left:0;margin-top:0;width:40px;height:40px;z-index:6;{Page}\" fillcolor=\"#ffff00\" stroked=\"f\"/>")
            + Pict($"<v:shape style=\"position:absolute;width:100px;height:100px;z-index:7;{Page}\" coordsize=\"100,100\" path=\"m0,0qx100,100ar0,0,100,100,0,0,0,0nfe\" filled=\"f\"/>")
            + T("shapes") + "</w:p>";
        string[] calls = Draw(Write(body));
        // Points become pixels at 4/3: 100pt,500pt is 133.333,666.667, and the 2pt stroke gives a
        // pen 3 wide. Pens and brushes share one counter of ids and are set just before the first
        // shape using them. An id of 0 means none, with stroke or fill off.
        Assert.Equal(new[] { "SetDrawPen id=1 color=#0000FF width=3 style=0", "SetDrawBrush id=2 color=#FF0000 style=0 hatch=0", "AddDrawRectangle pen=1 brush=2 x=133.333 y=666.667 w=96 h=48" }, calls.Take(3));
        // the oval relative to the column (96 + 20) and the paragraph (96 + 40)
        Assert.Contains("AddDrawEllipse pen=0 brush=3 x=116 y=136 w=80 h=40", calls);
        Assert.Contains("SetDrawBrush id=3 color=#00FF00 style=0 hatch=0", calls);
        // Relative to the margin, the shape sits at 96 + 400 and 96 + 666.667. An arcsize of 0.25
        // of the shorter side, 40, gives corners of 10. The dash gives pen style 1, and fill off
        // gives brush 0.
        Assert.Contains("AddDrawRoundRect pen=4 brush=0 x=496 y=762.667 w=80 h=40 ew=10 eh=10", calls);
        Assert.Contains("SetDrawPen id=4 color=#808080 width=1 style=1", calls);
        // from and to are page points: 72pt,600pt is 96,800.
        Assert.Contains("AddDrawLine pen=5 x1=96 y1=800 x2=192 y2=864", calls);
        // coordsize 100 over 75pt (100 px) maps one to one onto the shape at 533,733, rounded to
        // whole pixels. The shape type's 200 units over 40 px scale by 0.2, and an omitted number
        // counts as 0.
        Assert.Contains("AddDrawPolyDraw pen=6 brush=7 n=6 fill=0 segments=M533,733;L633,733;L633,833;C583,833,533,783,533,733;Z", calls);
        // the path of the shape type, in its coordinate space
        Assert.Contains("AddDrawPolyDraw pen=0 brush=8 n=4 fill=0 segments=M20,0;L0,20;L20,40;L40,20;Z", calls);
        // a quadrant curve goes straight to its point, an arc is left out
        Assert.Contains("AddDrawPolyDraw pen=9 brush=0 n=2 fill=0 segments=M0,0;L100,100", calls);
        // Absolutely placed shapes take no room in the flow, so the text starts at the body's
        // corner.
        Assert.StartsWith("ExtTextOutW x=96 y=96 ", Text(calls, "shapes"));
    }

    [Fact]
    public void TextBoxesHoldTheirParagraphsAndLinkedBoxesGoOn()
    {
        // The shape type's path is a rectangle over its coordsize, so each box draws as a
        // four-point path of its own bounds.
        string type = "<v:shapetype id=\"_x0000_t202\" coordsize=\"21600,21600\" path=\"m,l,21600r21600,l21600,xe\"/>";
        // Boxes sit 300pt (400 px) across and are 150pt (200 px) wide. The inset of 6pt and 3pt
        // puts text 8 px in and 4 px down, with none on the right.
        string Box(string id, int top, int height, string style, string paragraphs) => $"<v:shape id=\"{id}\" type=\"#_x0000_t202\" style=\"position:absolute;margin-left:300pt;margin-top:{top}pt;width:150pt;height:{height}pt;z-index:1;{Page}\" fillcolor=\"#ffff00\">"
            + $"<v:textbox style=\"{style}\" inset=\"6pt,3pt,0,0\"><w:txbxContent>{paragraphs}</w:txbxContent></v:textbox></v:shape>";
        // in mc:AlternateContent's fallback (ProcessAlternateContent); the text after the box goes on in its paragraph
        string body = $"<w:p>{T("before")}<w:r><mc:AlternateContent xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\"><mc:Fallback><w:pict {VmlNs}>{type}"
            + Box("tb1", 600, 80, "", "<w:p><w:r><w:t>First box paragraph</w:t></w:r></w:p><w:p><w:pPr><w:jc w:val=\"right\"/></w:pPr><w:r><w:t>Second</w:t></w:r></w:p>")
            + $"</w:pict></mc:Fallback></mc:AlternateContent></w:r>{T("after")}</w:p>";
        string[] calls = Draw(Write(body));
        // 80pt is 106.667 px, drawn to 907.
        Assert.Contains("AddDrawPolyDraw pen=2 brush=3 n=4 fill=0 segments=M400,800;L400,907;L600,907;L600,800;Z", calls);
        Assert.StartsWith("ExtTextOutW x=408 y=804 ", Text(calls, "First box paragraph"));
        // Right-aligned with no right inset: 600 - 6 * 7 = 558, one 13 px line below the first.
        Assert.StartsWith("ExtTextOutW x=558 y=817 ", Text(calls, "Second"));
        // The box takes no room in the flow: "after" follows "before" at 96 + 42.
        Assert.StartsWith("ExtTextOutW x=138 y=96 ", Text(calls, "after"));

        // a box that fits its shape to its text: two lines and the inset (4 px) high
        calls = Draw(Write($"<w:p>{Pict(type + Box("tbF", 600, 200, "mso-fit-shape-to-text:t", "<w:p><w:r><w:t>A</w:t></w:r></w:p><w:p><w:r><w:t>B</w:t></w:r></w:p>"))}</w:p>"));
        // Two 13 px lines plus the 4 px top inset give 800 + 30.
        Assert.Contains("AddDrawPolyDraw pen=1 brush=2 n=4 fill=0 segments=M400,800;L400,830;L600,830;L600,800;Z", calls);
        // a table in it, which a box does not lay out, adds no height
        calls = Draw(Write($"<w:p>{Pict(type + Box("tbF", 600, 200, "mso-fit-shape-to-text:t", "<w:p><w:r><w:t>A</w:t></w:r></w:p><w:tbl><w:tr><w:tc><w:p/></w:tc></w:tr></w:tbl><w:p><w:r><w:t>B</w:t></w:r></w:p>"))}</w:p>"));
        Assert.Contains("AddDrawPolyDraw pen=1 brush=2 n=4 fill=0 segments=M400,800;L400,830;L600,830;L600,800;Z", calls);

        // a box too short for its text: the paragraphs that do not fit go to the box it names (mso-next-textbox)
        string paragraphs = string.Concat(Enumerable.Range(1, 4).Select(k => $"<w:p><w:r><w:t>L{k}</w:t></w:r></w:p>"));
        // 23pt is 30.667 px. After the 4 px inset, two 13 px lines fit (804, 817). L3 and L4 go on
        // in tbB, from 700pt = 933.333 plus the 4 px inset.
        body = $"<w:p>{Pict(type + Box("tbA", 600, 23, "mso-next-textbox:#tbB", paragraphs))}{Pict(Box("tbB", 700, 40, "", "<w:p/>"))}</w:p>";
        calls = Draw(Write(body));
        Assert.Equal(new[] { "L1", "L2", "L3", "L4" }, Texts(calls).Select(c => c.Substring(c.IndexOf(" text=") + 6)));
        Assert.StartsWith("ExtTextOutW x=408 y=804 ", Text(calls, "L1"));
        Assert.StartsWith("ExtTextOutW x=408 y=817 ", Text(calls, "L2"));
        Assert.StartsWith("ExtTextOutW x=408 y=937 ", Text(calls, "L3"));
    }
}
