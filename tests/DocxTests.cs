/*
 * Builds small .docx packages with the Open XML SDK and checks what DocxFilter and the Module1
 * routines read from them. DocxSample writes each package to a temp file from XML fragments and
 * gives its parts fixed relationship ids that the section, hyperlink and font fragments refer to.
 * DocxTests opens a package through DocxFilter.Open at 96 DPI, then asserts on the parsed docxInfo
 * structures or on the text lines collected in Read. Some tests instead call Module1 helpers
 * directly, either on an opened document or on a DocxInfo built by hand. Every pixel figure
 * assumes 96 DPI, so 1440 twips give 96 pixels.
 */
extern alias target;
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using target::DocXFilter;
using Xunit;
using M = target::Module1;

// Small .docx documents built with the Open XML SDK 2.20: parts given as their XML.
static class DocxSample
{
    /// <summary>
    /// Declares the w and r prefixes for every fragment wrapped by Write. The r prefix is needed so
    /// that header references and hyperlinks can carry r:id attributes.
    /// </summary>
    const string Ns = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";

    /// <summary>
    /// The colour scheme feeds the theme colour tests: text2 reads dk2 (44546A), background1 reads
    /// lt1's lastClr, and accent1 reads 4472C4. The major font scheme has an empty cs typeface plus
    /// an Arab script font, and the tests read the latter as the major complex-script font. The
    /// minor scheme gives Arial for cs directly.
    /// </summary>
    public const string Theme = "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"T\"><a:themeElements><a:clrScheme name=\"C\">"
        + "<a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1><a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1><a:dk2><a:srgbClr val=\"44546A\"/></a:dk2>"
        + "<a:lt2><a:srgbClr val=\"E7E6E6\"/></a:lt2><a:accent1><a:srgbClr val=\"4472C4\"/></a:accent1><a:accent2><a:srgbClr val=\"ED7D31\"/></a:accent2><a:accent3><a:srgbClr val=\"A5A5A5\"/></a:accent3>"
        + "<a:accent4><a:srgbClr val=\"FFC000\"/></a:accent4><a:accent5><a:srgbClr val=\"5B9BD5\"/></a:accent5><a:accent6><a:srgbClr val=\"70AD47\"/></a:accent6>"
        + "<a:hlink><a:srgbClr val=\"0563C1\"/></a:hlink><a:folHlink><a:srgbClr val=\"954F72\"/></a:folHlink></a:clrScheme>"
        + "<a:fontScheme name=\"F\"><a:majorFont><a:latin typeface=\"Calibri Light\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/><a:font script=\"Arab\" typeface=\"Times New Roman\"/></a:majorFont>"
        + "<a:minorFont><a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"Arial\"/></a:minorFont></a:fontScheme><a:fmtScheme name=\"M\"/></a:themeElements></a:theme>";

