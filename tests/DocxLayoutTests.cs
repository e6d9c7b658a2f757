// 002_target: pages and the calls drawn for a page, through the start as the host calls it. Documents
// without styles use the filter's defaults: Times New Roman 10 pt (13 px at 96 DPI: the stand-in's characters are
// 7 px wide, lines 13 px high), single spacing, Letter pages with 1" margins (body 96..720 x 96..960).
extern alias target;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using target::DocXFilter;
using Xunit;

public unsafe class DocxLayoutTests
{
    record TextCall(double X, double Y, int Font, string Color, string Text);

    // the page's calls, and its texts in drawing order
    static (string[] calls, List<TextCall> texts) Draw(string path, int page, out int pages)
    {
        // The engine is declared before the filter so it outlives it; the filter's block closes
        // before Calls is read, so anything the filter emits while closing is recorded too.
        using var engine = new RecordingEngine();
        using (DocxFilter filter = DocxFilter.Open(path, 96, engine.Handle))
        {
            pages = filter.PageCount;
            filter.DrawPage(page);
        }
        string[] calls = engine.Calls;
        // Only text output calls become TextCall; every other call stays in calls for the border
        // and shading checks.
        var texts = calls.Where(c => c.StartsWith("ExtTextOutW ")).Select(c =>
        {
            // Fields are read only from the part before " text=", so a text holding "x=" or "y="
            // is never taken for a field.
            string head = c.Substring(0, c.IndexOf(" text="));
            // The text is everything after " text=", spaces included, so trailing spaces of a line
            // stay in Text.
            return new TextCall(Num(head, "x"), Num(head, "y"), (int)Num(head, "font"), Field(head, "color"), c.Substring(c.IndexOf(" text=") + 6));
        }).ToList();
        return (calls, texts);
    }

    /// <summary>
    /// The prefix is key plus "=", so "x" matches "x=" but never "x1="; a call without the key
    /// makes First throw.
    /// </summary>
    static string Field(string call, string key) => call.Split(' ').First(f => f.StartsWith(key + "=")).Substring(key.Length + 1);

    /// <summary>
    /// Invariant culture, so "109.5" reads as 109.5 whatever the current culture is.
    /// </summary>
    static double Num(string call, string key) => double.Parse(Field(call, key), CultureInfo.InvariantCulture);

    /// <summary>
    /// Words of five characters, "word0" to "word9" and round again; Words(3) is "word0 word1
    /// word2", 17 characters.
    /// </summary>
    static string Words(int n, string word = "word") => string.Join(" ", Enumerable.Range(0, n).Select(k => word + k % 10));

    static string P(string text, string pPr = "") => DocxSample.P(text, pPr);

