/*
 * Exercises the PPTX filter end to end and through the helpers it exposes. A shared deck is built
 * once by PptxDeck.Build in the temp directory, and slide 2 of it is loaded once through
 * PptxFilter.LoadSlide at 96 dpi. The Job tests match whole lines of the filter's Results text
 * against that load. The rule tests call Module1 functions directly on a Pptx object, either bare
 * or prepared by State, which opens the deck read-only and must be closed by the test. Colours
 * from the helpers are compared as COLORREF values, which keep red in the low byte.
 */
extern alias CLR;
// The PPTX filter (003_CLR): each job through the start on the deck of PptxDeck.cs, then the rules the jobs rest on.
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using static CLR::Module1;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using Pptx = CLR::Pptx;
using PptxFilter = CLR::PptxFilter;

public class PptxTests
{
    /// <summary>
    /// Built on first use, so every test shares one file. The GUID in the name keeps concurrent
    /// test runs from colliding. The file is deleted only at process exit, because any test may
    /// still read it until then.
    /// </summary>
    static readonly Lazy<string> Deck = new Lazy<string>(() =>
    {
        string path = Path.Combine(Path.GetTempPath(), "pptxtests-" + Guid.NewGuid().ToString("N") + ".pptx");
        PptxDeck.Build(path);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => File.Delete(path);
        return path;
    });

    /// <summary>
    /// Slide 2 is loaded once for all Job tests. A return of 0 is success; the error tests show -1
    /// and -2 for failures. ToArray copies Results so later assertions read a fixed snapshot.
    /// </summary>
    static readonly Lazy<string[]> Slide2 = new Lazy<string[]>(() =>
    {
        var filter = new PptxFilter();
        Assert.Equal(0, filter.LoadSlide(Deck.Value, 2, 96));
        return filter.Results.ToArray();
    });

    /// <summary>
    /// Assert.Contains on a string array needs an exact whole-line match, so any change in field
    /// order, spacing or number formatting in the filter's output fails the check.
    /// </summary>
    static void Has(string line) => Assert.Contains(line, Slide2.Value);

    // --- Each job through the start ---

    [Fact]
    public void Job1PackageIsCheckedAndRepairedOnTheTempCopyOnly()
    {
        // The bytes are read before and compared after, showing that the repairs reported in the
        // package line left the deck itself byte-for-byte unchanged.
        byte[] before = File.ReadAllBytes(Deck.Value);
        Has("package IsPptxFile=1 CheckPpxPackages=1 FixSdkOpenProb=1 CheckIfTempFile(copy)=1 CheckIfTempFile(file)=0");
        Has("package printerSettings=0");
        Assert.Equal(before, File.ReadAllBytes(Deck.Value));
    }

    [Fact]
    public void Job2ColoursComeOutAsColorRefs()
    {
        Has("slide 2 of 2 size=960x540 dpi=96 background=#F2F2F2");
        Has("theme dk1 sysClr color=#000000");
        Has("theme accent2 hslClr color=#FF0000");
        Has("theme accent3 prstClr color=#006400");
        Has("theme accent4 scrgbClr color=#0000FF");
        Has("fill schemeClr color=#4F81BD alpha=127");
        Has("fill hslClr color=#00FF00 alpha=255");
        Has("fill sysClr color=#0078D7 alpha=255");
    }

    [Fact]
    public void Job3ParagraphsInheritByLevelAndPlaceholder()
    {
        Has("paragraph \"Quarterly  results\" level=1 algn=ctr marL= indent= spcBef= lnSpc= bullet=0");
        Has("paragraph \"First point\" level=1 algn=just marL=342900 indent=-342900 spcBef=20% lnSpc= bullet=1 char=• font=Arial");
        Has("paragraph \"Sub point \" level=2 algn=l marL=742950 indent=-285750 spcBef= lnSpc= bullet=1 char=– font=Arial color=#244061 size=80%");
        Has("paragraph \"Second point\" level=1 algn=just marL=342900 indent=-342900 spcBef=20% lnSpc=90% bullet=1 char=• font=Arial autonum=arabicPeriod");
        Has("paragraph \"plain text\" level=1 algn=l marL= indent= spcBef= lnSpc= bullet=0");
    }