    // Writes a .docx with BODY (w:body content) and the parts given; returns its path (a temp file).
    public static string Write(string body, string styles = null, string numbering = null, string settings = null, string fonts = null, bool theme = true,
        string headerFirst = null, string headerDefault = null, string footerDefault = null, string path = null)
    {
        // Without a path, a fresh GUID name in the temp folder keeps parallel tests from sharing a
        // file.
        path ??= Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        // Disposing the package at the end of the block saves and closes it, so the path returned
        // below can be reopened by the filter.
        using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            MainDocumentPart main = doc.AddMainDocumentPart();
            // The ids rIdH1, rIdH2 and rIdF1 must match the r:id values in Section1 and Section2,
            // or the section's header and footer references point at nothing.
            if (headerFirst != null) main.AddNewPart<HeaderPart>("rIdH1").Header = new Header($"<w:hdr {Ns}>{headerFirst}</w:hdr>");
            if (headerDefault != null) main.AddNewPart<HeaderPart>("rIdH2").Header = new Header($"<w:hdr {Ns}>{headerDefault}</w:hdr>");
            if (footerDefault != null) main.AddNewPart<FooterPart>("rIdF1").Footer = new Footer($"<w:ftr {Ns}>{footerDefault}</w:ftr>");
            // Each optional part is added only when its XML is given, so a test can check the
            // filter's fallback when a part is absent.
            if (styles != null) main.AddNewPart<StyleDefinitionsPart>().Styles = new Styles($"<w:styles {Ns}>{styles}</w:styles>");
            if (numbering != null) main.AddNewPart<NumberingDefinitionsPart>().Numbering = new Numbering($"<w:numbering {Ns}>{numbering}</w:numbering>");
            if (settings != null) main.AddNewPart<DocumentSettingsPart>().Settings = new Settings($"<w:settings {Ns}>{settings}</w:settings>");
            if (fonts != null) main.AddNewPart<FontTablePart>().Fonts = new Fonts($"<w:fonts {Ns}>{fonts}</w:fonts>");
            // Passing theme: false leaves out the theme part; the table test then expects theme
            // fills to fall back to #FFFFFF.
            if (theme) main.AddNewPart<ThemePart>().Theme = new DocumentFormat.OpenXml.Drawing.Theme(Theme);
            // Adds the external link under rIdL, which the sample's first w:hyperlink resolves to
            // its target.
            main.AddHyperlinkRelationship(new Uri("https://example.com/docs"), true, "rIdL");
            // Set last, after every part it refers to by id already exists in the package.
            main.Document = new Document($"<w:document {Ns}><w:body>{body}</w:body></w:document>");
        }
        // The caller owns the temp file; only embedded font copies are cleaned up by the filter
        // itself, and that is tested below.
        return path;
    }

    /// <summary>
    /// Every paragraph gets a pPr and an rPr element even when both are empty. The
    /// xml:space="preserve" attribute keeps leading and trailing spaces in the text.
    /// </summary>
    public static string P(string text, string pPr = "", string rPr = "") => $"<w:p><w:pPr>{pPr}</w:pPr><w:r><w:rPr>{rPr}</w:rPr><w:t xml:space=\"preserve\">{text}</w:t></w:r></w:p>";

    public const string Styles = "<w:docDefaults><w:rPrDefault><w:rPr><w:rFonts w:asciiTheme=\"minorHAnsi\" w:hAnsiTheme=\"minorHAnsi\" w:cstheme=\"minorBidi\"/><w:sz w:val=\"22\"/></w:rPr></w:rPrDefault>"
        + "<w:pPrDefault><w:pPr><w:spacing w:after=\"160\" w:line=\"259\" w:lineRule=\"auto\"/></w:pPr></w:pPrDefault></w:docDefaults>"
        + "<w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/></w:style>"
        + "<w:style w:type=\"paragraph\" w:styleId=\"Heading1\"><w:name w:val=\"heading 1\"/><w:basedOn w:val=\"Normal\"/><w:link w:val=\"Heading1Char\"/><w:pPr><w:spacing w:before=\"240\" w:after=\"0\"/></w:pPr><w:rPr><w:rFonts w:asciiTheme=\"majorHAnsi\" w:hAnsiTheme=\"majorHAnsi\"/><w:color w:val=\"2F5496\"/><w:sz w:val=\"32\"/></w:rPr></w:style>"
        + "<w:style w:type=\"character\" w:styleId=\"Heading1Char\"><w:name w:val=\"Heading 1 Char\"/><w:link w:val=\"Heading1\"/><w:rPr><w:b/></w:rPr></w:style>"
        + "<w:style w:type=\"paragraph\" w:styleId=\"Heading2\"><w:name w:val=\"heading 2\"/><w:basedOn w:val=\"Heading1\"/><w:rPr><w:sz w:val=\"26\"/></w:rPr></w:style>"
        + "<w:style w:type=\"paragraph\" w:styleId=\"ListParagraph\"><w:name w:val=\"List Paragraph\"/><w:basedOn w:val=\"Normal\"/><w:pPr><w:ind w:left=\"720\"/><w:contextualSpacing/></w:pPr></w:style>"
        + "<w:style w:type=\"character\" w:styleId=\"Strong\"><w:name w:val=\"Strong\"/><w:rPr><w:b/><w:color w:val=\"C00000\"/></w:rPr></w:style>"
        + "<w:style w:type=\"table\" w:styleId=\"Grid\"><w:name w:val=\"Grid\"/><w:tblPr><w:tblBorders><w:top w:val=\"single\" w:sz=\"4\" w:color=\"000000\"/><w:left w:val=\"single\" w:sz=\"4\" w:color=\"000000\"/>"
        + "<w:bottom w:val=\"single\" w:sz=\"4\" w:color=\"000000\"/><w:right w:val=\"single\" w:sz=\"4\" w:color=\"000000\"/><w:insideH w:val=\"dotted\" w:sz=\"4\" w:color=\"808080\"/><w:insideV w:val=\"single\" w:sz=\"4\" w:color=\"808080\"/></w:tblBorders>"
        + "<w:tblCellMar><w:left w:w=\"108\" w:type=\"dxa\"/><w:right w:w=\"108\" w:type=\"dxa\"/></w:tblCellMar></w:tblPr>"
        + "<w:tblStylePr w:type=\"firstRow\"><w:rPr><w:b/></w:rPr><w:tcPr><w:tcBorders><w:bottom w:val=\"double\" w:sz=\"12\" w:color=\"4472C4\"/></w:tcBorders></w:tcPr></w:tblStylePr></w:style>";

    /// <summary>
    /// Abstract numbering 0 has two levels: "%1." decimal at left 720, and "%2)" lowerLetter with a
    /// space suffix at left 1440. Both w:num 1 and w:num 2 use it; w:num 2 restarts level 0 at 5.
    /// </summary>
    public const string Numbering = "<w:abstractNum w:abstractNumId=\"0\"><w:multiLevelType w:val=\"hybridMultilevel\"/>"
        + "<w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.\"/><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl>"
        + "<w:lvl w:ilvl=\"1\"><w:start w:val=\"1\"/><w:numFmt w:val=\"lowerLetter\"/><w:lvlText w:val=\"%2)\"/><w:suff w:val=\"space\"/><w:pPr><w:ind w:left=\"1440\" w:hanging=\"360\"/></w:pPr></w:lvl></w:abstractNum>"
        + "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>"
        + "<w:num w:numId=\"2\"><w:abstractNumId w:val=\"0\"/><w:lvlOverride w:ilvl=\"0\"><w:startOverride w:val=\"5\"/></w:lvlOverride></w:num>";

    /// <summary>
    /// Two font entries; the second gives an alternate name and charset CC, which the font table
    /// test reads back.
    /// </summary>
    public const string Fonts = "<w:font w:name=\"Calibri\"><w:panose1 w:val=\"020F0502020204030204\"/><w:charset w:val=\"00\"/><w:family w:val=\"swiss\"/><w:pitch w:val=\"variable\"/></w:font>"
        + "<w:font w:name=\"Times New Roman\"><w:altName w:val=\"Times\"/><w:panose1 w:val=\"02020603050405020304\"/><w:charset w:val=\"CC\"/><w:family w:val=\"roman\"/><w:pitch w:val=\"variable\"/></w:font>";

    /// <summary>
    /// 720 twips is the default tab stop, read as 48 pixels. evenAndOddHeaders turns on
    /// isEvenAndOddHeaders.
    /// </summary>
    public const string Settings = "<w:defaultTabStop w:val=\"720\"/><w:evenAndOddHeaders/>";

    /// <summary>
    /// A three-column grid of 2880 twips each (192 pixels), with width 8640 and indent 144. Row 1
    /// is a header row. Row 2 has an exact height and a two-column span shaded D9D9D9, next to a
    /// cell that starts a vertical merge. Row 3 has a text2 theme fill, a dashed red right border,
    /// and the cell that continues the merge.
    /// </summary>
    public const string Table = "<w:tbl><w:tblPr><w:tblStyle w:val=\"Grid\"/><w:tblW w:w=\"8640\" w:type=\"dxa\"/><w:tblInd w:w=\"144\" w:type=\"dxa\"/><w:tblLook w:val=\"04A0\"/></w:tblPr>"
        + "<w:tblGrid><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/></w:tblGrid>"
        + "<w:tr><w:trPr><w:tblHeader/></w:trPr><w:tc><w:p><w:r><w:t>A</w:t></w:r></w:p></w:tc><w:tc><w:p><w:r><w:t>B</w:t></w:r></w:p></w:tc><w:tc><w:p><w:r><w:t>C</w:t></w:r></w:p></w:tc></w:tr>"
        + "<w:tr><w:trPr><w:trHeight w:val=\"720\" w:hRule=\"exact\"/></w:trPr><w:tc><w:tcPr><w:gridSpan w:val=\"2\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"D9D9D9\"/></w:tcPr><w:p><w:r><w:t>AB</w:t></w:r></w:p></w:tc>"
        + "<w:tc><w:tcPr><w:vMerge w:val=\"restart\"/><w:vAlign w:val=\"center\"/></w:tcPr><w:p><w:r><w:t>C23</w:t></w:r></w:p></w:tc></w:tr>"
        + "<w:tr><w:tc><w:tcPr><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"auto\" w:themeFill=\"text2\"/></w:tcPr><w:p><w:r><w:t>A3</w:t></w:r></w:p></w:tc>"
        + "<w:tc><w:tcPr><w:tcBorders><w:right w:val=\"dashed\" w:sz=\"8\" w:color=\"FF0000\"/></w:tcBorders></w:tcPr><w:p><w:r><w:t>B3</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:vMerge/></w:tcPr><w:p/></w:tc></w:tr></w:tbl>";

    /// <summary>
    /// A letter page of 12240 by 15840 twips (816 by 1056 pixels) with a title page. WriteSample
    /// places it in the pPr of the last paragraph of section one, which makes it that section's
    /// break.
    /// </summary>
    public const string Section1 = "<w:sectPr><w:headerReference w:type=\"first\" r:id=\"rIdH1\"/><w:headerReference w:type=\"default\" r:id=\"rIdH2\"/><w:footerReference w:type=\"default\" r:id=\"rIdF1\"/>"
        + "<w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1800\" w:bottom=\"1440\" w:left=\"1800\" w:header=\"720\" w:footer=\"720\" w:gutter=\"0\"/><w:titlePg/></w:sectPr>";

    /// <summary>
    /// A landscape page with roman numbers starting at 5 and two columns 720 twips apart. It closes
    /// the body as the final sectPr, so it describes the last section.
    /// </summary>
    public const string Section2 = "<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rIdH2\"/><w:footerReference w:type=\"default\" r:id=\"rIdF1\"/><w:type w:val=\"nextPage\"/>"
        + "<w:pgSz w:w=\"16838\" w:h=\"11906\" w:orient=\"landscape\"/><w:pgMar w:top=\"1134\" w:right=\"1134\" w:bottom=\"1134\" w:left=\"1134\" w:header=\"567\" w:footer=\"567\" w:gutter=\"360\"/>"
        + "<w:pgNumType w:fmt=\"lowerRoman\" w:start=\"5\"/><w:cols w:num=\"2\" w:space=\"720\"/></w:sectPr>";

    // The sample of the issue: two sections, title page, header/footer, styles, a two-level list, tabs, indents, spacing,
    // borders and shading, a styled table with merged cells, a hyperlink, a check box field, theme fonts, a font table.
    public static string WriteSample(string path = null) => Write(
        P("Sample document", "<w:pStyle w:val=\"Heading1\"/><w:jc w:val=\"center\"/>")
        + "<w:p><w:pPr><w:tabs><w:tab w:val=\"left\" w:leader=\"dot\" w:pos=\"2880\"/><w:tab w:val=\"right\" w:pos=\"8640\"/></w:tabs><w:ind w:left=\"720\" w:firstLine=\"360\"/>"
        + "<w:spacing w:before=\"120\" w:after=\"240\" w:line=\"360\" w:lineRule=\"auto\"/></w:pPr><w:r><w:rPr><w:rStyle w:val=\"Strong\"/></w:rPr><w:t>Name</w:t></w:r><w:r><w:tab/><w:t>Value</w:t></w:r>"
        + "<w:r><w:rPr><w:i/><w:u w:val=\"single\"/><w:highlight w:val=\"yellow\"/><w:vertAlign w:val=\"superscript\"/></w:rPr><w:t xml:space=\"preserve\"> note</w:t></w:r>"
        + "<w:r><w:rPr><w:rFonts w:asciiTheme=\"majorHAnsi\" w:hAnsiTheme=\"majorHAnsi\"/><w:color w:val=\"FF0000\"/><w:sz w:val=\"28\"/><w:caps/><w:spacing w:val=\"20\"/><w:w w:val=\"90\"/></w:rPr><w:t xml:space=\"preserve\"> theme</w:t></w:r></w:p>"
        + P("First item", "<w:pStyle w:val=\"ListParagraph\"/><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"1\"/></w:numPr>")
        + P("Sub item", "<w:pStyle w:val=\"ListParagraph\"/><w:numPr><w:ilvl w:val=\"1\"/><w:numId w:val=\"1\"/></w:numPr>")
        + P("Restarted item", "<w:pStyle w:val=\"ListParagraph\"/><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"2\"/></w:numPr>")
        + P("Boxed and shaded", "<w:pBdr><w:top w:val=\"single\" w:sz=\"8\" w:space=\"1\" w:color=\"FF0000\"/><w:bottom w:val=\"double\" w:sz=\"4\" w:space=\"1\" w:color=\"0000FF\"/></w:pBdr><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"FFFF00\"/>")
        + "<w:p><w:r><w:t xml:space=\"preserve\">See </w:t></w:r><w:hyperlink r:id=\"rIdL\"><w:r><w:t>the docs</w:t></w:r></w:hyperlink><w:hyperlink w:anchor=\"top\"><w:r><w:t>top</w:t></w:r></w:hyperlink></w:p>"
        + "<w:p><w:r><w:fldChar w:fldCharType=\"begin\"><w:ffData><w:name w:val=\"Check1\"/><w:enabled/><w:checkBox><w:size w:val=\"20\"/><w:default w:val=\"0\"/><w:checked/></w:checkBox></w:ffData></w:fldChar></w:r>"
        + "<w:r><w:instrText xml:space=\"preserve\"> FORMCHECKBOX </w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r><w:r><w:t xml:space=\"preserve\"> agreed, page </w:t></w:r>"
        + "<w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText xml:space=\"preserve\"> PAGE \\* ROMAN </w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:t>I</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r></w:p>"
        + Table
        + $"<w:p><w:pPr>{Section1}</w:pPr><w:r><w:t>End of section one</w:t></w:r></w:p>"
        + P("Second section", "<w:pStyle w:val=\"Heading2\"/><w:pageBreakBefore/>")
        + "<w:sdt><w:sdtPr><w:rPr><w:i/></w:rPr><w:alias w:val=\"Summary\"/><w:tag w:val=\"sum\"/></w:sdtPr><w:sdtContent>" + P("Inside a content control") + "</w:sdtContent></w:sdt>"
        + Section2,
        Styles, Numbering, Settings, Fonts, true, P("Title page header"), P("Running header"), "<w:p><w:r><w:t xml:space=\"preserve\">Page </w:t></w:r><w:fldSimple w:instr=\" PAGE \"><w:r><w:t>1</w:t></w:r></w:fldSimple></w:p>", path);
}