    [Fact]
    public void PagesEndWhereTheTextFillsThemAndAtPageBreaks()
    {
        // 40 paragraphs of 3 lines (13 px each): 22 fit the 864 px body; all text drawn once, in order, in the body
        string body = string.Concat(Enumerable.Range(0, 40).Select(k => P($"P{k} " + Words(40))));
        string path = DocxSample.Write(body, theme: false);
        var all = new List<TextCall>();
        // This first draw only gives the page count for the loop.
        Draw(path, 1, out int pages);
        Assert.Equal(2, pages);
        for (int page = 1; page <= pages; page++)
        {
            var texts = Draw(path, page, out _).texts;
            // A call's right end is its trimmed length at 7 px a character; it may pass the right
            // margin by half a pixel at most.
            Assert.All(texts, t => Assert.True(t.Y >= 96 && t.Y + 13 <= 960 && t.X >= 96 && t.X + t.Text.TrimEnd().Length * 7 <= 720.5, t.ToString()));
            // No two text calls on one page share a y: each line is drawn by one call here.
            Assert.Equal(texts.Count, texts.Select(t => t.Y).Distinct().Count());
            all.AddRange(texts);
        }
        // Every word of every paragraph, in source order, across both pages: none lost and none
        // drawn twice.
        Assert.Equal(Enumerable.Range(0, 40).SelectMany(k => ($"P{k} " + Words(40)).Split(' ')), all.SelectMany(t => t.Text.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
        // Each paragraph takes 3 lines, 39 px; 22 of them end at 96 + 858 = 954, and a 23rd would
        // end at 993, past 960.
        Assert.Equal(("P22 ", 96.0), (Draw(path, 2, out _).texts[0].Text.Substring(0, 4), Draw(path, 2, out _).texts[0].Y));

        // pages that end in page breaks: exactly that many pages; w:pageBreakBefore starts one; a paragraph split
        // over a page goes on at the body's top
        path = DocxSample.Write("<w:p><w:r><w:t>A</w:t><w:br w:type=\"page\"/><w:t>B</w:t><w:br w:type=\"page\"/></w:r></w:p>" + P("C") + P("D", "<w:pageBreakBefore/>")
            + P(Words(5000)), theme: false);
        // The page break inside a run splits it: only "A" is on page 1.
        Assert.Equal(new[] { "A" }, Draw(path, 1, out pages).texts.Select(t => t.Text));
        Assert.Equal(new[] { "B" }, Draw(path, 2, out _).texts.Select(t => t.Text));
        // The rest of the first paragraph after its second break is an empty line, 96..109, so C
        // starts at 109.
        Assert.Equal(("C", 109.0), (Draw(path, 3, out _).texts.Single().Text, Draw(path, 3, out _).texts[0].Y));
        var page4 = Draw(path, 4, out _).texts;
        var page5 = Draw(path, 5, out _).texts;
        // D starts page 4 for its w:pageBreakBefore; a page holds 66 lines (864 / 13 = 66.5); 15
        // words make 89 characters, 623 px, and a 16th would need 665.
        Assert.Equal(("D", 66, 96.0), (page4[0].Text, page4.Count, page5[0].Y));
        Assert.Equal(9, pages);   // D and 65 lines of 15 words, then 66 lines a page: 334 lines

        // an empty body: one page, nothing on it
        Assert.Empty(Draw(DocxSample.Write("", theme: false), 1, out pages).texts);
        Assert.Equal(1, pages);
        // an empty content control takes no place
        Assert.Equal(new[] { (96.0, "a"), (109.0, "b") }, Draw(DocxSample.Write(P("a") + "<w:sdt><w:sdtContent/></w:sdt>" + P("b"), theme: false), 1, out _).texts.Select(t => (t.Y, t.Text)));
    }

    [Fact]
    public void LinesBreakAtTheColumnWidthAndTakeTheirAlignmentIndentsAndSpacing()
    {
        // 30 words of 5 characters a paragraph, each paragraph's words its own letter: 15 words fill a 624 px line
        string[] pPr = { "<w:jc w:val=\"both\"/>", "<w:jc w:val=\"center\"/>", "<w:jc w:val=\"right\"/><w:ind w:left=\"1440\" w:right=\"720\"/>",
            "<w:ind w:left=\"720\" w:hanging=\"360\"/><w:spacing w:before=\"240\" w:after=\"120\"/>", "<w:spacing w:line=\"480\" w:lineRule=\"exact\"/>",
            "<w:spacing w:line=\"120\" w:lineRule=\"atLeast\"/>", "<w:spacing w:line=\"360\" w:lineRule=\"auto\"/>" };
        // Each paragraph's words start with their own letter ("abcd0", "bbcd0", ...), so a text's
        // first letter gives its paragraph.
        string body = string.Concat(pPr.Select((pr, k) => P(Words(30, (char)('a' + k) + "bcd"), pr)));
        var texts = Draw(DocxSample.Write(body, theme: false), 1, out _).texts;
        // Texts on one y form one line: its left x, its right end, its calls, and its paragraph.
        var lines = texts.GroupBy(t => t.Y).Select(g => (y: g.Key, x: g.Min(t => t.X), end: g.Max(t => t.X + t.Text.TrimEnd().Length * 7), count: g.Count(), p: g.First().Text[0] - 'a')).ToList();
        // Paragraph 2 is 480 px wide: 11 words (455 px) a line, 30 words in 3 lines; paragraph 3
        // takes 14 words on its 600 px first line and 13 on its 576 px others, 3 lines.
        Assert.Equal(new[] { 2, 2, 3, 3, 2, 2, 2 }, lines.GroupBy(l => l.p).Select(g => g.Count()));
        // All letters in source order; spaces are left out since justification changes them.
        Assert.Equal(string.Concat(pPr.Select((pr, k) => Words(30, (char)('a' + k) + "bcd"))).Replace(" ", ""), string.Concat(texts.Select(t => t.Text)).Replace(" ", ""));
        // a line takes the words that fit: the next line's first word would not
        for (int l = 0; l + 1 < lines.Count; l++)
            if (lines[l].p == lines[l + 1].p && lines[l].p != 2)
                Assert.True(lines[l].end + 7 * 6 > 720, $"line {l}");
        // justified: a full line from margin to margin, word by word; the last line not stretched
        Assert.Equal((96.0, 720.0, 15), (lines[0].x, Math.Round(lines[0].end), lines[0].count));
        // The last justified line keeps its 15 words in one call from the left margin.
        Assert.Equal((96.0, 1), (lines[1].x, lines[1].count));
        // centred: the free width on both sides; right: at the right indent, within the left indent
        Assert.True(Math.Abs(lines[3].x - 96 - (720 - lines[3].end)) <= 1);
        // Paragraph 2's lines end at 720 - 48 = 672 and start no further left than 96 + 96.
        Assert.All(lines.Skip(4).Take(3), l => Assert.True(Math.Abs(l.end - 672) <= 1 && l.x >= 192));
        // hanging indent: the first line 24 px left of the others; spacing before 16 px, after 8 px
        Assert.Equal((120.0, 144.0, 144.0), (lines[7].x, lines[8].x, lines[9].x));
        // Spacing before 240 twips is 16 px, added to the 13 px line.
        Assert.Equal((13 + 16.0, 13.0), (lines[7].y - lines[6].y, lines[8].y - lines[7].y));
        // exact 24 pt = 32 px, at least 6 pt keeps 13 px, 1.5 lines = 19.5 px; the spacing after comes before the next
        Assert.Equal((13 + 8.0, 32.0, 32.0), (lines[10].y - lines[9].y, lines[11].y - lines[10].y, lines[12].y - lines[11].y));
        // At least 120 twips is 8 px, below the 13 px line, which keeps its 13.
        Assert.Equal((13.0, 13.0), (lines[13].y - lines[12].y, lines[14].y - lines[13].y));
        // Auto 360 is 360 / 240 = 1.5 lines: 13 * 1.5 = 19.5 px.
        Assert.True(Math.Abs(lines[15].y - lines[14].y - 19.5) <= 1);
    }

    [Fact]
    public void TabsGoToTheirStopsWithTheirLeadersAndToTheDefaultGrid()
    {
        string body = "<w:p><w:pPr><w:tabs><w:tab w:val=\"left\" w:pos=\"2880\" w:leader=\"dot\"/><w:tab w:val=\"right\" w:pos=\"8640\" w:leader=\"hyphen\"/></w:tabs></w:pPr>"
            + "<w:r><w:t>Name</w:t><w:tab/><w:t>Value</w:t><w:tab/><w:t>42</w:t></w:r></w:p>"
            + "<w:p><w:r><w:t>a</w:t><w:tab/><w:t>b</w:t><w:tab/><w:t>c</w:t></w:r></w:p>"
            + "<w:p><w:r><w:t>left</w:t><w:ptab w:relativeTo=\"margin\" w:alignment=\"right\" w:leader=\"none\"/><w:t>right</w:t></w:r></w:p>"
            + "<w:p><w:r><w:tab/><w:tab/><w:t>d</w:t></w:r></w:p>";
        // The default stop of 720 twips is 48 px.
        var texts = Draw(DocxSample.Write(body, settings: "<w:defaultTabStop w:val=\"720\"/>", theme: false), 1, out _).texts;
        // Leaders are whole characters: "Name" ends at 124 and 23 dots fill up to 288; "Value"
        // ends at 323 and 47 hyphens fill up to 658, where "42" starts.
        Assert.Equal(new[] { "Name", new string('.', 23), "Value", new string('-', 47), "42", "a", "b", "c", "left", "right", "d" }, texts.Select(t => t.Text));
        // the left stop at 2" (192 px), the dots ending there; the right stop at 6": "42" ends at 96 + 576
        Assert.Equal((96 + 192.0, 96 + 192.0), (texts[2].X, texts[1].X + 23 * 7));
        // "42" is 14 px wide and ends at the right stop, 96 + 576; the hyphens end where it
        // starts.
        Assert.Equal((96 + 576.0, texts[4].X), (texts[4].X + 14, texts[3].X + 47 * 7));
        // no stops: the default grid of 0.5" (48 px); a tab from a stop goes on to the next
        Assert.Equal((144.0, 192.0, 192.0), (texts[6].X, texts[7].X, texts[10].X));
        // a positional tab to the right margin
        Assert.Equal(720.0, texts[9].X + 5 * 7);
    }

    [Fact]
    public void ListLabelsAreCountedDrawnInTheHangingIndentAndGoOnOverPages()
    {
        string numbering = "<w:abstractNum w:abstractNumId=\"0\"><w:multiLevelType w:val=\"hybridMultilevel\"/>"
            + "<w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.\"/><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl>"
            + "<w:lvl w:ilvl=\"1\"><w:start w:val=\"1\"/><w:numFmt w:val=\"lowerRoman\"/><w:lvlText w:val=\"%1.%2\"/><w:suff w:val=\"space\"/></w:lvl></w:abstractNum>"
            + "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>";
        // Level 0 items give the list's indent themselves; level 1 items have none, so their label
        // starts at the margin.
        string item(int level, string text) => P(text, $"<w:numPr><w:ilvl w:val=\"{level}\"/><w:numId w:val=\"1\"/></w:numPr>" + (level == 0 ? "<w:ind w:left=\"720\" w:hanging=\"360\"/>" : ""));
        string path = DocxSample.Write(item(0, "one") + item(1, "sub") + item(1, "sub") + item(0, "two") + item(1, "sub") + "<w:p><w:r><w:br w:type=\"page\"/></w:r></w:p>" + item(0, "three"),
            numbering: numbering, theme: false);
        var texts = Draw(path, 1, out _).texts;
        // Level 1 counts again from i under each new level 0 item; "%1.%2" with the space suffix
        // gives "1.i " with its trailing space.
        Assert.Equal(new[] { "1.", "one", "1.i ", "sub", "1.ii ", "sub", "2.", "two", "2.i ", "sub" }, texts.Select(t => t.Text));
        // the label at left - hanging, the text at the left indent; the space suffix puts the text after it
        Assert.Equal((120.0, 144.0, 96.0, 96 + 7 * 4.0), (texts[0].X, texts[1].X, texts[2].X, texts[3].X));
        // The count goes on over the page break: the third item is 3.
        Assert.Equal(new[] { "3.", "three" }, Draw(path, 2, out _).texts.Select(t => t.Text));
        // in a table's cell, measured before it is drawn: each label counted once
        string table = "<w:tbl><w:tblPr/><w:tblGrid><w:gridCol w:w=\"2880\"/></w:tblGrid><w:tr><w:tc>" + item(0, "a") + item(0, "b") + "</w:tc></w:tr></w:tbl>";
        path = DocxSample.Write(item(0, "one") + table + item(0, "two"), numbering: numbering, theme: false);
        // Items in the cell share the count with the body: 2 and 3, then 4 after the table, with
        // no label counted twice.
        Assert.Equal(new[] { "1.", "one", "2.", "a", "3.", "b", "4.", "two" }, Draw(path, 1, out _).texts.Select(t => t.Text));
    }

    [Fact]
    public void TablesDrawTheirGridShadingMergedCellsAndRowsOverPages()
    {
        // A cell of the given width in twips with one paragraph; 2880 twips is 192 px.
        string cell(string text, int width, string tcPr = "") => $"<w:tc><w:tcPr><w:tcW w:w=\"{width}\" w:type=\"dxa\"/>{tcPr}</w:tcPr>{P(text)}</w:tc>";
        string rows = "<w:tr>" + cell("head", 2880, "<w:shd w:val=\"clear\" w:fill=\"C0C0C0\"/>") + cell("down", 2880, "<w:vMerge w:val=\"restart\"/>") + "</w:tr>"
            + "<w:tr>" + cell("x", 2880) + cell("", 2880, "<w:vMerge/>") + "</w:tr>"
            + "<w:tr>" + cell("both", 5760, "<w:gridSpan w:val=\"2\"/>") + "</w:tr>"
            + string.Concat(Enumerable.Range(0, 80).Select(r => "<w:tr><w:trPr><w:trHeight w:val=\"" + (r % 2 == 0 ? 300 : 600) + "\"/></w:trPr>" + cell("r" + r, 2880) + cell("", 2880) + "</w:tr>"));
        string border = "w:val=\"single\" w:sz=\"8\" w:color=\"FF0000\"";
        string table = $"<w:tbl><w:tblPr><w:tblBorders><w:top {border}/><w:left {border}/><w:bottom {border}/><w:right {border}/><w:insideH {border}/><w:insideV {border}/></w:tblBorders>"
            + "<w:tblCellMar><w:left w:w=\"108\" w:type=\"dxa\"/></w:tblCellMar></w:tblPr><w:tblGrid><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/></w:tblGrid>" + rows + "</w:tbl>";
        // Rows of 300 twips are 20 px and rows of 600 are 40 px, alternating.
        string path = DocxSample.Write(P("before") + table + P("after"), theme: false);
        var (calls, texts) = Draw(path, 1, out int pages);
        Assert.Equal(new[] { "before", "head", "down", "x", "both" }, texts.Take(5).Select(t => t.Text));
        // cells at the grid (192 px columns) and their left margin (7.2 px), rows of 13 px from y 109
        Assert.Equal((103.0, 295.0, 103.0, 109.0, 122.0), (texts[1].X, texts[2].X, texts[3].X, texts[1].Y, texts[3].Y));
        // The shading brush is found by its colour and its id used in the rectangle: the head
        // cell, 192 x 13 at 96, 109, with no pen.
        Assert.Contains("AddDrawRectangle pen=0 brush=" + Field(calls.First(c => c.StartsWith("SetDrawBrush ") && c.Contains("color=#C0C0C0")), "id") + " x=96 y=109 w=192 h=13", calls);
        var lines = calls.Where(c => c.StartsWith("AddDrawLine ")).Select(c => (x1: Num(c, "x1"), y1: Num(c, "y1"), x2: Num(c, "x2"), y2: Num(c, "y2"))).ToList();
        // The head cell's top, its right border against the second column, and its bottom.
        Assert.Contains((96.0, 109.0, 288.0, 109.0), lines);
        Assert.Contains((288.0, 109.0, 288.0, 122.0), lines);
        Assert.Contains((96.0, 122.0, 288.0, 122.0), lines);
        Assert.DoesNotContain((288.0, 122.0, 480.0, 122.0), lines);          // the vertically merged cells: no border between
        Assert.DoesNotContain((288.0, 135.0, 288.0, 148.0), lines);          // the spanning cell: no inner border
        // No line is drawn above or below the body.
        Assert.All(lines, l => Assert.True(l.y1 >= 96 && l.y2 <= 960));
        // the rows that do not fit go on at the next page's top, from the first row left out
        string last = texts.Last(t => t.Text.StartsWith("r")).Text;
        var next = Draw(path, 2, out _).texts;
        // Page 2 goes on at its top with the row after the last one page 1 drew.
        Assert.Equal(("r" + (int.Parse(last.Substring(1)) + 1), 96.0), (next[0].Text, next[0].Y));
        Assert.Equal((3, "after"), (pages, Draw(path, 3, out _).texts.Last().Text));
        // rows over more than two pages (66 rows of 13 px a page): each page goes on from the row the one before left out
        rows = string.Concat(Enumerable.Range(0, 200).Select(r => "<w:tr>" + cell("r" + r, 2880) + "</w:tr>"));
        path = DocxSample.Write(P("before") + "<w:tbl><w:tblPr/><w:tblGrid><w:gridCol w:w=\"2880\"/></w:tblGrid>" + rows + "</w:tbl>" + P("after"), theme: false);
        texts = Draw(path, 3, out pages).texts;
        var page4 = Draw(path, 4, out _).texts;
        // "before" and r0..r64 fill page 1 (66 lines), r65..r130 page 2 and r131..r196 page 3;
        // page 4 holds r197..r199 and "after" at 96 + 3 * 13.
        Assert.Equal((4, "r131", "r196", "r197", "after", 96 + 3 * 13.0), (pages, texts[0].Text, texts.Last().Text, page4[0].Text, page4.Last().Text, page4.Last().Y));
    }

    [Fact]
    public void ATableRowEndingOnThePageBottomIsNotDrawnAgainOnTheNextPage()
    {
        // 60 rows of 16 px from the body's top: r53 ends on the body's bottom (960), page 2 starts with r54
        string rows = string.Concat(Enumerable.Range(0, 60).Select(r => "<w:tr><w:trPr><w:trHeight w:val=\"240\"/></w:trPr><w:tc>" + P("r" + r) + "</w:tc></w:tr>"));
        string path = DocxSample.Write("<w:tbl><w:tblPr/><w:tblGrid><w:gridCol w:w=\"2880\"/></w:tblGrid>" + rows + "</w:tbl>", theme: false);
        TextCall last = Draw(path, 1, out _).texts.Last(), next = Draw(path, 2, out _).texts[0];
        // 240 twips is 16 px; r53 starts at 96 + 53 * 16 = 944, and ending exactly on 960 still
        // fits.
        Assert.Equal(("r53", 944.0, "r54", 96.0), (last.Text, last.Y, next.Text, next.Y));
    }

    [Fact]
    public void ATablesFirstRowEndingOnThePageBottomStaysOnThePage()
    {
        // 65 lines of 13 px (96..941), then rows of 19 px: r0 ends on the body's bottom (960) and stays; r1 starts page 2
        string rows = string.Concat(Enumerable.Range(0, 3).Select(r => "<w:tr><w:trPr><w:trHeight w:val=\"285\"/></w:trPr><w:tc>" + P("r" + r) + "</w:tc></w:tr>"));
        string path = DocxSample.Write(string.Concat(Enumerable.Range(1, 65).Select(k => P("L" + k))) + "<w:tbl><w:tblPr/><w:tblGrid><w:gridCol w:w=\"2880\"/></w:tblGrid>" + rows + "</w:tbl>", theme: false);
        TextCall last = Draw(path, 1, out _).texts.Last(), next = Draw(path, 2, out _).texts[0];
        // 285 twips is 19 px: r0 runs from 941 to 960.
        Assert.Equal(("r0", 941.0, "r1", 96.0), (last.Text, last.Y, next.Text, next.Y));
    }

    [Fact]
    public void TableRowsArePlacedInTheColumnByTheirOwnOrTheTablesAlignment()
    {
        // a 160 px table centred in the 624 px column (x 328); its second row's own w:jc puts it at the right (x 560)
        string tc(string text) => "<w:tc><w:tcPr><w:tcW w:w=\"2400\" w:type=\"dxa\"/></w:tcPr>" + P(text) + "</w:tc>";
        string path = DocxSample.Write("<w:tbl><w:tblPr><w:jc w:val=\"center\"/></w:tblPr><w:tblGrid><w:gridCol w:w=\"2400\"/></w:tblGrid><w:tr>" + tc("a")
            + "</w:tr><w:tr><w:trPr><w:jc w:val=\"right\"/></w:trPr>" + tc("b") + "</w:tr><w:tr>" + tc("c") + "</w:tr></w:tbl>", theme: false);
        // 2400 twips is 160 px: centred at 96 + (624 - 160) / 2 = 328, right at 720 - 160 = 560;
        // with no cell margins the text starts at the cell's left.
        Assert.Equal(new[] { 328.0, 560.0, 328.0 }, Draw(path, 1, out _).texts.Select(t => t.X));
    }

    [Fact]
    public void ACellsOwnMarginsOverrideTheTablesOnTheSidesTheyGiveForThatCellOnly()
    {
        // table margins left 10 px; cell 1's tcMar top 4 px keeps the left 10; cell 2 (192 px on) gets no top, and its
        // right 20 px ends its right-aligned 7 px "b" at 480 - 20
        string tc(string tcMar, string p) => "<w:tc><w:tcPr><w:tcMar>" + tcMar + "</w:tcMar></w:tcPr>" + p + "</w:tc>";
        string path = DocxSample.Write("<w:tbl><w:tblPr><w:tblCellMar><w:left w:w=\"150\" w:type=\"dxa\"/></w:tblCellMar></w:tblPr><w:tblGrid><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/></w:tblGrid>"
            + "<w:tr>" + tc("<w:top w:w=\"60\" w:type=\"dxa\"/>", P("a")) + tc("<w:right w:w=\"300\" w:type=\"dxa\"/>", P("b", "<w:jc w:val=\"right\"/>")) + "</w:tr></w:tbl>", theme: false);
        // 150 twips is 10 px, 60 is 4, 300 is 20: "a" at 96 + 10, 96 + 4; "b" starts at 480 - 20 -
        // 7 = 453, at the row's top.
        Assert.Equal(new[] { (106.0, 100.0), (453.0, 96.0) }, Draw(path, 1, out _).texts.Select(t => (t.X, t.Y)));
    }

    [Fact]
    public void HeadersAndFootersOfThePageAreDrawnAboveAndBelowTheBody()
    {
        string sect(string extra) => "<w:sectPr><w:headerReference w:type=\"first\" r:id=\"rIdH1\"/><w:headerReference w:type=\"default\" r:id=\"rIdH2\"/>"
            + "<w:footerReference w:type=\"default\" r:id=\"rIdF1\"/>" + extra + "</w:sectPr>";
        string header2 = P("running header") + P("second line");
        // Only a default footer is given, so the title page, which takes the first header, has no
        // footer.
        string path = DocxSample.Write(P(Words(3000)) + sect("<w:titlePg/>"), headerFirst: P("title header"), headerDefault: header2, footerDefault: P("footer"), theme: false);
        var page1 = Draw(path, 1, out int pages).texts;
        var page2 = Draw(path, 2, out _).texts;
        // the title page's own header at the header distance (48 px); the footer above the footer distance
        Assert.Equal(("title header", 48.0), (page1[0].Text, page1[0].Y));
        Assert.DoesNotContain(page1, t => t.Text == "footer");
        Assert.Equal(("running header", 48.0, "second line", 61.0), (page2[0].Text, page2[0].Y, page2[1].Text, page2[1].Y));
        // The footer line's top is the page height less the footer distance and one 13 px line:
        // 1056 - 48 - 13 = 995.
        Assert.Equal(("footer", 1056 - 48 - 13.0), (page2[2].Text, page2[2].Y));
        // the body under the header and above the footer
        Assert.Equal(96.0, page2[3].Y);
        Assert.True(page2.Skip(3).All(t => t.Y >= 96 && t.Y + 13 <= 1056 - 96));
        Assert.True(pages >= 3);

        // a second section: on a new page, its own title page, landscape, pages numbered from 5 in roman
        string footer = "<w:p><w:fldSimple w:instr=\" PAGE \"><w:r><w:t>1</w:t></w:r></w:fldSimple></w:p>";
        // The first section ends with "one" and gives only the footer; the last section starts a
        // new page with its own title page.
        path = DocxSample.Write(P("one", "<w:sectPr><w:footerReference w:type=\"default\" r:id=\"rIdF1\"/></w:sectPr>") + P("two") + "<w:p><w:r><w:br w:type=\"page\"/></w:r></w:p>"
            + sect("<w:pgSz w:w=\"15840\" w:h=\"12240\" w:orient=\"landscape\"/><w:pgNumType w:fmt=\"lowerRoman\" w:start=\"5\"/><w:titlePg/>"),
            headerFirst: P("title header"), headerDefault: header2, footerDefault: footer, theme: false);
        // The footer's page number is drawn before the body text.
        Assert.Equal("1one", string.Concat(Draw(path, 1, out pages).texts.Select(t => t.Text)));
        var second = Draw(path, 2, out _).texts;
        Assert.Equal("title headertwo", string.Concat(second.Select(t => t.Text)));   // no first-page footer
        var third = Draw(path, 3, out _).texts;
        // Page 3 is the second section's second page: 5 in roman is v, so this is vi; the
        // landscape page is 816 px high, so the footer is at 816 - 48 - 13.
        Assert.Equal(("running headersecond linevi", 3, 816 - 48 - 13.0), (string.Concat(third.Select(t => t.Text)), pages, third[2].Y));

        // a section that gives no header or footer goes on with the section before's
        path = DocxSample.Write(P("one", sect("")) + P("two") + "<w:sectPr/>", headerFirst: P("title header"), headerDefault: header2, footerDefault: P("footer"), theme: false);
        // On page 2, header and footer first, then the body.
        Assert.Equal("running headersecond linefootertwo", string.Concat(Draw(path, 2, out _).texts.Select(t => t.Text)));
    }

    [Fact]
    public void TextFlowsThroughTheSectionsColumnsAndOnToANewPageAfterTheLast()
    {
        // two columns of 288 px, 48 px apart: 66 lines of 13 px in each; a column break ends the column; the header across the page
        string body = string.Concat(Enumerable.Range(1, 140).Select(k => P("L" + k))) + "<w:p><w:r><w:t>a</w:t><w:br w:type=\"column\"/><w:t>b</w:t></w:r></w:p>"
            + "<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rIdH2\"/><w:cols w:num=\"2\" w:space=\"720\"/></w:sectPr>";
        // The columns are (624 - 48) / 2 = 288 px wide, the second at 96 + 288 + 48 = 432; the
        // header is one line across the page.
        string path = DocxSample.Write(body, headerDefault: P(Words(10)), theme: false);
        var page1 = Draw(path, 1, out int pages).texts;
        var page2 = Draw(path, 2, out _).texts;
        Assert.Equal((2, Words(10), 96.0), (pages, page1[0].Text, page1[0].X));
        // Index 0 is the header, so L66 is at index 66, 96 + 65 * 13 = 941: the last line of the
        // first column.
        Assert.Equal(("L66", 96.0, 96 + 65 * 13.0), (page1[66].Text, page1[66].X, page1[66].Y));
        Assert.Equal(("L67", 432.0, 96.0, "L132", 432.0), (page1[67].Text, page1[67].X, page1[67].Y, page1.Last().Text, page1.Last().X));
        Assert.Equal(("L133", 96.0, 96.0), (page2[1].Text, page2[1].X, page2[1].Y));
        // L133..L140 and the "a" line fill the first column; the column break puts "b" at the
        // second column's top.
        Assert.Equal(("a", 96.0, "b", 432.0, 96.0), (page2[^2].Text, page2[^2].X, page2[^1].Text, page2[^1].X, page2[^1].Y));
    }

    [Fact]
    public void AParagraphIsLaidOutInItsColumnsWidthAndKeepsItInTheNext()
    {
        // columns of 192 and 288 px, 96 px apart: 4 words a line in the first; a paragraph going on in the second keeps them
        string body = string.Concat(Enumerable.Range(1, 64).Select(k => P("L" + k))) + P(Words(40))
            + "<w:sectPr><w:cols w:num=\"2\" w:equalWidth=\"0\"><w:col w:w=\"2880\" w:space=\"1440\"/><w:col w:w=\"4320\"/></w:cols></w:sectPr>";
        var texts = Draw(DocxSample.Write(body, theme: false), 1, out _).texts;
        // 4 words make 23 characters, 161 px; a 5th would need 203 of 192; "L1".."L64" and two
        // lines of the paragraph fill the first column's 66 lines.
        Assert.Equal((Words(4) + " ", Words(40)), (texts[64].Text, string.Concat(texts.Skip(64).Select(t => t.Text))));
        // The second column starts at 96 + 192 + 96 = 384.
        Assert.Equal((384.0, 96.0), (texts[66].X, texts[66].Y));
    }

    [Fact]
    public void AContinuousSectionsColumnsStartWhereItStartsOnItsFirstPage()
    {
        // 10 lines in one column (96..226), then two columns of 56 lines from y 226; on page 2 from the body's top
        string body = string.Concat(Enumerable.Range(1, 10).Select(k => P("H" + k, k == 10 ? "<w:sectPr/>" : ""))) + string.Concat(Enumerable.Range(1, 130).Select(k => P("L" + k)))
            + "<w:sectPr><w:type w:val=\"continuous\"/><w:cols w:num=\"2\" w:space=\"720\"/></w:sectPr>";
        // The columns below the 10 lines hold (960 - 226) / 13 = 56 lines: L1..L56, then
        // L57..L112, then L113 at page 2's top.
        string path = DocxSample.Write(body, theme: false);
        var page1 = Draw(path, 1, out int pages).texts;
        TextCall col2 = page1.First(t => t.Text == "L57"), next = Draw(path, 2, out _).texts[0];
        Assert.Equal((2, 432.0, 226.0, "L112", 432.0), (pages, col2.X, col2.Y, page1.Last().Text, page1.Last().X));
        Assert.Equal(("L113", 96.0, 96.0), (next.Text, next.X, next.Y));
    }

    [Fact]
    public void AContinuousSectionIsDrawnInItsOwnColumnsOnThePageWhereItStarts()
    {
        // a long paragraph after a one-column heading: drawn in the column's width, as it is from the page's top
        string text = string.Join(" ", Enumerable.Range(0, 1000).Select(k => "W" + k)), cols = "<w:sectPr><w:type w:val=\"continuous\"/><w:cols w:num=\"2\" w:space=\"720\"/></w:sectPr>";
        var alone = Draw(DocxSample.Write(P(text) + cols, theme: false), 1, out _).texts;
        var page1 = Draw(DocxSample.Write(P("Head", "<w:sectPr/>") + P(text) + cols, theme: false), 1, out _).texts;
        // The lines under the heading break as they do alone: index 0 is "Head".
        Assert.Equal((alone[0].Text, alone[1].Text), (page1[1].Text, page1[2].Text));
        string[] words = page1.SelectMany(t => t.Text.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        // No word repeated, and the last is W999: the whole paragraph is on page 1.
        Assert.Equal((words.Length, "W999"), (words.Distinct().Count(), words.Last()));
    }

    [Fact]
    public void FieldsGiveThePageNumberPageCountAndCheckBoxes()
    {
        string footer = "<w:p><w:r><w:t xml:space=\"preserve\">Page </w:t></w:r><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText xml:space=\"preserve\"> PAGE </w:instrText></w:r>"
            + "<w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:t>9</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r><w:r><w:t xml:space=\"preserve\"> of </w:t></w:r>"
            + "<w:fldSimple w:instr=\" NUMPAGES \"><w:r><w:t>9</w:t></w:r></w:fldSimple><w:r><w:t xml:space=\"preserve\"> / </w:t></w:r><w:fldSimple w:instr=\" PAGE \\* ROMAN \"><w:r><w:t>9</w:t></w:r></w:fldSimple></w:p>";
        string body = "<w:p><w:r><w:fldChar w:fldCharType=\"begin\"><w:ffData><w:checkBox><w:checked/></w:checkBox></w:ffData></w:fldChar></w:r><w:r><w:instrText> FORMCHECKBOX </w:instrText></w:r>"
            + "<w:r><w:fldChar w:fldCharType=\"end\"/></w:r><w:r><w:t xml:space=\"preserve\"> done </w:t></w:r><w:fldSimple w:instr=\" AUTHOR \"><w:r><w:t>kept</w:t></w:r></w:fldSimple>"
            + "<w:r><w:br w:type=\"page\"/><w:br w:type=\"page\"/></w:r></w:p>";
        // Two page breaks make 3 pages; each cached "9" is replaced by the page number or the page
        // count.
        string path = DocxSample.Write(body + "<w:sectPr><w:footerReference w:type=\"default\" r:id=\"rIdF1\"/></w:sectPr>", footerDefault: footer, theme: false);
        // The checked box is drawn as U+2612; AUTHOR keeps its cached "kept"; the footer comes
        // before the body.
        Assert.Equal("Page 1 of 3 / I\u2612 done kept", string.Concat(Draw(path, 1, out _).texts.Select(t => t.Text)));
        Assert.Equal("Page 2 of 3 / II", string.Concat(Draw(path, 2, out int pages).texts.Select(t => t.Text)));
        Assert.Equal(3, pages);
    }
}