    [Fact]
    public void Job4RunsInheritThenTakeTheirOwn()
    {
        Has("run \"Quarterly  results\" height=-58 weight=700 italic=0 underline=0 face=Calibri Light color=#000000");
        Has("run \"First point\" height=-42 weight=0 italic=1 underline=0 face=Calibri");
        Has("run \"Sub point \" height=-37 weight=0 italic=0 underline=0 face= color=#FF0000");
        Has("run \"plain text\" height=-18 weight=0 italic=0 underline=0 face=Arial");
    }

    [Fact]
    public void Job5GroupDimensionsInPixels() => Has("group \"Group 6\" found=1 rect=96,96,192,96 child=0,0,384,192");

    [Fact]
    public void Job6TableBordersAndCellFlags()
    {
        Has("table style={5C22544A-7EE6-4342-B048-85BDC9FD1C3A} name=Test Style");
        Has("table border wholeTbl/left style=0 width=1 color=#000000");
        Has("table border wholeTbl/right style=5 width=0 color=#000000");
        Has("table border wholeTbl/insideH style=1 width=4 color=#4F81BD");
        Has("table cell 0,0 \"a1\" flags=1123");
        Has("table cell 2,1 \"b3\" flags=2438");
    }

    [Fact]
    public void Job7PictureEffectsOnItsPixels() =>
        Has("picture \"Picture 8\" 2x2 effects=lum,grayscl SetImageEffects=1 bpp=8 pixels 0.0.255 0.255.0 255.0.0 255.255.255 -> 118 174 81 255");

    [Fact]
    public void Job8GuidesAndArcAngles()
    {
        // Guide values are in 60000ths of a degree: 2700000 / 60000 = 45 and 10800000 / 60000 =
        // 180. The ellipse angle is the one FixEllipticalArcAngle gives, and 180 lies on an axis,
        // so it stays 180.
        Has("guide adj1 \"val 2700000\" value=2700000 arc angle=45 on ellipse=63.42");
        Has("guide adj2 \"val 10800000\" value=10800000 arc angle=180 on ellipse=180");
    }

    [Fact]
    public void Job9RunTextsKeepTheirSpaces()
    {
        // Each text line has the form text "...": skipping the 6 characters of the prefix and
        // quote, and dropping the closing quote, leaves the run text with its inner and trailing
        // spaces.
        Assert.Equal(new[] { "Quarterly  results", "First point", "Sub point ", "Second point", "plain text" },
            Slide2.Value.Where(l => l.StartsWith("text ")).Select(l => l.Substring(6, l.Length - 7)));
    }

    [Fact]
    public void Job10ShapeTreeClassifiedPerCurrentPart()
    {
        // The master and layout in the slide's chain are each reported with their own shape
        // counts, next to the slide's.
        Has("part IS_MASTER /ppt/slideMasters/slideMaster1.xml shapes=2 groups=0 pictures=0 frames=0");
        Has("part IS_LAYOUT /ppt/slideLayouts/slideLayout1.xml shapes=2 groups=0 pictures=0 frames=0");
        Has("part slide /ppt/slides/slide2.xml shapes=5 groups=1 pictures=1 frames=1");
        Has("shape \"Connector 5\" _PPTX_CONNECTION_SHAPE");
        Has("layout placeholder body found=1 rect=48,126,864,356.4");
    }

    // --- The start's error paths ---