public unsafe class DocxTests
{
    static string Body(string paragraphs, string sectPr = "") => paragraphs + sectPr;

    // The start as the host calls it: path, 96 DPI, the host's recording engine.
    static DocxFilter Open(string path)
    {
        // The host's recording engine is disposed when this method returns; the tests use the
        // filter's own fields and its Read lines.
        using var engine = new RecordingEngine();
        // The DPI of 96 fixes every twip-to-pixel figure asserted below.
        return DocxFilter.Open(path, 96, engine.Handle);
    }

    /// <summary>
    /// Each call writes a new temp copy of the sample, so tests do not share a package.
    /// </summary>
    static DocxFilter OpenSample() => Open(DocxSample.WriteSample());

    [Fact]
    public void SettingsGiveTheDefaultTabStopInPixelsAndEvenOddHeaders()
    {
        using var filter = OpenSample();
        // 720 twips divided by 15 (1440 per inch at 96 DPI) gives 48 pixels.
        Assert.Equal(48, filter.docxInfo.docxDocSettings.defaultTabStop);
        Assert.True(filter.docxInfo.docxDocSettings.isEvenAndOddHeaders);
        using var plain = Open(DocxSample.Write(DocxSample.P("x"), theme: false));
        // With no settings part, the tab stop still reads 48 and even/odd headers stay off.
        Assert.Equal(48, plain.docxInfo.docxDocSettings.defaultTabStop);
        Assert.False(plain.docxInfo.docxDocSettings.isEvenAndOddHeaders);
    }

