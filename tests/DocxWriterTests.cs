using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AlviVik;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using Xunit;

public class DocxWriterTests
{
    static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    static readonly XNamespace V = "urn:schemas-microsoft-com:vml";

    // Saves the pages through the writer's start, checks it with the Open XML SDK's validator and reads the main part back.
    static XDocument SaveAndOpen(params DocxPage[] pages)
    {
        // A random name keeps tests that run in parallel from sharing a file; the finally block
        // deletes it even when an assertion fails.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
        try
        {
            DocxWriter.Save(path, pages);
            using (var document = WordprocessingDocument.Open(path, false))
            {
                Assert.NotNull(document.MainDocumentPart.ThemePart);
                // Six image parts are expected in every saved file, even one whose pages have no
                // shapes.
                Assert.Equal(6, document.MainDocumentPart.ImageParts.Count());
                Assert.Empty(new OpenXmlValidator().Validate(document));
                using (var stream = document.MainDocumentPart.GetStream())
                    return XDocument.Load(stream);
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    static DocxPageText Text(string text, double y, int baseLine, int height = 16) =>
        new DocxPageText { X = 0, Y = y, BaseLine = baseLine, FontHeight = height, FontName = "Arial", Color = 0x0000FF, Text = text };

    [Fact]
    public void PagesBecomeSectionsWithTheirTextLinesInOrder()
    {
        var first = new DocxPage { Width = 816, Height = 1056 };
        first.Texts.Add(Text("world", 40, 56));
        first.Texts.Add(Text("Hello", 40, 56));
        // X = 5 px at 96 dpi gives the 3.75pt margin-left checked below; Y = 40 px gives 30pt.
        first.Texts[1].X = 5;
        first.Texts.Add(Text("Second line", 100, 116));
        var second = new DocxPage { Width = 600, Height = 300, XDpi = 150, YDpi = 150 };
        second.Texts.Add(Text("Page two", 20, 36));

        XDocument document = SaveAndOpen(first, second);

        // the texts that share a baseline each in a text box at its place, in the first paragraph with the next line
        var paragraphs = document.Descendants(W + "p").Where(p => p.Elements(W + "r").Elements(W + "t").Any())
            .Select(p => string.Join("|", p.Elements(W + "r").Elements(W + "t").Select(t => t.Value))).ToList();
        Assert.Equal(new[] { "Second line", "world", "Hello", "Page two" }, paragraphs);
        XElement hello = document.Descendants(V + "rect").Single(r => r.Descendants(W + "t").Single().Value == "Hello");
        Assert.StartsWith("position:absolute;mso-position-horizontal-relative:page;mso-position-vertical-relative:page;margin-left:3.75pt;margin-top:30pt;",
                          (string)hello.Attribute("style"));
        var sizes = document.Descendants(W + "pgSz").Select(s => (string)s.Attribute(W + "w") + "x" + (string)s.Attribute(W + "h")).ToList();
        // Twips from pixels and dpi: 816 px at the default 96 dpi is 8.5 in, 12240; 600 px at 150
        // dpi is 4 in, 5760.
        Assert.Equal(new[] { "12240x15840", "5760x2880" }, sizes);
        // The colour's low byte is taken as red, so the 0x0000FF given to every text comes out as
        // ff0000.
        Assert.Equal("ff0000", (string)document.Descendants(W + "color").First().Attribute(W + "val"));
        // w:sz is in half-points: 16 px at 96 dpi is 12pt, so 24.
        Assert.Equal("24", (string)document.Descendants(W + "sz").First().Attribute(W + "val"));
    }

    [Fact]
    public void SpacingBeforeComesFromTheBaselinesAndTheFontHeight()
    {
        var page = new DocxPage { Width = 816, Height = 1056 };
        page.Texts.Add(Text("top", 96, 112));
        // A gap of 88 px from the baseline at 112 gives 0.6 × 88 = 52.8 px, 792 twips.
        page.Texts.Add(Text("far", 200, 216));
        page.Texts.Add(Text("near", 218, 234));
        var next = new DocxPage { Width = 816, Height = 1056 };
        // 29.3333 px is 439.9995 twips, which must be written as 440.
        next.Texts.Add(Text("at a third of a pixel", 29.3333, 45));

        var spacing = SaveAndOpen(page, next).Descendants(W + "spacing").ToList();

        // The first line: its top in twips; then 0.6 of the gap between the previous baseline and this line's top;
        // whole twips (a fraction is no valid w:before)
        Assert.Equal(new[] { "1440", "792", "0", "440" }, spacing.Select(s => (string)s.Attribute(W + "before")));
        // single line spacing, in values a reader takes (an empty w:line hid the text, lineRule "single" is no rule)
        Assert.All(spacing, s => Assert.Equal("auto/240", (string)s.Attribute(W + "lineRule") + "/" + (string)s.Attribute(W + "line")));
    }

    [Fact]
    public void ShapesCarryTheirPenDashStyleHatchAndArcAngles()
    {
        var page = new DocxPage { Width = 816, Height = 1056 };
        page.Shapes.Add(new DocxPageShape { Kind = "line", X = 0, Y = 0, X2 = 96, Y2 = 96, PenStyle = 1, PenColor = 0x00FF00 });
        page.Shapes.Add(new DocxPageShape { Kind = "rect", X = 96, Y = 96, Width = 192, Height = 96, PenStyle = 5, Filled = true, FillColor = 0xFF0000, Hatch = 3 });
        page.Shapes.Add(new DocxPageShape { Kind = "arc", X = 0, Y = 200, Width = 96, Height = 96, StartAngle = 450, SweepAngle = -90, PenStyle = 9 });

        XDocument document = SaveAndOpen(page);

        Assert.Equal(new[] { "shortdash", null, "solid" }, document.Descendants(V + "stroke").Select(s => (string)s.Attribute("dashstyle")));
        Assert.Equal("false", (string)document.Descendants(V + "stroke").ElementAt(1).Attribute("on"));
        // 96 px at 96 dpi is 72pt.
        Assert.Equal("72pt,72pt", (string)document.Descendants(V + "line").Single().Attribute("to"));
        XElement rect = document.Descendants(V + "rect").Single();
        Assert.Equal("#0000ff", (string)rect.Attribute("fillcolor"));
        // Hatch 3 is looked up under rIdHatch4.
        Assert.Equal("rIdHatch4", (string)rect.Element(V + "fill").Attribute(XNamespace.Get("http://schemas.openxmlformats.org/officeDocument/2006/relationships") + "id"));
        // 450 degrees sweeping -90: the arc from 0 to 90 degrees counter-clockwise, from 3 o'clock up to 12 o'clock.
        string[] arc = ((string)document.Descendants(V + "polyline").Single().Attribute("points")).Split(',');
        // The 96 px box at y = 200 has its centre at 36pt,186pt and a radius of 36pt.
        Assert.Equal(new[] { "72pt", "186pt" }, arc.Take(2));
        Assert.Equal(new[] { "36pt", "150pt" }, arc.Skip(arc.Length - 2));
    }
}