    [Fact]
    public void MissingSlideAndNonPresentationFailWithAMessage()
    {
        // -2 marks a slide number out of range, both past the count and zero. -1 marks a file that
        // is not a presentation, whether it is not a zip at all or a valid package of another
        // kind. Error ends with the message, after whatever precedes it.
        var filter = new PptxFilter();
        Assert.Equal(-2, filter.LoadSlide(Deck.Value, 3, 96));
        Assert.EndsWith("no slide 3 (the presentation has 2)", filter.Error);
        Assert.Equal(-2, new PptxFilter().LoadSlide(Deck.Value, 0, 96));

        string text = Path.GetTempFileName();
        File.WriteAllText(text, "not a zip");
        filter = new PptxFilter();
        Assert.Equal(-1, filter.LoadSlide(text, 1, 96));
        Assert.EndsWith("not a PowerPoint presentation", filter.Error);
        File.Delete(text);

        string book = Path.GetTempFileName();
        // A minimal but valid workbook package, so the failure comes from the package type rather
        // than from an unreadable zip.
        using (var doc = SpreadsheetDocument.Create(book, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            doc.AddWorkbookPart().Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
        Assert.Equal(-1, new PptxFilter().LoadSlide(book, 1, 96));
        File.Delete(book);
    }

    // --- Package rules ---

    [Fact]
    public unsafe void CheckIfTempFileTakesOnlyTheFiltersOwnCopies()
    {
        string temp = Path.GetTempPath();
        // CheckIfTempFile takes a char pointer, so each path is pinned with fixed. Only a
        // ppx-named .tmp file directly inside the temp directory answers 1; the same name one
        // folder deeper, or outside the temp directory, answers 0.
        fixed (char* own = Path.Combine(temp, "ppx12AB.tmp"), user = Path.Combine(temp, "deck.pptx"), deeper = Path.Combine(temp, "sub", "ppx1.tmp"), elsewhere = "/home/ppx1.tmp")
        {
            Assert.Equal(1, CheckIfTempFile(own));
            Assert.Equal(0, CheckIfTempFile(user));
            Assert.Equal(0, CheckIfTempFile(deeper));
            Assert.Equal(0, CheckIfTempFile(elsewhere));
        }
    }

    [Fact]
    public unsafe void FixSdkOpenProbNeverRewritesAUsersFile()
    {
        byte[] before = File.ReadAllBytes(Deck.Value);
        fixed (char* path = Deck.Value)
            Assert.Equal(0, FixSdkOpenProb(path));
        Assert.Equal(before, File.ReadAllBytes(Deck.Value));
    }

    // --- Colour rules ---

    static Pptx State()
    {
        // Prepares a Pptx the way the colour and run helpers need it: resolutions, an open
        // read-only document, and the first slide and master parts, whose colour map and theme
        // ParseSchemeColor reads. clBackColor is what an empty colour element falls back to, which
        // is why an empty BulletColor is expected to give 0x123456. The caller closes PptxDoc.
        var pptx = new Pptx();
        pptx.Options.uXResolution = pptx.Options.uYResolution = 96;
        pptx.PptxDoc = PresentationDocument.Open(Deck.Value, false);
        pptx.MyPptxSlide.PptxSlidePart = pptx.PptxDoc.PresentationPart.SlideParts.First();
        pptx.MyPptxSlide.PptxSlideMasterPart = pptx.PptxDoc.PresentationPart.SlideMasterParts.First();
        pptx.MyPptxSlide.clBackColor = 0x123456;
        return pptx;
    }

    [Fact]
    public void DirectColoursSwapToColorRef()
    {
        var pptx = new Pptx();
        // Hex FF0000 comes back as 0x0000FF with red in the low byte. The sysClr case takes its
        // lastClr. HSL hue 0, saturation 100%, lightness 50% is pure red as well.
        Assert.Equal(0x0000FFu, ParsePptxColor(pptx, new A.BulletColor(new A.RgbColorModelHex { Val = "FF0000" })));
        Assert.Equal(0x0000FFu, ParsePptxColor2(pptx, new A.Dark1Color(new A.RgbColorModelHex { Val = "FF0000" })));
        Assert.Equal(0x0000FFu, ParsePptxColor2(pptx, new A.Dark1Color(new A.SystemColor { Val = A.SystemColorValues.WindowText, LastColor = "FF0000" })));
        Assert.Equal(0x0000FFu, ParseDrawingPptxColor(pptx, new A.BulletColor(new A.HslColor { HueValue = 0, SatValue = 100000, LumValue = 50000 })));
        // On FromHSLA's 0-255 scale, lightness 128 at full saturation and hue 0 is pure red, 0xFF.
        Assert.Equal(0xFFu, FromHSLA(0, 255, 128, 1.0));
        // Portions are thousandths of a percent. Green 50200 is 50.2%, and 0.502 * 255 = 128 =
        // 0x80. Blue at 100% lands in the high byte, giving 0xFF8000.
        Assert.Equal(0xFF8000u, ParsePptxColor(pptx, new A.BulletColor(new A.RgbColorModelPercentage { RedPortion = 0, GreenPortion = 50200, BluePortion = 100000 })));
    }

    [Fact]
    public void SystemColoursAreReadByIndexNotThrown()
    {
        var pptx = new Pptx();
        // Without a lastClr, the colour comes from the system colour's index. HotLight #0066CC
        // comes back byte-swapped as 0xCC6600.
        Assert.Equal(0x000000u, ParsePptxColor(pptx, new A.BulletColor(new A.SystemColor { Val = A.SystemColorValues.WindowText })));
        Assert.Equal(0xFFFFFFu, ParsePptxColor(pptx, new A.BulletColor(new A.SystemColor { Val = A.SystemColorValues.Window })));
        Assert.Equal(0xCC6600u, ParsePptxColor(pptx, new A.BulletColor(new A.SystemColor { Val = A.SystemColorValues.HotLight })));
    }

    [Fact]
    public void PresetNamesWithShortPrefixes()
    {
        // Preset results are COLORREF too: dark blue #00008B comes back as 0x8B0000. Grey
        // spellings resolve like their gray counterparts.
        Assert.Equal(0x8B0000u, RgbFromPreset(new A.PresetColor { Val = A.PresetColorValues.DarkBlue }));
        Assert.Equal(0xD3D3D3u, RgbFromPreset(new A.PresetColor { Val = A.PresetColorValues.LightGray }));
        Assert.Equal(0xDB7093u, RgbFromPreset(new A.PresetColor { Val = A.PresetColorValues.MediumPurple }));
        Assert.Equal(0xA9A9A9u, RgbFromPreset(new A.PresetColor { Val = A.PresetColorValues.DarkGrey }));
        Assert.Equal(0xAACD66u, RgbFromPreset(new A.PresetColor { Val = A.PresetColorValues.MediumAquamarine2010 }));   // "mediumAquamarine": full name
    }

    [Fact]
    public void SchemeColoursGoThroughTheColourMapAndLuminance()
    {
        var pptx = State();
        A.SchemeColor Scheme(A.SchemeColorValues val, params DocumentFormat.OpenXml.OpenXmlElement[] mods) => new A.SchemeColor(mods) { Val = val };
        Assert.Equal(A.SchemeColorValues.Dark1, GetColorValueFromString("dk1"));
        Assert.Equal(0x000000u, ParseSchemeColor(pptx, Scheme(A.SchemeColorValues.Text1), null));
        Assert.Equal(0xFFFFFFu, ParseSchemeColor(pptx, Scheme(A.SchemeColorValues.Background1), null));
        // Text1 goes through the colour map to dk1, which is black. A 50% luminance offset lifts
        // it to 0x7F grey. A 50% shade on white and a 50% tint on black meet at the same 0x7F7F7F.
        Assert.Equal(0x7F7F7Fu, ParseSchemeColor(pptx, Scheme(A.SchemeColorValues.Text1, new A.LuminanceOffset { Val = 50000 }), null));
        Assert.Equal(0x7F7F7Fu, ParseSchemeColor(pptx, Scheme(A.SchemeColorValues.Background1, new A.Shade { Val = 50000 }), null));
        Assert.Equal(0x7F7F7Fu, ParseSchemeColor(pptx, Scheme(A.SchemeColorValues.Text1, new A.Tint { Val = 50000 }), null));
        // phClr takes the colour passed as its substitute, here accent1; 0xBD814F is #4F81BD in
        // COLORREF order.
        Assert.Equal(0xBD814Fu, ParseSchemeColor(pptx, Scheme(A.SchemeColorValues.PhColor), Scheme(A.SchemeColorValues.Accent1)));
        Assert.Equal(0x123456u, ParsePptxColor(pptx, new A.BulletColor()));
        pptx.PptxDoc.Close();
    }

    [Fact]
    public void RedKeepsItsHueWhenDarkened()
    {
        // accent2 FF0000 with lumMod 50%: RGB2HSL gives red a hue of 1, FromHSLA takes it as 0 (it kept the grey lightness)
        var filter = new PptxFilter();
        Assert.Equal(0, filter.LoadSlide(Deck.Value, 1, 96));
        Assert.Contains("fill schemeClr color=#7F0000 alpha=255", filter.Results);
    }

    [Fact]
    public unsafe void AlphaIsReadAndTheColourKept()
    {
        uint rgb = 0x00BD814F;
        byte alpha = 255;
        // Alpha 25000 is 25%, and 255 * 0.25 = 63.75 ends as 63. The call returns 1 and leaves rgb
        // as it was.
        Assert.Equal(1, UpdateColorValues(new A.SchemeColor(new A.Alpha { Val = 25000 }), &rgb, &alpha));
        Assert.Equal(63, alpha);
        Assert.Equal(0x00BD814Fu, rgb);
    }

    // --- Pens ---

    [Theory]
    [InlineData(A.PresetLineDashValues.Solid, 0)]
    [InlineData(A.PresetLineDashValues.SystemDot, 2)]
    [InlineData(A.PresetLineDashValues.LargeDashDot, 3)]
    [InlineData(A.PresetLineDashValues.SystemDashDotDot, 4)]
    public void DashesBecomeLogPenStyles(A.PresetLineDashValues dash, uint style)
    {
        var pptx = new Pptx();
        // Width 25400 EMU is 1/36 inch, and at 192 dpi that is 5.33 pixels, ending as width 5. The
        // dash styles map to the Win32 pen styles solid 0, dot 2, dash-dot 3 and dash-dot-dot 4,
        // and hex 00FF80 comes back swapped as 0x80FF00.
        pptx.Options.uXResolution = 192;
        var pen = OutlineToLogPen(pptx, new A.Outline(new A.SolidFill(new A.RgbColorModelHex { Val = "00FF80" }), new A.PresetDash { Val = dash }) { Width = 25400 });
        Assert.Equal(style, pen.lopnStyle);
        Assert.Equal(5, pen.lopnWidth.x);
        Assert.Equal(0x80FF00u, pen.lopnColor);
    }

    /// <summary>
    /// A null border gives pen style 5, the Win32 null pen.
    /// </summary>
    [Fact]
    public void NoBorderIsANullPen() => Assert.Equal(5u, GetTableBorderLogPen(new Pptx(), null).lopnStyle);

    // --- Paragraph and run rules ---

    [Fact]
    public void BulletNeedsACharacterFontOrColourAndNoBuNone()
    {
        var prop = new CLR::MyParagraphProperties();
        MergeParagProp(prop, new A.Level1ParagraphProperties(new A.AutoNumberedBullet { Type = A.TextAutoNumberSchemeValues.ArabicPeriod }));
        // An autonumber alone is not a bullet. A character bullet is, and a later merge that sets
        // only marL overrides the margin while keeping that bullet. buNone then removes it.
        Assert.Equal(0, ParagraphHasBullet(prop));
        MergeParagProp(prop, new A.Level1ParagraphProperties(new A.CharacterBullet { Char = "•" }) { LeftMargin = 100 });
        MergeParagProp(prop, new A.Level1ParagraphProperties { LeftMargin = 200 });
        Assert.Equal(1, ParagraphHasBullet(prop));
        Assert.Equal(200, prop.ParagProp.LeftMargin.Value);
        MergeParagProp(prop, new A.Level1ParagraphProperties(new A.NoBullet()));
        Assert.Equal(0, ParagraphHasBullet(prop));
    }

    [Fact]
    public unsafe void RunPropertiesOverlayOnlyWhatIsSet()
    {
        var pptx = State();
        CLR::_MYRUNPROPERTIES run = default;
        // The struct size is asserted so any change to its layout is caught.
        Assert.Equal(144, sizeof(CLR::_MYRUNPROPERTIES));
        GetMyRunProperties(pptx, new A.DefaultRunProperties(new A.LatinFont { Typeface = "Verdana" }) { FontSize = 1200, Bold = true, Underline = A.TextUnderlineValues.Single }, &run);
        GetMyRunProperties(pptx, new A.RunProperties { Bold = false }, &run);
        // FontSize 1200 is in hundredths of a point, so 12 pt, and 12 * 96 / 72 = 16 px, negative
        // as a LOGFONT character height. The later Bold=false overrides the earlier bold to 400,
        // while the underline and typeface set by the first call stay. No colour element was
        // given, so bHasColor stays 0.
        Assert.Equal(-16, run.LogFont.lfHeight);
        Assert.Equal(400, run.LogFont.lfWeight);
        Assert.Equal(1, run.LogFont.lfUnderline);
        Assert.Equal("Verdana", new string(run.LogFont.lfFaceName));
        Assert.Equal(0, run.bHasColor);

        // Marking the run as in a subtitle placeholder makes GetUpperRunStyles bring in that
        // placeholder's inherited size, which replaces the 16 px height.
        pptx.bIsPlaceholder = 1;
        pptx.CurrentPlaceholder = new P.PlaceholderShape { Type = P.PlaceholderValues.SubTitle };
        GetUpperRunStyles(pptx, &run);
        Assert.Equal(-42, run.LogFont.lfHeight);
        pptx.PptxDoc.Close();
    }

    // --- Geometry and groups ---

    [Fact]
    public void ArcAnglesKeepTheirQuadrantAndTurns()
    {
        // With axes 2 and 1, a 45° direction moves to atan(2) = 63.43°. So 135° becomes 180 -
        // 63.43 = 116.57 and stays in the second quadrant. -315° points the same way as 45° less
        // one turn, so it becomes 63.43 - 360 = -296.57. 90° lies on an axis and is unchanged.
        Assert.Equal(116.57, FixEllipticalArcAngle(2, 1, 135), 1);
        Assert.Equal(-296.57, FixEllipticalArcAngle(2, 1, -315), 1);
        Assert.Equal(90, FixEllipticalArcAngle(2, 1, 90));
    }

    [Fact]
    public unsafe void OnlyValFormulasHaveAValue()
    {
        CLR::_MYSHAPE shape;
        Assert.Equal(500, GetFormulaValue(new Pptx(), &shape, "val 500"));
        Assert.Equal(-1, GetFormulaValue(new Pptx(), &shape, "*/ w 1 2"));
    }

    [Fact]
    public void GroupsWithoutChildSpaceOrOnALayoutAreSkipped()
    {
        var pptx = new Pptx();
        var group = new P.GroupShape(new P.GroupShapeProperties(new A.TransformGroup(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = 1, Cy = 1 })));
        // Offset and extents alone, with no child offset and extents, give 0. With the child
        // values added, a last argument of 1 also gives 0.
        Assert.Equal(0, GetGrpDimensions(pptx, group, pptx.GrpSpDimensions, pptx.GrpSpChDimensions, 0));
        group.GroupShapeProperties.TransformGroup.Append(new A.ChildOffset { X = 0, Y = 0 }, new A.ChildExtents { Cx = 1, Cy = 1 });
        Assert.Equal(0, GetGrpDimensions(pptx, group, pptx.GrpSpDimensions, pptx.GrpSpChDimensions, 1));
    }

    // --- Picture effects ---

    [Fact]
    public unsafe void BiLevelStaysBehindTheSupportLock()
    {
        // L_IsSupportLocked answers locked (no unlock key): the bi-level effect leaves the pixels as they are
        var pic = new P.Picture(new P.BlipFill(new A.Blip(new A.BiLevel { Threshold = 50000 })));
        byte* data = stackalloc byte[4] { 10, 20, 230, 250 };
        // An 8-bit bitmap of one row holding exactly the four stack bytes, so the pixels can be
        // read back afterwards.
        var bitmap = new _BITMAPHANDLE { Width = 4, Height = 1, BitsPerPixel = 8, BytesPerLine = 4, Data = data };
        SetImageEffects(pic, &bitmap);
        Assert.Equal(new byte[] { 10, 20, 230, 250 }, new[] { data[0], data[1], data[2], data[3] });
    }
}