    [Fact]
    public void ThemeFontsStylesAndDefaultsAreRead()
    {
        using var filter = OpenSample();
        DocxInfo i = filter.docxInfo;
        Assert.Equal(("Calibri Light", "Times New Roman", "Calibri", "Arial"), (i.docxThemeFonts.major.latin, i.docxThemeFonts.major.cs, i.docxThemeFonts.minor.latin, i.docxThemeFonts.minor.cs));
        // The run defaults use minorHAnsi for ascii and minorBidi for cs, which give the minor
        // theme's latin and cs fonts. The size stays at 22 half-points, and the paragraph spacing
        // values stay in raw twips.
        Assert.Equal(("Calibri", "Arial", 22, 160, 259), (i.docxRunPrDefault.fontAscii, i.docxRunPrDefault.fontCs, i.docxRunPrDefault.fontSize, i.docxPrgPrDefault.spacing.after, i.docxPrgPrDefault.spacing.line));
        Assert.Equal("Heading1", M.GetDocxStyleStyleID(i, "Heading2").basedOn);
        // An unknown style id gives null rather than throwing.
        Assert.Null(M.GetDocxStyleStyleID(i, "Missing"));
        Assert.Contains(filter.Read, l => l.StartsWith("paragraph 1 style=Heading1 jc=Center"));
        // The heading run takes its font from majorHAnsi in Heading1, its cs font from the
        // defaults, and size 32 and colour 2F5496 from Heading1. Bold comes from the linked
        // Heading1Char.
        Assert.Contains("  run \"Sample document\" font=Calibri Light cs=Arial size=32 color=#2F5496 bold", filter.Read);
    }

    // based-on, linked and cyclic style chains, resolved by ApplyParagraphStyle (a paragraph style by id)
    [Fact]
    public void StyleChainsFollowBasedOnAndLinkedStylesAndStopAtCycles()
    {
        string styles = DocxSample.Styles
            + "<w:style w:type=\"paragraph\" w:styleId=\"A\"><w:name w:val=\"A\"/><w:basedOn w:val=\"B\"/><w:rPr><w:i/></w:rPr></w:style>"
            + "<w:style w:type=\"paragraph\" w:styleId=\"B\"><w:name w:val=\"B\"/><w:basedOn w:val=\"A\"/><w:rPr><w:sz w:val=\"40\"/></w:rPr></w:style>"
            + "<w:style w:type=\"paragraph\" w:styleId=\"C\"><w:name w:val=\"C\"/><w:basedOn w:val=\"Strong\"/><w:pPr><w:jc w:val=\"right\"/></w:pPr></w:style>";
        using var filter = Open(DocxSample.Write(DocxSample.P("x"), styles));
        DocxInfo i = filter.docxInfo;
        DocxRunPr r = Resolve(i, "Heading2", out DocxPrgPr p);
        // Heading2 sets only its size to 26. The colour 2F5496 comes from Heading1 as COLORREF
        // 0x96542F, with the bytes reversed. Bold comes through Heading1's link, and before 240
        // and after 0 come from Heading1's pPr.
        Assert.Equal((26, 0x96542Fu, true, 240, 0), (r.fontSize, r.color, r.bold, p.spacing.before, p.spacing.after));
        r = Resolve(i, "A", out p);
        // A and B are based on each other. The chain stops after visiting both: A keeps its italic
        // and takes size 40 from B, and the call still returns 1.
        Assert.Equal((40, true), (r.fontSize, r.italic));
        r = Resolve(i, "C", out p);
        // C's own justification applies. Because it is based on the character style Strong,
        // nothing of Strong's bold or colour reaches the paragraph run, so colour stays 0.
        Assert.Equal((JustificationValues.Right, false, 0u), (p.justification, r.bold, r.color));
        DocxRunPr c = new DocxRunPr();
        // Following Heading1Char's link back to Heading1 gives the run both the character style's
        // bold and the paragraph style's size 32.
        M.ProcessStyleCharacterStyleLink(i, M.GetDocxStyleStyleID(i, "Heading1Char"), null, c);
        Assert.Equal((true, 32), (c.bold, c.fontSize));
    }

    static DocxRunPr Resolve(DocxInfo i, string id, out DocxPrgPr p)
    {
        // The defaults are copied into fresh property objects first, as they are for a paragraph,
        // and then the style chain is layered on top.
        p = new DocxPrgPr();
        DocxRunPr r = new DocxRunPr();
        M.SetPrgPrAttribsFromPrgPr(p, i.docxPrgPrDefault);
        M.SetRunPrAttribsFromRunPr(r, i.docxRunPrDefault);
        Assert.Equal(1, M.ApplyParagraphStyle(i, id, null, p, r));
        return r;
    }

    [Fact]
    public void RunPropertiesAreRead()
    {
        using var filter = Open(DocxSample.Write(DocxSample.P("x", "", "<w:b/><w:i w:val=\"0\"/><w:sz w:val=\"30\"/><w:szCs w:val=\"28\"/><w:u w:val=\"double\"/>"
            + "<w:rFonts w:ascii=\"Arial\" w:cstheme=\"majorBidi\"/><w:color w:val=\"00FF00\"/><w:highlight w:val=\"cyan\"/><w:vertAlign w:val=\"subscript\"/><w:position w:val=\"6\"/>"
            + "<w:w w:val=\"150\"/><w:shadow/><w:outline/><w:emboss/><w:imprint/><w:fitText w:val=\"1440\" w:id=\"3\"/><w:cs/><w:bCs/><w:iCs/><w:spacing w:val=\"-10\"/>"
            + "<w:bdr w:val=\"single\" w:sz=\"4\" w:space=\"2\" w:color=\"0000FF\"/><w:shd w:val=\"clear\" w:fill=\"FFC000\"/><w:smallCaps/><w:strike/><w:dstrike/><w:vanish/><w:kern w:val=\"24\"/><w:lang w:val=\"fr-FR\" w:bidi=\"ar-SA\"/><w:rtl/>"), DocxSample.Styles));
        DocxRunPr r = new DocxRunPr();
        M.SetRunPrAttribsFromRunPr(r, filter.docxInfo.docxRunPrDefault);
        // Processing starts at the first child of the paragraph's run properties, so every element
        // listed in the test is seen.
        M.RunPropertiesProcess(filter.docxInfo, filter.docxInfo.docPart.Document.Body.Descendants<RunProperties>().First().GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>(), r, 0);
        // w:i w:val="0" turns italic off explicitly. Size and cs size keep their half-points. The
        // cstheme majorBidi resolves to the major theme's complex-script font.
        Assert.Equal((true, false, 30, 28, UnderlineValues.Double, "Arial", "Times New Roman"), (r.bold, r.italic, r.fontSize, r.fontSizeCs, r.underline, r.fontAscii, r.fontCs));
        // 00FF00 reads the same in both byte orders. The position, the scale of 150 and the
        // spacing of -10 are kept as given.
        Assert.Equal((0x00FF00u, HighlightColorValues.Cyan, VerticalPositionValues.Subscript, 6, 150L, -10), (r.color, r.highlight, r.VerticalPosition, r.position, r.characterScale, r.spacing));
        Assert.True(r.shadow && r.outline && r.emboss && r.imprint && r.cs && r.boldCs && r.italicCs && r.smallCaps && r.strike && r.Doublestrike && r.vanish && r.RightToLeft);
        // fitText's 1440 twips give 96 pixels. The border colour 0000FF and the shading FFC000
        // come back as COLORREF 0xFF0000 and 0x00C0FF.
        Assert.Equal((96.0, 3, 1, 0xFF0000u, 2, 0x00C0FFu, 24, "fr-FR", "ar-SA"), (r.fitText.val, r.fitText.id, r.boxText.haveBorder, r.boxText.color, r.boxText.space, r.shadeColor, r.kern, r.lang, r.bidi));
    }

    [Fact]
    public void NumberedParagraphsGetTheirListLevel()
    {
        using var filter = OpenSample();
        // 720 and 360 twips give left 48 and hanging 24. Level 0 of numId 1 uses "%1." with the
        // default tab suffix.
        Assert.Contains(filter.Read, l => l.StartsWith("paragraph 3 style=ListParagraph jc=Start ind=left48,right0,hanging24") && l.EndsWith("list=1/0 \"%1.\" Tab cur5"));
        // Level 1 sits at 1440 twips, which is 96 pixels, and its w:suff gives a space suffix.
        Assert.Contains(filter.Read, l => l.StartsWith("paragraph 4 ") && l.Contains("ind=left96,right0,hanging24") && l.EndsWith("list=1/1 \"%2)\" Space cur1"));
        using var plain = Open(DocxSample.Write(DocxSample.P("x", "<w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"0\"/></w:numPr>"), DocxSample.Styles, DocxSample.Numbering));
        // numId 0 switches numbering off, so the paragraph is not treated as a list item.
        Assert.False(plain.docxInfo.flags.isNum);
        // w:num 2's abstract numbering links to the style that w:num 1 numbers with, and has no levels of its own;
        // abstract numberings with no w:multiLevelType
        string numbering = DocxSample.Numbering.Replace("<w:multiLevelType w:val=\"hybridMultilevel\"/>", "").Replace("</w:abstractNum>", "</w:abstractNum><w:abstractNum w:abstractNumId=\"3\"><w:numStyleLink w:val=\"L\"/></w:abstractNum>")
            .Replace("<w:abstractNumId w:val=\"0\"/><w:lvlOverride", "<w:abstractNumId w:val=\"3\"/><w:lvlOverride");
        // The numbering style L points to numId 1, which leads back to abstract numbering 0's
        // levels.
        string style = "<w:style w:type=\"numbering\" w:styleId=\"L\"><w:name w:val=\"L\"/><w:pPr><w:numPr><w:numId w:val=\"1\"/></w:numPr></w:pPr></w:style>";
        using var linked = Open(DocxSample.Write(DocxSample.P("x", "<w:numPr><w:ilvl w:val=\"1\"/><w:numId w:val=\"2\"/></w:numPr>"), DocxSample.Styles + style, numbering));
        // numId 2 now uses abstract numbering 3, which has only the style link, yet level 1
        // resolves to "%2)" with a space suffix through L.
        Assert.Contains(linked.Read, l => l.StartsWith("paragraph 1 ") && l.EndsWith("list=2/1 \"%2)\" Space cur1"));
    }

    // w:lvlOverride/w:startOverride: applied once to the levels of its w:num (GetNumberingLevels -> ApplyLevelOverrides)
    [Fact]
    public void NumberingOverridesSetTheStartOnce()
    {
        using var filter = Open(DocxSample.Write(DocxSample.P("x"), DocxSample.Styles, DocxSample.Numbering));
        DocxInfo i = filter.docxInfo;
        DocxLevel[] levels = null;
        // Returns 1 when the num id exists. Level 0 takes the startOverride of 5, level 1 keeps
        // its start of 1, and the override is marked as updated.
        Assert.Equal(1, M.GetNumberingLevels(i, 2, ref levels));
        Assert.Equal((5, 1, 1), (levels[0].curNum, levels[1].curNum, i.docxNumList[1].lvlOverride[0].updated));
        levels[0].curNum = 7;
        // A second fetch of the same num must not reapply the override, so the 7 set by hand
        // survives.
        M.GetNumberingLevels(i, 2, ref levels);
        Assert.Equal(7, levels[0].curNum);
        // An unknown num id returns 0.
        Assert.Equal(0, M.GetNumberingLevels(i, 9, ref levels));
        levels = new[] { new DocxLevel { curNum = 1 }, new DocxLevel { curNum = 1 } };
        // The override with lvlIndex 4 points past the two levels, and the last override sets
        // nothing.
        DocxLevelOverride[] overrides = { new DocxLevelOverride { lvlIndex = 1, startOverride = 3 }, new DocxLevelOverride { lvlIndex = 4, startOverride = 9 }, new DocxLevelOverride() };
        M.ApplyLevelOverrides(levels, overrides);
        // Letters repeat once past 26: 26 gives Z, 27 would give AA, and 28 gives BB. The flag
        // picks upper or lower case.
        Assert.Equal(("a", "BB", "Z"), (M.IntToLetter(1, false), M.IntToLetter(28, true), M.IntToLetter(26, true)));
        // an override with no w:startOverride (a w:lvl alone) leaves its level's number
        Assert.Equal((1, 3, 1, 0), (levels[0].curNum, levels[1].curNum, overrides[0].updated, overrides[1].updated));
    }

    [Fact]
    public void FontTableIsReadAndEmbeddedFontsGoToTempFiles()
    {
        string path = DocxSample.Write(DocxSample.P("x"), fonts: DocxSample.Fonts
            + "<w:font w:name=\"Emb\"><w:embedRegular r:id=\"rIdE\" w:fontKey=\"{00112233-4455-6677-8899-AABBCCDDEEFF}\"/></w:font>");
        // 40 bytes whose values equal their index. Only the first 32 are changed below, so the
        // last 8 check that the filter stops at 32.
        byte[] plain = Enumerable.Range(0, 40).Select(b => (byte)b).ToArray();
        // The same bytes as the fontKey GUID, with the dashes removed, in text order.
        byte[] key = Convert.FromHexString("00112233445566778899AABBCCDDEEFF");
        using (var doc = WordprocessingDocument.Open(path, true))
        {
            FontPart part = doc.MainDocumentPart.FontTablePart.AddFontPart(FontPartType.FontOdttf, "rIdE");
            // Byte k below 32 is XORed with key[15 - k % 16]. Byte 0 uses the key's last byte,
            // byte 15 uses its first, and byte 16 starts the cycle again. The filter must undo
            // this.
            part.FeedData(new MemoryStream(plain.Select((b, k) => k < 32 ? (byte)(b ^ key[15 - k % 16]) : b).ToArray()));
        }
        string temp;
        using (var filter = Open(path))
        {
            DocxFont f = filter.docxInfo.fontTable.first;
            // panose1 is kept as ten raw bytes. Charset 00 and the family and pitch values are
            // stored as bytes.
            Assert.Equal(("Calibri", "020F0502020204030204", (byte)0, (byte)FontFamilyValues.Swiss, (byte)FontPitchValues.Variable), (f.name, Convert.ToHexString(f.panose1), f.charSet, f.fontFamily, f.pitch));
            Assert.Equal(("Times", (byte)0xCC), (f.next.altName, f.next.charSet));
            // The lookup goes by the primary name, not by the alternate name.
            Assert.Same(f.next, M.FindDocxFont(filter.docxInfo, "Times New Roman"));
            temp = f.next.next.pszEmbedRegularFont;
            // The third entry's regular face is written to a temp file holding the restored bytes.
            Assert.Equal(plain, File.ReadAllBytes(temp));
        }
        // Disposing the filter deletes the temp font file.
        Assert.False(File.Exists(temp));
    }

    [Fact]
    public void SectionsGivePageGeometryHeadersAndColumns()
    {
        using var filter = OpenSample();
        DocxSectPr s1 = filter.docxInfo.sectPrList.first, s2 = s1.next;
        // 12240 and 15840 twips give 816 and 1056 pixels, and the margins of 1440, 1800 and 720
        // give 96, 120 and 48. One column spans 816 - 2 × 120 = 576.
        Assert.Equal((816.0, 1056.0, 96.0, 120.0, 48.0, true, 1, 576.0), (s1.pageWidth, s1.pageHeight, s1.marginTop, s1.marginLeft, s1.marginHeader, s1.titlePage, s1.columns.count, s1.columns.col[0].width));
        // The SDK stores the first header part added at /word/header1.xml.
        Assert.Equal(("rIdH1", "rIdH2", "rIdF1", "/word/header1.xml"), (s1.headerRef.first.id, s1.headerRef.@default.id, s1.footerRef.@default.id, s1.headerRef.first.headerPart.Uri.ToString()));
        // 11906 / 15 = 793.73 and 360 / 15 = 24. Both column widths are asserted as 461, and the
        // 720-twip gap gives 48.
        Assert.Equal((PageOrientationValues.Landscape, 793.73, 24.0, 5, NumberFormatValues.LowerRoman, 2, 461.0, 48.0), (s2.pageOrient, Math.Round(s2.pageHeight, 2), s2.marginGutter, s2.numberStart, s2.numberFormat, s2.columns.count, s2.columns.col[1].width, s2.columns.col[1].space));
        Assert.Null(s2.next);
        // The logical height is 1056 - 2 × 96 = 864. The header starts at the header margin of 48.
        Assert.Equal((576.0, 864.0, 48.0), (filter.docxInfo.controls.pageLogicalWidth, filter.docxInfo.controls.pageLogicalHeight, s1.headerStartingPos));
        // ProcessHeadersAndFooters measures each section with its own columns (not the current section's)
        M.ProcessHeadersAndFooters(filter.docxInfo);
        // After all sections are processed, the width held is section two's column width of 461,
        // not section one's 576.
        Assert.Equal(461.0, filter.docxInfo.controls.pageLogicalWidth);
    }

    [Fact]
    public void ParagraphPropertiesAreRead()
    {
        using var filter = OpenSample();
        // Indents and tab positions become pixels: 720 gives 48, 360 gives 24, 2880 gives 192 and
        // 8640 gives 576. The spacing values stay in twips.
        Assert.Contains("paragraph 2 jc=Start ind=left48,right0,firstLine24 spacing=before120,after240,line360/Auto tabs=192:Left:Dot,576:Right:None", filter.Read);
        Assert.Contains("paragraph 6 jc=Start ind=left0,right0 spacing=before0,after160,line259/Auto borders=top:Single/8/#FF0000/1,left:-,bottom:Double/4/#0000FF/1,right:- shading=#FFFF00", filter.Read);
        using var framed = Open(DocxSample.Write(DocxSample.P("x", "<w:framePr w:w=\"2880\" w:h=\"720\" w:hRule=\"exact\" w:x=\"1440\" w:y=\"144\" w:hAnchor=\"page\" w:vAnchor=\"text\" w:wrap=\"around\"/>"
            + "<w:spacing w:line=\"300\" w:lineRule=\"exact\" w:beforeLines=\"50\"/><w:bidi/><w:cnfStyle w:val=\"000000000010\"/>")));
        DocxPrgPr p = framed.docxInfo.docxPrgPr;
        // 2880, 720 and 1440 twips give 192, 48 and 96 pixels, and 144 gives 9.6. Wrap around
        // lands in widthType.
        Assert.Equal((1, 192.0, 48.0, 96.0, 9.6, HorizontalAnchorValues.Page, HeightRuleValues.Exact, TextWrappingValues.Around), (p.frameProp.isFrame, p.frameProp.width, p.frameProp.height, p.frameProp.x, Math.Round(p.frameProp.y, 6), p.frameProp.horPosType, p.frameProp.heightType, p.frameProp.widthType));
        // beforeLines stays as 50, the raw value. w:bidi sets textDirection.
        Assert.Equal((300, LineSpacingRuleValues.Exact, 50, true), (p.spacing.line, p.spacing.lineRule, p.spacing.beforeLines, p.textDirection));
        // A 1 at position 11 of the cnfStyle value marks the last row's first cell.
        Assert.True(p.cnfStyle.swCell);
    }

    // w:tabs: sorted list, w:tab w:val="clear" removes, a tab at the first tab's position becomes the first
    [Fact]
    public void TabsAreSortedClearedAndKeptAtTheFirstPosition()
    {
        using var filter = Open(DocxSample.Write(DocxSample.P("x", "<w:tabs><w:tab w:val=\"left\" w:pos=\"2880\"/><w:tab w:val=\"right\" w:pos=\"1440\"/><w:tab w:val=\"center\" w:pos=\"4320\"/>"
            + "<w:tab w:val=\"decimal\" w:pos=\"1440\"/><w:tab w:val=\"clear\" w:pos=\"4320\"/></w:tabs>")));
        // Positions 2880, 1440 and 4320 give 192, 96 and 288. The clear tab removes 288.
        DocxPrTabs tabs = filter.docxInfo.docxPrgPr.tabs;
        string list = "";
        for (DocxTab t = tabs.first; t != null; t = t.next)
            list += $"{t.tabPos}:{t.tabType} ";
        // The decimal tab at 96 goes ahead of the right tab already at 96, giving three tabs in
        // position order.
        Assert.Equal(("96:Decimal 96:Right 192:Left ", 3), (list, tabs.count));
    }

    [Fact]
    public void TablesGiveCellGeometryMergesBordersAndStyles()
    {
        using var filter = OpenSample();
        // tblW 8640 gives 576, tblInd 144 gives 9.6, and cell margins of 108 twips truncate to 7.
        // The look value 04A0 sets first row, first column and no vertical bands.
        Assert.Contains(filter.Read, l => l.StartsWith("table 1 style=Grid width=576 indent=9.6 jc=Left look=firstRow:True,lastRow:False,firstColumn:True,lastColumn:False,noHBand:False,noVBand:True")
            && l.Contains("insideH=Dotted/4/#808080") && l.EndsWith("cellMargins=0,7,0,7 grid=192,192,192 rows=3 height=101.71"));
        // The bottom border is the double one from the first row's conditional style. The right
        // border is insideV, because the cell is not in the last column.
        Assert.Contains("    cell 1,1 x=9.6 width=192 span=0 valign=Top borders=top:Single/4/#000000,left:Single/4/#000000,bottom:Double/12/#4472C4,right:Single/4/#808080 margins=0,7,0,7 text=\"A\"", filter.Read);
        // x = 9.6 + 192 + 192 = 393.6. As the last column, its right border is the table's outer
        // border; top and bottom are the inside-horizontal dotted ones.
        Assert.Contains("    cell 2,2 x=393.6 width=192 span=0 vMerge=Restart valign=Center borders=top:Dotted/4/#808080,left:Single/4/#808080,bottom:Dotted/4/#808080,right:Single/4/#000000 margins=0,7,0,7 text=\"C23\"", filter.Read);
        // The spanned cell covers two grid columns: 2 × 192 = 384.
        Assert.Contains(filter.Read, l => l.StartsWith("    cell 2,1 x=9.6 width=384 span=2 valign=Top shading=#D9D9D9"));
        // text2 reads the theme's dk2 colour 44546A.
        Assert.Contains(filter.Read, l => l.StartsWith("    cell 3,1 ") && l.Contains("themeText=#44546A"));
        Assert.Contains(filter.Read, l => l.StartsWith("    cell 3,2 ") && l.Contains("right:Dashed/8/#FF0000"));
        // A run with no properties shows the defaults: minor theme fonts, size 22 and colour
        // 000000. "-" means no flags are set.
        Assert.Contains("  run \"End of section one\" font=Calibri cs=Arial size=22 color=#000000 -", filter.Read);
        // a theme fill with no theme part, a row height with a rule and no value
        using var plain = Open(DocxSample.Write(DocxSample.Table.Replace("w:val=\"720\" w:hRule", "w:hRule"), DocxSample.Styles, theme: false));
        // With no theme part, the theme fill falls back to white.
        Assert.Contains(plain.Read, l => l.StartsWith("    cell 3,1 ") && l.Contains("themeText=#FFFFFF"));
    }

    // w:tblLook w:val: 0x0020 = first row, 0x0200 = no horizontal bands, 0x0400 = no vertical bands
    [Fact]
    public void TableLookBitsGiveTheBands()
    {
        using var filter = Open(DocxSample.Write(DocxSample.P("x")));
        DocxTableLook look = new DocxTableLook();
        // 0420 = 0x0400 + 0x0020, so first row and no vertical bands are set and horizontal bands
        // stay on.
        M.GetTableLook(filter.docxInfo, new TableLook { Val = "0420" }, look);
        Assert.Equal((true, false, true), (look.firstRow, look.noHBand, look.noVBand));
    }

    [Fact]
    public void FieldsCheckBoxesHyperlinksAndContentControlsAreRead()
    {
        using var filter = OpenSample();
        Assert.Contains("  checkbox name=Check1 size=20 checked=True", filter.Read);
        // A field with no \* switch keeps the Decimal format.
        Assert.Contains("  field \"FORMCHECKBOX\" known=True format=Decimal", filter.Read);
        // \* ROMAN in capitals gives UpperRoman; compare the lower-case switch below.
        Assert.Contains("  field \"PAGE \\* ROMAN\" known=True format=UpperRoman", filter.Read);
        Assert.Contains("  hyperlink target=https://example.com/docs anchor=", filter.Read);
        Assert.Contains("  hyperlink target= anchor=top", filter.Read);
        Assert.Contains(filter.Read, l => l.StartsWith("content control alias=\"Summary\" tag=\"sum\"") && l.Contains("italic"));
        // Surrounding spaces are ignored, so the NUMPAGES case matches; the HYPERLINK instruction
        // with a null name is rejected.
        Assert.False(M.IsFieldType(" HYPERLINK x ", null));
        Assert.True(M.IsFieldType(" NUMPAGES ", "NUMPAGES"));
        // The lower-case argument "roman" picks LowerRoman instead of the Decimal given as the
        // default.
        Assert.Equal(NumberFormatValues.LowerRoman, M.GetFieldNumberFormat(new[] { "PAGE", "\\*", "roman" }, NumberFormatValues.Decimal));
    }

    [Fact]
    public void ColoursConvertToColorref()
    {
        using var filter = OpenSample();
        // The hex text's byte order is reversed into COLORREF, so red FF0000 becomes 0x0000FF.
        // "auto" and the one-character "F" both return the default passed in.
        Assert.Equal((0x0000FFu, 0x112233u, 0xABCDEFu), (M.LongFromHtml("FF0000", 1), M.LongFromHtml("auto", 0x112233), M.LongFromHtml("F", 0xABCDEF)));
        // A named colour can carry a trailing bracketed part, as in "red [2]". An unknown name
        // returns the default of 7.
        Assert.Equal((0x00FF00u, 0x0000FFu, 0x808080u, 7u), (M.LongFromHtmlSpec("#00FF00", 0), M.LongFromHtmlSpec("red [2]", 0), M.GetNamedColor("gray"), M.LongFromHtmlSpec("this", 7)));
        // Highlight names map to COLORREF, so yellow is 0x00FFFF and dark blue is 0x8B0000.
        Assert.Equal((0x00FFFFu, 0x8B0000u, 0xD3D3D3u), (M.GetHighlightColor(HighlightColorValues.Yellow), M.GetHighlightColor(HighlightColorValues.DarkBlue), M.GetHighlightColor(HighlightColorValues.LightGray)));
        // Theme colours also come back byte-reversed. An unknown name gives 0xFFFFFF.
        Assert.Equal((0x6A5444u, 0xC47244u, 0xFFFFFFu, 0xFFFFFFu), (M.GetThemeColor(filter.docxInfo, "text2"), M.GetThemeColor(filter.docxInfo, "accent1"), M.GetThemeColor(filter.docxInfo, "background1"), M.GetThemeColor(filter.docxInfo, "nothing")));
    }

    [Fact]
    public void UnitsConvertToPixelsOnAnyCulture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as the decimal separator, so parsing "1.5" or "2.54cm" correctly
        // shows that the code ignores the current culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            DocxInfo i = new DocxInfo { pageDPI = 96 };
            // One inch is 1440 twips or 914400 EMU, and both give 96 pixels. "1.5" rounds to 2.
            Assert.Equal((96.0, 96.0, 96.0, 2), (M.DXFromEU(96, 1440), M.DXFromEMU(96, 914400), M.DXFromTWips(72, 96), M.CIntFromExtantion("1.5")));
            // 1.5 inches × 96 = 144, 2.54 cm is one inch, and 72 pt is one inch. Pixels and
            // percentages are returned as given.
            Assert.Equal((144.0, 96.0, 96.0, 12.0, 50.0), (M.dbUnits(i, "1.5in"), Math.Round(M.dbUnits(i, "2.54cm"), 6), M.dbUnits(i, "72pt"), M.dbUnits(i, "12px"), M.dbUnits(i, "50%")));
            // The table width conversions read curSectPr, so a bare section with a scale factor of
            // 1 is supplied.
            i.curSectPr = new DocxSectPr { widthScaleFactor = 1 };
            // 108 / 15 = 7.2, truncated to 7. Nil gives 0, 1440 dxa gives 96, and the pct width
            // gives 0 here.
            Assert.Equal((7, 0, 96.0, 0.0), (M.TablePrWidthToDXUnitAuto(i, TableWidthValues.Dxa, 108), M.TablePrWidthToDXUnitAuto(i, TableWidthValues.Nil, 108), M.TableColWidthToDXPerc(i, TableWidthUnitValues.Dxa, 1440), M.TableColWidthToDXPerc(i, TableWidthUnitValues.Pct, 1440)));
            // a VML path's numbers: a one-character unit (%) takes one character
            double[] values = new double[2];
            // The return value 6 is the full length of "50%,20", so both numbers were read through
            // to the end.
            Assert.Equal(6, M.GetVmlPathParameters(i, "50%,20".ToCharArray(), 0, 2, values));
            Assert.Equal(new[] { 50.0, 20.0 }, values);
        }
        finally
        {
            // The culture is restored even on failure, so later tests run under the original one.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    // cnfStyle w:val positions 9-12: first row first/last column, last row first/last column (nw, ne, sw, se)
    [Fact]
    public void CnfStyleCornersAreInOrder()
    {
        DocxConditionalFormatStyle cnf = new DocxConditionalFormatStyle();
        // The cnfStyle helper is called with a null DocxInfo. The value has 1 at positions 9 and
        // 11, counted from one, which are the two first-column corners.
        M.GetConditionalFormatStyle(null, new ConditionalFormatStyle { Val = "000000001010" }, cnf);
        Assert.Equal((true, false, true, false), (cnf.nwCell, cnf.neCell, cnf.swCell, cnf.seCell));
    }

    [Fact]
    public void SlipsMended()
    {
        Assert.Equal(BorderValues.Dotted, M.CBrdValFromBrdValue("dotted"));
        // The shift is the free space, 30 - 10 = 20, for bottom; half of it, 10, for centre; and 0
        // for top.
        Assert.Equal((20.0, 10.0, 0.0), (M.GetRowShift(TableVerticalAlignmentValues.Bottom, 30, 10), M.GetRowShift(TableVerticalAlignmentValues.Center, 30, 10), M.GetRowShift(TableVerticalAlignmentValues.Top, 30, 10)));
        // w:pageBreakBefore while paginating: the new page starts at its first line
        DocxInfo i = new DocxInfo { parentElementsCount = 3, curPageNum = 1, docxPageElements = new[] { new DocxPageElements(), new DocxPageElements() } };
        i.flags.isInfo = true;
        i.docxPageElements[1].first.prgLineNum = 7;
        i.docxPageElements[1].last.prgLineNum = 5;
        M.ProcessPageBreakBefore(i, new PageBreakBefore(), new DocxPrgPr());
        // The page number advances to 2, and the previous page's last element is left at parent 2
        // with line -1. The new page's first line resets to 0, while its last line keeps 5.
        Assert.Equal((2, 2, -1, 0, 5), (i.curPageNum, i.docxPageElements[0].last.parent, i.docxPageElements[0].last.prgLineNum, i.docxPageElements[1].first.prgLineNum, i.docxPageElements[1].last.prgLineNum));
    }

    [Fact]
    public void MissingAndNonDocxFilesGiveClearErrors()
    {
        // A missing path throws FileNotFoundException with a readable message.
        Assert.Contains("no such file", Assert.Throws<FileNotFoundException>(() => Open("/nonexistent/x.docx")).Message);
        string text = Path.GetTempFileName();
        File.WriteAllText(text, "not a zip");
        // A file that is not a zip package throws InvalidDataException.
        Assert.Contains("not a DOCX document", Assert.Throws<InvalidDataException>(() => Open(text)).Message);
        // a main part that is no XML: the package is closed again
        string bad = DocxSample.Write("");
        using (var zip = System.IO.Compression.ZipFile.Open(bad, System.IO.Compression.ZipArchiveMode.Update))
            using (var writer = new StreamWriter(zip.GetEntry("word/document.xml").Open())) { writer.BaseStream.SetLength(0); writer.Write("<w:document"); }
        // A main part that is not valid XML also throws InvalidDataException.
        Assert.Throws<InvalidDataException>(() => Open(bad));
        // Opening the file with FileShare.None throws if a handle to it is still open, so this
        // line fails unless the failed Open released the package.
        new FileStream(bad, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
    }
}
