// The filter's start, the class the host calls: opens a .docx, creates the DocxInfo state the code reads (current and
// default paragraph/run properties first), reads the document's parts (settings, theme, styles, numbering, font table),
// builds the section list and reads the body's paragraphs, tables, fields, hyperlinks and content controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
    /// <summary>
    /// Owns the opened package and the DocxInfo state the layout code reads. Open builds the
    /// filter, and loading fills the report once. PageCount paginates on first use, and DrawPage
    /// replays layout for one page on each call. Dispose releases the package and the embedded font
    /// files the font table lists.
    /// </summary>
    public sealed unsafe class DocxFilter : IDisposable
    {
        /// <summary>
        /// The one mutable state shared with every Module1 call. Current properties, section and
        /// page position carry over between loading, paginating and drawing, so each step must
        /// first reset what it depends on (see Restart).
        /// </summary>
        internal readonly DocxInfo docxInfo = new DocxInfo();
        /// <summary>
        /// Report lines in the order they are produced: part summaries first, then body elements in
        /// document order, with controls, hyperlinks and fields inline.
        /// </summary>
        private readonly List<string> read = new List<string>();
        /// <summary>
        /// Running 1-based numbers for the paragraph and table report lines. They count through
        /// nested content controls and are never reset, because the body is read only once, from
        /// Load.
        /// </summary>
        private int paragraphCount, tableCount;

        /// <summary>What was read, one line each.</summary>
        public IReadOnlyList<string> Read => read;

        /// <summary>The size in pixels of the page DrawPage drew last.</summary>
        public double PageWidth, PageHeight;

        /// <summary>Opens PATH at DPI for drawing on ENGINE (the host's drawing engine) and reads it.</summary>
        public static DocxFilter Open(string path, double dpi, void* engine)
        {
            // The existence check comes first, so a missing path gives FileNotFoundException,
            // which the filter on the catch below lets through unwrapped.
            if (!File.Exists(path))
                throw new FileNotFoundException(path + ": no such file", path);
            WordprocessingDocument wordDoc = null;
            try
            {
                // Opened read-only. A package that is not a readable wordprocessing document
                // throws here and is rethrown below as InvalidDataException carrying the path and
                // the library's message.
                wordDoc = WordprocessingDocument.Open(path, false);
                // A document with no main part, document element or body cannot be laid out. The
                // exception thrown here is also caught by the filter below, so the caller sees
                // "PATH: not a DOCX document (no main document part)".
                if (wordDoc.MainDocumentPart == null || wordDoc.MainDocumentPart.Document == null || wordDoc.MainDocumentPart.Document.Body == null)
                {
                    wordDoc.Dispose();
                    throw new InvalidDataException("no main document part");
                }
            }
            catch (Exception e) when (!(e is FileNotFoundException))
            {
                // wordDoc is still null when Open itself threw, so the null-conditional covers
                // both ways of getting here.
                wordDoc?.Dispose();
                throw new InvalidDataException(path + ": not a DOCX document (" + e.Message + ")", e);
            }
            DocxFilter filter = new DocxFilter();
            // Load stores the package in docxInfo.wordDoc before anything can fail, so from here
            // the filter owns it. On a load error, Dispose closes it and removes embedded font
            // files already listed, and the original exception is rethrown unchanged.
            try
            {
                // The engine pointer is only reinterpreted as the HDC__ pointer the layout code
                // takes; nothing about it is checked.
                filter.Load(wordDoc, dpi, (HDC__*)engine);
            }
            catch
            {
                filter.Dispose();
                throw;
            }
            return filter;
        }

        /// <summary>
        /// Order matters here. The default properties must exist before settings and styles are
        /// read. The current properties are set from the defaults only after the styles part has
        /// filled them. The section list must be complete before headers, footers and the page-1
        /// layout are set, because each step reads what the one before left in docxInfo.
        /// </summary>
        private void Load(WordprocessingDocument wordDoc, double dpi, HDC__* engine)
        {
            DocxInfo i = docxInfo;
            i.pageDPI = dpi;
            i.scaleFactor = 1.0;
            i.wordDoc = wordDoc;
            i.docPart = wordDoc.MainDocumentPart;
            i.engineDispatch = engine;
            i.sectPrList = new DocxSectPrList();
            i.pDocxObjects = new List<PdfObject>();
            // The style count is passed to SetDefaultPrgPr; it is 0 when there is no styles part
            // or no styles element.
            int styleCount = i.docPart.StyleDefinitionsPart != null && i.docPart.StyleDefinitionsPart.Styles != null ? i.docPart.StyleDefinitionsPart.Styles.Elements<Style>().Count() : 0;
            i.docxPrgPr = new DocxPrgPr();
            Module1.SetDefaultPrgPr(i.docxPrgPr, styleCount);
            i.docxRunPr = new DocxRunPr();
            Module1.SetDefaultRunPr(i.docxRunPr);

            Module1.ProcessDocumentSettingsPart(i);
            Module1.ProcessStyleDefinitionsPart(i);
            // The current paragraph and run properties start from the defaults the styles part
            // produced, so numbering and font table reading begin from document defaults.
            Module1.SetPrgPrAttribsFromPrgPr(i.docxPrgPr, i.docxPrgPrDefault);
            Module1.SetRunPrAttribsFromRunPr(i.docxRunPr, i.docxRunPrDefault);
            Module1.ProcessNumberingDefinitionsPart(i);
            Module1.ProcessFontTablePart(i);

            // the section list: paragraph sections (PrgPropertiesProcess) and the body's section (ProcessBodySectionProperties), read while loading
            Body body = i.docPart.Document.Body;
            // isLoad marks the section-gathering pass for the property handlers
            // (ProcessPageBreakBefore checks it). It is cleared again before the header, footer
            // and layout setup.
            i.flags.isLoad = true;
            foreach (OpenXmlElement element in body.ChildElements)
            {
                // Only a paragraph with properties can carry a paragraph-level sectPr, which ends
                // a section. A sectPr directly in the body describes the section that runs to the
                // end.
                if (element is Paragraph && ((Paragraph)element).ParagraphProperties != null)
                    Module1.PrgPropertiesProcess(i, ((Paragraph)element).ParagraphProperties.GetFirstChild<OpenXmlElement>(), i.docxPrgPr, null, 0);
                else if (Module1.IsSectionProperties(element))
                    Module1.ProcessBodySectionProperties(i, element);
            }
            // A body with no sectPr anywhere still gets a section built from an empty
            // SectionProperties, so curSectPr below has one to point at.
            if (i.sectPrList.first == null)
                Module1.ProcessBodySectionProperties(i, new SectionProperties());
            i.flags.isLoad = false;
            // Page 1 uses the first section, and its secFirstPage is 1 so that a title-page header
            // applies to page 1.
            i.curSectPr = i.sectPrList.first;
            Module1.ProcessHeadersAndFooters(i);
            i.curPageNum = 1;
            i.curSectPr.secFirstPage = 1;
            Module1.SetPageLayout(i, 1);

            // ReportParts reads curSectPr and the page-1 controls. It must run after
            // SetPageLayout(i, 1) and before ReadBody moves curSectPr forward.
            ReportParts();
            ReadBody(body.ChildElements);
            // ReadBody advances curSectPr at each section break. Putting it back on the first
            // section leaves the state where pagination starts.
            i.curSectPr = i.sectPrList.first;
        }

        /// <summary>
        /// One report line each for the settings, theme fonts and defaults, then every style,
        /// numbering instance, font and section in list order, and finally page 1's layout.
        /// </summary>
        private void ReportParts()
        {
            DocxInfo i = docxInfo;
            read.Add($"settings defaultTabStop={N(i.docxDocSettings.defaultTabStop)} evenAndOddHeaders={i.docxDocSettings.isEvenAndOddHeaders}");
            if (i.docxThemeFonts.major != null && i.docxThemeFonts.minor != null)
                read.Add($"theme fonts major={i.docxThemeFonts.major.latin}/{i.docxThemeFonts.major.cs} minor={i.docxThemeFonts.minor.latin}/{i.docxThemeFonts.minor.cs}");
            read.Add($"defaults {Run(i.docxRunPrDefault)} {Prg(i.docxPrgPrDefault)}");
            // Each style is resolved on its own, from fresh copies of the defaults, so styles do
            // not leak into each other. Paragraph styles resolve run and paragraph properties,
            // character styles only run properties. Other types are listed without a resolved
            // part.
            for (DocxStyle s = i.docxStyles.first; s != null; s = s.next)
            {
                DocxPrgPr pPr = new DocxPrgPr();
                DocxRunPr rPr = new DocxRunPr();
                Module1.SetPrgPrAttribsFromPrgPr(pPr, i.docxPrgPrDefault);
                Module1.SetRunPrAttribsFromRunPr(rPr, i.docxRunPrDefault);
                string resolved = "";
                if (s.styleType == StyleValues.Paragraph)
                {
                    Module1.ApplyParagraphStyle(i, s.styleId, null, pPr, rPr);
                    resolved = $" -> {Run(rPr)} {Prg(pPr)}";
                }
                else if (s.styleType == StyleValues.Character)
                {
                    Module1.ProcessStyleCharacterStyleLink(i, s, null, rPr);
                    resolved = $" -> {Run(rPr)}";
                }
                // basedOn, link and "conditional" appear only when present; "conditional" marks a
                // style that has a tblStylePr element.
                read.Add($"style {s.styleId} \"{s.styleName}\" {s.styleType}{(s.defaultStyle ? " default" : "")}{(s.basedOn != null ? " basedOn=" + s.basedOn : "")}{(s.link != null ? " link=" + s.link : "")}{(s.tblStylePrElement != null ? " conditional" : "")}{resolved}");
            }
            if (i.docxNumList != null)
                foreach (DocxNumbering num in i.docxNumList)
                {
                    DocxLevel[] levels = null;
                    string text = "";
                    // GetNumberingLevels returns 0 when the numId is unknown or its abstract
                    // numbering has no levels, and then no level text is shown. On success it has
                    // already applied the instance's start overrides, so "cur" includes them.
                    if (Module1.GetNumberingLevels(i, num.numId, ref levels) != 0)
                        for (int l = 0; l < levels.Length; l++)
                        {
                            // The level array has nine slots (one for a single-level list), but
                            // only the slots the abstract numbering defines hold a Level element.
                            if (levels[l].lvl == null)
                                continue;
                            DocxLvl lvl = new DocxLvl();
                            Module1.GetNumberingLevel(i, levels[l].lvl, lvl);
                            text += $" lvl{l}=\"{lvl.text}\"/{lvl.numFrm}/start{lvl.start}/cur{levels[l].curNum}";
                        }
                    // GetNumberingLevel applies a level's own paragraph properties straight to
                    // docxInfo.docxPrgPr, so the current paragraph properties are reset from the
                    // defaults after each numbering.
                    Module1.SetPrgPrAttribsFromPrgPr(i.docxPrgPr, i.docxPrgPrDefault);
                    read.Add($"numbering numId={num.numId} abstractNumId={num.abstractNumId}{text}");
                }
            // The panose bytes are shown as upper-case hex, the charset as two hex digits, and the
            // family and pitch by their enum names. Embedded font files appear only for the
            // variants the entry has.
            if (i.fontTable != null)
                for (DocxFont f = i.fontTable.first; f != null; f = f.next)
                    read.Add($"font \"{f.name}\" altName={f.altName} panose={(f.panose1 != null ? Convert.ToHexString(f.panose1) : "")} charset=0x{f.charSet:X2} family={(FontFamilyValues)f.fontFamily} pitch={(FontPitchValues)f.pitch}"
                        + (f.pszEmbedRegularFont != null ? " embeddedRegular=" + f.pszEmbedRegularFont : "") + (f.pszEmbedBoldFont != null ? " embeddedBold=" + f.pszEmbedBoldFont : "")
                        + (f.pszEmbedItalicFont != null ? " embeddedItalic=" + f.pszEmbedItalicFont : "") + (f.pszEmbedBoldItalicFont != null ? " embeddedBoldItalic=" + f.pszEmbedBoldItalicFont : ""));
            int n = 0;
            for (DocxSectPr s = i.sectPrList.first; s != null; s = s.next)
            {
                n++;
                // Only the first `count` entries of the column array are in use; each is shown as
                // width+space.
                string cols = string.Join(",", s.columns.col.Take(s.columns.count).Select(c => N(c.width) + "+" + N(c.space)));
                read.Add($"section {n} page={N(s.pageWidth)}x{N(s.pageHeight)} {s.pageOrient} margins=top{N(s.marginTop)},bottom{N(s.marginBottom)},left{N(s.marginLeft)},right{N(s.marginRight)} header={N(s.marginHeader)} footer={N(s.marginFooter)} gutter={N(s.marginGutter)}"
                    + $" type={s.sectionType} titlePage={s.titlePage} pageNumbers={s.numberFormat}/{s.numberStart} columns={s.columns.count}:{cols}"
                    + HeaderFooter(" header", s.headerRef, true) + HeaderFooter(" footer", s.footerRef, false));
            }
            // curSectPr is still the first section here, so this line shows page 1 as Load's
            // SetPageLayout(i, 1) left it.
            DocxSectPr cur = i.curSectPr;
            read.Add($"page 1 logical={N(i.controls.pageLogicalWidth)}x{N(i.controls.pageLogicalHeight)} headerHeight={N(cur.headerHeight)} footerHeight={N(cur.footerHeight)} headerStart={N(cur.headerStartingPos)} footerStart={N(cur.footerStartingPos)}");
        }

        /// <summary>
        /// Builds one " name.kind=id:uri:hHEIGHT" piece per reference, in the order first, even,
        /// default; a reference without an id adds nothing. The cast to OpenXmlPart gives both
        /// branches one type, and the null-conditional leaves the URI empty when no part was
        /// resolved.
        /// </summary>
        private static string HeaderFooter(string name, DocxHeaderFooter hf, bool header)
        {
            string s = "";
            foreach (var (kind, r) in new[] { ("first", hf.first), ("even", hf.even), ("default", hf.@default) })
                if (r.id != null)
                    s += $"{name}.{kind}={r.id}:{(header ? (OpenXmlPart)r.headerPart : r.footerPart)?.Uri}:h{N(r.height)}";
            return s;
        }

        /// <summary>
        /// Reads block elements in order and recurses into block content controls, so nested
        /// paragraphs and tables are numbered and reported as if they were in the body. Other block
        /// elements are skipped.
        /// </summary>
        private void ReadBody(IEnumerable<OpenXmlElement> elements)
        {
            DocxInfo i = docxInfo;
            foreach (OpenXmlElement element in elements)
            {
                if (element is Paragraph)
                {
                    ReadParagraph((Paragraph)element);
                    // A paragraph whose properties hold a sectPr is the last of its section, so
                    // later elements belong to the next section. The check on next keeps the last
                    // section current when it has no successor.
                    if (((Paragraph)element).ParagraphProperties?.SectionProperties != null && i.curSectPr.next != null)
                        i.curSectPr = i.curSectPr.next;
                }
                else if (element is Table)
                    ReadTable((Table)element);
                else if (Module1.IsSdtBlock(element))
                {
                    SdtBlock sdt = (SdtBlock)element;
                    // A block control's run properties start from the document defaults, then its
                    // sdtPr and sdtEndPr run properties are applied; the reported Run(...) shows
                    // that combination.
                    Module1.SetRunPrAttribsFromRunPr(i.docxRunPr, i.docxRunPrDefault);
                    if (sdt.SdtProperties != null)
                        Module1.ProcessSdtRunProperties(i, sdt.SdtProperties.GetFirstChild<OpenXmlElement>());
                    if (sdt.SdtEndCharProperties != null)
                        Module1.ProcessSdtEndRunProperties(i, sdt.SdtEndCharProperties.GetFirstChild<OpenXmlElement>());
                    SdtAlias alias = sdt.SdtProperties?.GetFirstChild<SdtAlias>();
                    Tag tag = sdt.SdtProperties?.GetFirstChild<Tag>();
                    read.Add($"content control alias=\"{alias?.Val?.Value}\" tag=\"{tag?.Val?.Value}\" {Run(i.docxRunPr)}");
                    if (sdt.SdtContentBlock != null)
                        ReadBody(sdt.SdtContentBlock.ChildElements);
                }
            }
        }

        /// <summary>
        /// Each paragraph starts from the defaults, and isNum is cleared first. Numbering is
        /// therefore reported only when processing this paragraph's properties sets isNum; that
        /// same call fills docxCurNum.
        /// </summary>
        private void ReadParagraph(Paragraph paragraph)
        {
            DocxInfo i = docxInfo;
            paragraphCount++;
            Module1.SetPrgPrAttribsFromPrgPr(i.docxPrgPr, i.docxPrgPrDefault);
            Module1.SetRunPrAttribsFromRunPr(i.docxRunPr, i.docxRunPrDefault);
            i.flags.isNum = false;
            if (paragraph.ParagraphProperties != null)
                Module1.PrgPropertiesProcess(i, paragraph.ParagraphProperties.GetFirstChild<OpenXmlElement>(), i.docxPrgPr, null, 0);
            string num = "";
            if (i.flags.isNum)
            {
                DocxLevel[] levels = null;
                // The counter shown is curNum in the level array for this numId, indexed by the
                // paragraph's ilvl.
                Module1.GetNumberingLevels(i, i.docxCurNum.numId, ref levels);
                num = $" list={i.docxCurNum.numId}/{i.docxCurNum.ilvl} \"{i.docxCurNum.text}\" {i.docxCurNum.suff} cur{levels[i.docxCurNum.ilvl].curNum}";
            }
            read.Add($"paragraph {paragraphCount}{(i.docxPrgPr.pStyle != null ? " style=" + i.docxPrgPr.pStyle : "")} {Prg(i.docxPrgPr)}{num}");
            ReadRuns(paragraph.ChildElements);
        }

        /// <summary>
        /// Reads the inline children of a paragraph. Hyperlinks, simple fields, run-level controls
        /// and inserted runs are containers whose children are read recursively with the current
        /// run properties.
        /// </summary>
        private void ReadRuns(IEnumerable<OpenXmlElement> elements)
        {
            DocxInfo i = docxInfo;
            foreach (OpenXmlElement element in elements)
            {
                if (element is Run)
                    ReadRun((Run)element);
                else if (element is Hyperlink)
                {
                    // A fresh DocxPrgShapes receives the hyperlink from SetHyperlink; only its
                    // target and anchor are reported.
                    DocxPrgShapes docxPrgShapes = new DocxPrgShapes();
                    Module1.SetHyperlink(i, (Hyperlink)element, docxPrgShapes, true);
                    read.Add($"  hyperlink target={docxPrgShapes.hyperlink.target} anchor={docxPrgShapes.hyperlink.anchor}");
                    ReadRuns(element.ChildElements);
                }
                else if (element is SimpleField)
                {
                    // A simple field carries its instruction as an attribute; a missing one is
                    // reported as an empty instruction.
                    string instruction = ((SimpleField)element).Instruction?.Value ?? "";
                    Field(instruction);
                    ReadRuns(element.ChildElements);
                }
                else if (element is SdtRun)
                {
                    // The control's run properties apply only inside it. A copy of the current
                    // ones is taken first and put back after its content, so runs after the
                    // control are unaffected.
                    DocxRunPr saved = new DocxRunPr();
                    Module1.SetRunPrAttribsFromRunPr(saved, i.docxRunPr);
                    if (((SdtRun)element).SdtProperties != null)
                        Module1.ProcessSdtRunProperties(i, ((SdtRun)element).SdtProperties.GetFirstChild<OpenXmlElement>());
                    read.Add($"  content control (run) {Run(i.docxRunPr)}");
                    if (((SdtRun)element).SdtContentRun != null)
                        ReadRuns(((SdtRun)element).SdtContentRun.ChildElements);
                    Module1.SetRunPrAttribsFromRunPr(i.docxRunPr, saved);
                }
                else if (Module1.IsInsertedRun(element))
                    ReadRuns(element.ChildElements);
            }
        }

        /// <summary>
        /// Instruction text of the complex field being read. It lives outside ReadRun because
        /// begin, instrText, separate and end usually sit in different runs. Null means no
        /// instruction is being collected: field code outside a field is ignored, and each field is
        /// reported once.
        /// </summary>
        private string instruction;

        /// <summary>
        /// The run's properties start as a copy of the paragraph's current run properties and are
        /// refined by its own rPr. Text and tabs are joined into one report line, while field
        /// characters drive the shared instruction state. A run with no text, such as one holding
        /// only a field character, gives no run line.
        /// </summary>
        private void ReadRun(Run run)
        {
            DocxInfo i = docxInfo;
            DocxRunPr runPr = new DocxRunPr();
            Module1.SetRunPrAttribsFromRunPr(runPr, i.docxRunPr);
            string text = "";
            foreach (OpenXmlElement child in run.ChildElements)
            {
                if (child is RunProperties)
                    Module1.RunPropertiesProcess(i, child.GetFirstChild<OpenXmlElement>(), runPr, 0);
                else if (child is Text)
                    text += ((Text)child).Text;
                else if (child is TabChar)
                    text += "\t";
                else if (Module1.IsFieldChar(child))
                {
                    FieldChar fieldChar = (FieldChar)child;
                    if (fieldChar.FieldCharType?.Value == FieldCharValues.Begin)
                    {
                        instruction = "";
                        i.docxFieldChar.isFldChar = true;
                        if (fieldChar.FormFieldData != null)
                        {
                            // The form field values are cleared first, so nothing from an earlier
                            // form field survives. Only check boxes are reported.
                            i.docxFieldChar.ffData.name = null;
                            i.docxFieldChar.ffData.size = 0;
                            i.docxFieldChar.ffData.@checked = false;
                            Module1.GetFormFieldData(i, fieldChar.FormFieldData, i.docxFieldChar);
                            if (fieldChar.FormFieldData.GetFirstChild<CheckBox>() != null)
                                read.Add($"  checkbox name={i.docxFieldChar.ffData.name} size={i.docxFieldChar.ffData.size} checked={i.docxFieldChar.ffData.@checked}");
                        }
                    }
                    else if (fieldChar.FieldCharType?.Value == FieldCharValues.Separate && instruction != null)
                    {
                        Field(instruction);
                        instruction = null;
                    }
                    else if (fieldChar.FieldCharType?.Value == FieldCharValues.End)
                    {
                        // A field with no separate character is reported at its end. isFldChar
                        // stays set from begin to end.
                        if (instruction != null)
                            Field(instruction);
                        instruction = null;
                        i.docxFieldChar.isFldChar = false;
                    }
                }
                else if (child is FieldCode && instruction != null)
                    instruction += ((FieldCode)child).Text;
            }
            if (text.Length > 0)
                read.Add($"  run \"{text}\" {Run(runPr)}");
        }

        /// <summary>
        /// The report shows the instruction trimmed. IsFieldType gets the raw text, while
        /// GetFieldNumberFormat gets the words (split on spaces, empty entries dropped) with
        /// Decimal as the fallback format.
        /// </summary>
        private void Field(string instructionText)
        {
            string[] words = Module1.SplitStringBySplitterDeleteEmptyEntries(instructionText, " ");
            read.Add($"  field \"{instructionText.Trim()}\" known={Module1.IsFieldType(instructionText, null)} format={Module1.GetFieldNumberFormat(words, NumberFormatValues.Decimal)}");
        }

        /// <summary>
        /// Table properties and row and cell heights come from CalculateTableHeight over all of the
        /// table's children at the current y. Rows and cells are matched to its results by their
        /// order among TableRow and TableCell elements. Each cell's properties are read again into
        /// a fresh DocxTblPr for span, merges, alignment and shading.
        /// </summary>
        private void ReadTable(Table table)
        {
            DocxInfo i = docxInfo;
            tableCount++;
            DocxTableHeight docxTableHeight = new DocxTableHeight();
            DocxTblPr docxTblPr = new DocxTblPr();
            Module1.SetTblPrAttribsClear(docxTblPr);
            OpenXmlElement child = Module1.MoveToFirstDocxElementWithNewSectPr(i, table.GetFirstChild<OpenXmlElement>(), 0);
            Module1.CalculateTableHeight(i, docxTableHeight, docxTblPr, child, i.controls.yPos, true, 0, table.ChildElements.Count, 0, -1);
            DocxTableLook look = docxTblPr.tableLook;
            read.Add($"table {tableCount} style={table.GetFirstChild<TableProperties>()?.TableStyle?.Val?.Value} width={N(docxTblPr.tableWidth)} indent={N(docxTblPr.tableIndent)}{(table.GetFirstChild<TableProperties>()?.TableLayout != null ? " layout=" + docxTblPr.tableLayout : "")} jc={docxTblPr.row.align}"
                + $" look=firstRow:{look.firstRow},lastRow:{look.lastRow},firstColumn:{look.firstColumn},lastColumn:{look.lastColumn},noHBand:{look.noHBand},noVBand:{look.noVBand}"
                + $" bands={docxTblPr.rowBandSize}/{docxTblPr.colBandSize} borders={Borders(docxTblPr.tableBorder)} insideH={Border(docxTblPr.tableBorder.insideHor)} insideV={Border(docxTblPr.tableBorder.insideVer)}"
                + $" cellMargins={Margins(docxTblPr.defCellMargin)} grid={string.Join(",", docxTblPr.gridColumn.Take(docxTblPr.gridColumnCount).Select(N))} rows={docxTableHeight.rowsCount} height={N(docxTableHeight.tableHeight)}");
            int r = 0;
            foreach (TableRow row in table.Elements<TableRow>())
            {
                DocxRowHeight rowHeight = docxTableHeight.rows[r];
                read.Add($"  row {r + 1} height={N(rowHeight.rowHeight)} cells={rowHeight.cellsCount} flags={Flags(rowHeight.rowFlags.firstRow, "firstRow", rowHeight.rowFlags.lastRow, "lastRow", rowHeight.rowFlags.band1Hor, "band1", rowHeight.rowFlags.band2Hor, "band2")}");
                int c = 0;
                foreach (TableCell cell in row.Elements<TableCell>())
                {
                    DocxCellHeight cellHeight = rowHeight.cells[c];
                    DocxTblPr cellPr = new DocxTblPr();
                    if (cell.TableCellProperties != null)
                        Module1.ReadTableCellProperties(i, cell.TableCellProperties.GetFirstChild<OpenXmlElement>(), cellPr);
                    read.Add($"    cell {r + 1},{c + 1} x={N(cellHeight.xCellPos)} width={N(cellHeight.cellWidth)} span={cellPr.cell.gridSpan}{(cell.TableCellProperties?.HorizontalMerge != null ? " hMerge=" + cellPr.cell.horMergedCell : "")}{(cell.TableCellProperties?.VerticalMerge != null ? " vMerge=" + cellPr.cell.verMergedCell : "")}"
                        + $" valign={cellPr.cell.align}{(cellPr.cell.haveShading ? " shading=" + Rgb(cellPr.cell.shadingBackgroundColor) : "")}{(cellPr.cell.haveShadingText ? " themeText=" + Rgb(cellPr.cell.shadingTextColor) : "")}"
                        + $" borders={Borders(cellHeight.borders)} margins={Margins(cellHeight.cellMargin)} text=\"{cell.InnerText}\"");
                    c++;
                }
                r++;
            }
        }

        // --- formatting of what was read (numbers as px at the DPI given, colours #RRGGBB) ---
        private static string N(double d) => Math.Round(d, 2).ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// The colour holds red in the low byte, then green, then blue. For example, 0x00FF8000
        /// (blue 0xFF, green 0x80, red 0x00) prints as "#0080FF".
        /// </summary>
        private static string Rgb(uint colorref) => $"#{colorref & 0xFF:X2}{(colorref >> 8) & 0xFF:X2}{(colorref >> 16) & 0xFF:X2}";

        /// <summary>
        /// Takes alternating bool and name arguments and joins, with commas, the names whose bool
        /// is true. For example, (true, "bold", false, "italic", true, "caps") gives "bold,caps";
        /// with none set it gives "-".
        /// </summary>
        private static string Flags(params object[] pairs)
        {
            List<string> set = new List<string>();
            for (int k = 0; k < pairs.Length; k += 2)
                if ((bool)pairs[k])
                    set.Add((string)pairs[k + 1]);
            return set.Count == 0 ? "-" : string.Join(",", set);
        }

        /// <summary>
        /// Fonts, size and colour are always shown. The remaining properties appear only when they
        /// differ from their neutral values (no underline, no highlight, baseline, 0, scale 100),
        /// so plain text stays short. The high-ANSI font follows a slash only when it differs from
        /// the ASCII one.
        /// </summary>
        private static string Run(DocxRunPr r)
        {
            string s = $"font={r.fontAscii}{(r.fontHighAnsi != null && r.fontHighAnsi != r.fontAscii ? "/" + r.fontHighAnsi : "")} cs={r.fontCs} size={r.fontSize} color={Rgb(r.color)}";
            s += " " + Flags(r.bold, "bold", r.italic, "italic", r.caps, "caps", r.smallCaps, "smallCaps", r.strike, "strike", r.Doublestrike, "dstrike", r.vanish, "vanish",
                r.shadow, "shadow", r.outline, "outline", r.emboss, "emboss", r.imprint, "imprint", r.cs, "cs", r.boldCs, "boldCs", r.italicCs, "italicCs", r.RightToLeft, "rtl");
            if (r.underline != UnderlineValues.None) s += " underline=" + r.underline;
            if (r.highlight != HighlightColorValues.None) s += " highlight=" + Rgb(Module1.GetHighlightColor(r.highlight));
            if (r.VerticalPosition != VerticalPositionValues.Baseline) s += " vertAlign=" + r.VerticalPosition;
            if (r.position != 0) s += " position=" + r.position;
            if (r.characterScale != 100) s += " scale=" + r.characterScale;
            if (r.spacing != 0) s += " spacing=" + r.spacing;
            if (r.kern != 0) s += " kern=" + r.kern;
            if (r.fitText.val != 0) s += " fitText=" + N(r.fitText.val);
            if (r.shade) s += " shading=" + Rgb(r.shadeColor);
            if (r.boxText.haveBorder != 0) s += " border=" + r.boxText.type + "/" + r.boxText.width + "/" + Rgb(r.boxText.color);
            if (r.lang != null) s += " lang=" + r.lang;
            return s;
        }

        /// <summary>
        /// indentType 1 shows firstLine and 2 shows hanging, as GetIndentation sets them. Tabs are
        /// listed in list order, which GetTabs keeps ascending by position. Borders appear when any
        /// of the four sides has one.
        /// </summary>
        private static string Prg(DocxPrgPr p)
        {
            string s = $"jc={p.justification} ind=left{p.indentation.left},right{p.indentation.right}" + (p.indentation.indentType == 1 ? ",firstLine" + p.indentation.firstLine : p.indentation.indentType == 2 ? ",hanging" + p.indentation.hanging : "")
                + $" spacing=before{p.spacing.before},after{p.spacing.after},line{p.spacing.line}/{p.spacing.lineRule}";
            if (p.contextualSpacing) s += " contextual";
            if (p.textDirection) s += " bidi";
            if (p.tabs.count > 0)
            {
                List<string> tabs = new List<string>();
                for (DocxTab t = p.tabs.first; t != null; t = t.next)
                    tabs.Add($"{N(t.tabPos)}:{t.tabType}:{t.tabLeader}");
                s += " tabs=" + string.Join(",", tabs);
            }
            DocxPrBorders b = p.prgBorders;
            if (b.top.haveBorder + b.left.haveBorder + b.bottom.haveBorder + b.right.haveBorder != 0)
                s += $" borders=top:{PrBorder(b.top)},left:{PrBorder(b.left)},bottom:{PrBorder(b.bottom)},right:{PrBorder(b.right)}";
            if (p.shading.haveShading) s += " shading=" + Rgb(p.shading.fill);
            if (p.frameProp.isFrame != 0) s += $" frame={N(p.frameProp.width)}x{N(p.frameProp.height)}@{N(p.frameProp.x)},{N(p.frameProp.y)}";
            return s;
        }

        /// <summary>
        /// "-" for a side without a border, otherwise type/width/colour/space.
        /// </summary>
        private static string PrBorder(DocxPrBorder b) => b.haveBorder == 0 ? "-" : $"{b.type}/{b.width}/{Rgb(b.color)}/{b.space}";

        private static string Border(DocxTableBorderValues b) => b.haveBorder ? $"{b.value}/{b.size}/{Rgb(b.color)}" : "-";

        private static string Borders(DocxTableBorder b) => $"top:{Border(b.top)},left:{Border(b.left)},bottom:{Border(b.bottom)},right:{Border(b.right)}";

        private static string Margins(DocxCellMargin m) => $"{N(m.top)},{N(m.left)},{N(m.bottom)},{N(m.right)}";

        /// <summary>The number of pages (paginated on first use).</summary>
        public int PageCount
        {
            get
            {
                // totalPages of 0 means the document is not yet paginated. Paginate sets it to the
                // last page number, at least 1, so it runs once per filter.
                if (docxInfo.totalPages == 0)
                    Paginate();
                return docxInfo.totalPages;
            }
        }

        // the body laid out with flags.isInfo: each page's first and last element (and line or row) and section
        private void Paginate()
        {
            // Pagination starts from the document start, with layout in info mode: the handlers
            // record where each page and column begins and ends instead of drawing.
            DocxInfo i = docxInfo;
            List<OpenXmlElement> body = i.docPart.Document.Body.ChildElements.ToList();
            Restart();
            // docxPageElements is dropped and rebuilt by the position and page-layout calls that
            // follow; entry 0 is used right after them.
            i.docxPageElements = null;
            Module1.SetCurrentPosition(i, DocxCurrentPosition.iTable);
            i.flags.isInfo = true;
            i.curSectPr.secFirstPage = 1;
            Module1.SetPageLayout(i, 1);
            i.docxPageElements[0].sectPr = i.curSectPr;
            for (int k = 0; k < body.Count; k++)
            {
                int page = i.curPageNum;
                DocxPageElements column = i.docxPageElements[page - 1];
                // parentElementsCount tells the property handlers which body element is being laid
                // out; ProcessPageBreakBefore closes the page before that element.
                i.parentElementsCount = k;
                // The "first on this page" argument is true when the current page already starts
                // at element k, for example after a page break. The last argument limits the call
                // to this one element.
                Module1.ProcessBlockElements(i, body[k], null, new DocxPrgShapes(), false, i.docxPageElements[page - 1].first.parent == k, 0, 1);
                // A new page, or a new column entry replacing the page's entry, began during
                // element k, so position and layout are reset for the page now current. Only a
                // table whose end still passes the page bottom (0.01 tolerance) has its rows split
                // over further pages.
                if (i.curPageNum != page || i.docxPageElements[page - 1] != column)
                {
                    Module1.SetCurrentPosition(i, DocxCurrentPosition.iTable);
                    Module1.SetPageLayout(i, i.curPageNum);
                    if (body[k] is Table && i.controls.yPos > i.controls.pageLogicalHeight + 0.01)
                        PaginateTableRows(k, body[k]);
                }
            }
            // The final page ends at the last body element, with child and line set to -1, the
            // same values ProcessPageBreakBefore writes when it closes a page after an element.
            // The page number reached is the page count.
            DocxPageElementsFL last = i.docxPageElements[i.curPageNum - 1].last;
            last.parent = body.Count - 1;
            last.child = -1;
            last.prgLineNum = -1;
            i.totalPages = i.curPageNum;
            i.flags.isInfo = false;
        }

        // the rows of table K that ProcessBlockElements moved to a new page and that go past it: each page ends before the row that does not fit
        private void PaginateTableRows(int k, OpenXmlElement table)
        {
            // Heights are recomputed from a start y of 0 so each row height stands alone, while y
            // follows the column's current position. Rows are scanned from the row the current
            // page starts with; first.rowNum is 1-based, and 0 is taken as row 1.
            DocxInfo i = docxInfo;
            DocxTableHeight docxTableHeight = new DocxTableHeight();
            DocxTblPr docxTblPr = new DocxTblPr();
            Module1.SetTblPrAttribsClear(docxTblPr);
            Module1.CalculateTableHeight(i, docxTableHeight, docxTblPr, table.GetFirstChild<OpenXmlElement>(), 0, true, 0, table.ChildElements.Count, 0, -1);
            double y = Module1.GetColumnPosY(i);
            for (int row = Math.Max(i.docxPageElements[i.curPageNum - 1].first.rowNum, 1) - 1; row < docxTableHeight.rowsCount; row++)
            {
                // Nothing moves to a new page while y is 0. Example: with a bottom of 1000, y of
                // 100 and rows of 400, row 0 ends at 500 and row 1 at 900. Row 2 would reach 1300,
                // so this page's last.rowNum is 2, and the next page starts at rowNum 3 with y at
                // its column top.
                if (y > 0 && y + docxTableHeight.rows[row].rowHeight > i.controls.pageLogicalHeight + 0.01)
                {
                    DocxPageElements page = i.docxPageElements[i.curPageNum - 1];
                    page.last.parent = k;
                    page.last.rowNum = row;
                    // NextColumn gives the page number to continue on; that page's entry is then
                    // set up to start at the row that did not fit.
                    i.curPageNum = Module1.NextColumn(i);
                    Module1.SetCurrentPosition(i, DocxCurrentPosition.iTable);
                    page = i.docxPageElements[i.curPageNum - 1];
                    page.first.parent = k;
                    page.first.child = page.first.prgLineNum = 0;
                    page.first.rowNum = row + 1;
                    // Until a later split, the new entry is marked as running to the table's last
                    // row.
                    page.last.rowNum = docxTableHeight.rowsCount;
                    page.sectPr = i.curSectPr;
                    Module1.SetPageLayout(i, i.curPageNum);
                    y = Module1.GetColumnPosY(i);
                }
                y += docxTableHeight.rows[row].rowHeight;
            }
            // The y after the last row becomes the layout position, so the element after the table
            // is placed below it.
            i.controls.yPos = y;
        }

        // back to the document's start: first section, page 1, list counters, nothing laid out
        private void Restart()
        {
            // Resets what a layout pass depends on. ProcessNumberingDefinitionsPart rebuilds the
            // numbering arrays, so level counters go back to their start values and start
            // overrides become unapplied again. The paragraph line list and the current properties
            // are reset as well.
            DocxInfo i = docxInfo;
            i.flags.isInfo = i.flags.isRender = i.flags.getPrgLinePr = i.flags.getNextSectPr = i.flags.isNum = false;
            i.curSectPr = i.sectPrList.first;
            i.curPageNum = 1;
            i.bodyType = DocxBodyType.mainBody;
            i.controls.yPos = i.controls.xPos = i.controls.xPrgPos = 0;
            i.docxFieldChar.isFldChar = false;
            i.docxFieldChar.fldText = null;
            i.wrapRects.Clear();
            Module1.ProcessNumberingDefinitionsPart(i);
            Module1.SetPrgLinePrList(i.docxPrgLinePr, null, 0);
            Module1.SetPrgPrAttribsFromPrgPr(i.docxPrgPr, i.docxPrgPrDefault);
            Module1.SetRunPrAttribsFromRunPr(i.docxRunPr, i.docxRunPrDefault);
        }

        /// <summary>Draws page PAGE (1-based) on the engine: the header, footer and body of the page's section.</summary>
        public void DrawPage(int page)
        {
            // Asking for PageCount here also paginates on the first call.
            if (page < 1 || page > PageCount)
                throw new ArgumentOutOfRangeException(nameof(page), $"page {page}: the document has {PageCount} page(s)");
            DocxInfo i = docxInfo;
            List<OpenXmlElement> body = i.docPart.Document.Body.ChildElements.ToList();
            // a page in columns (w:cols) is drawn a column at a time, each as a page is from its first element
            List<DocxPageElements> columns = new List<DocxPageElements>();
            // The array holds the page's last column entry, linked through .column to the one
            // before. Inserting at the front reverses the chain, so the array's own entry is last
            // in the list.
            for (DocxPageElements column = i.docxPageElements[page - 1]; column != null; column = column.column)
                columns.Insert(0, column);
            for (int c = 0; c < columns.Count; c++)
            {
                DocxPageElements pageElements = columns[c];
                // an empty body has one page, with its header and footer only
                double offset = body.Count == 0 ? 0 : GetPageOffset(pageElements, body[pageElements.first.parent]);
                // the list counters as the pages before leave them
                Restart();
                // isRender is off after Restart, so these calls only advance state such as list
                // counters. For example, a page starting at element 12 replays the paragraphs
                // among elements 0 to 11; tables are skipped.
                for (int k = 0; k < pageElements.first.parent; k++)
                    if (body[k] is Paragraph)
                    {
                        i.parentElementsCount = k;
                        Module1.ProcessBlockElements(i, body[k], null, new DocxPrgShapes(), false, true, 0, 1);
                    }
                i.curSectPr = pageElements.sectPr;
                i.curPageNum = page;
                Module1.SetPageLayout(i, page);
                DocxSectPr sectPr = i.curSectPr;
                // A curCol of 0 is taken as column 1.
                Module1.SetColumn(sectPr.columns, Math.Max(1, pageElements.curCol));
                i.flags.isRender = true;
                // Header, footer and page size are taken once per page, with the first column.
                if (c == 0)
                {
                    PageWidth = sectPr.pageWidth;
                    PageHeight = sectPr.pageHeight;
                    // The title-page header is chosen on the section's first page when titlePage
                    // is set. Otherwise the even header is chosen on even pages when the settings
                    // ask for separate even and odd headers; otherwise the default. Example: page
                    // 4 with evenAndOddHeaders on, not a title page, takes the even header.
                    bool first = sectPr.titlePage && page == sectPr.secFirstPage, even = i.docxDocSettings.isEvenAndOddHeaders && page % 2 == 0;
                    DrawHeaderFooter(DocxBodyType.header, (first ? sectPr.headerRef.first : even ? sectPr.headerRef.even : sectPr.headerRef.@default).element, sectPr.headerStartingPos);
                    DrawHeaderFooter(DocxBodyType.footer, (first ? sectPr.footerRef.first : even ? sectPr.footerRef.even : sectPr.footerRef.@default).element, sectPr.footerStartingPos);
                }
                i.bodyType = DocxBodyType.mainBody;
                i.wrapRects.Clear();
                // a later column's body starts where the section's columns start on the page
                double top = c > 0 ? Module1.GetColumnPosY(i) : 0;
                // The body starts below the header height, plus the columns' start for later
                // columns, and the usable height shrinks by that same amount.
                i.controls.yStartPos = sectPr.headerHeight + top;
                i.controls.pageLogicalHeight -= top;
                // yPos starts at the negative offset from GetPageOffset, so the lines or rows
                // already placed on earlier pages lie above the start and this page's first one
                // comes at the top.
                i.controls.yPos = offset;
                i.parentElementsCount = pageElements.first.parent;
                // The column's entry briefly takes the page's slot so ProcessBlockElements reads
                // this column's first and last elements. The page's own entry is put back right
                // after.
                i.docxPageElements[page - 1] = pageElements;
                if (body.Count > 0)
                    Module1.ProcessBlockElements(i, body[pageElements.first.parent], null, new DocxPrgShapes(), false, true, 0, pageElements.last.parent + 1 - pageElements.first.parent);
                i.docxPageElements[page - 1] = columns[columns.Count - 1];
                i.flags.isRender = false;
            }
        }

        /// <summary>
        /// A section with no header or footer of the chosen kind gives a null element, and nothing
        /// is drawn. Wrap rectangles are cleared first, and the line list afterwards, so header and
        /// body layout do not share leftovers.
        /// </summary>
        private void DrawHeaderFooter(DocxBodyType bodyType, OpenXmlElement element, double yStartPos)
        {
            DocxInfo i = docxInfo;
            if (element == null)
                return;
            i.bodyType = bodyType;
            i.wrapRects.Clear();
            i.controls.yStartPos = yStartPos;
            i.controls.yPos = 0;
            Module1.HeaderFooterOut(i, element);
            Module1.SetPrgLinePrList(i.docxPrgLinePr, null, 0);
        }

        // where a page that starts inside an element begins in it: minus the height of its lines or rows on the pages before
        private double GetPageOffset(DocxPageElements pageElements, OpenXmlElement element)
        {
            // Restart comes first because laying out a paragraph or measuring a table changes the
            // shared state. The page's section is set so widths and heights use it.
            DocxInfo i = docxInfo;
            Restart();
            i.curSectPr = pageElements.sectPr;
            double offset = 0;
            if (element is Paragraph && pageElements.first.prgLineNum > 1)
            {
                Paragraph paragraph = (Paragraph)element;
                Module1.LayoutParagraph(i, paragraph.GetFirstChild<OpenXmlElement>(), new DocxPrgShapes(), pageElements.width, false, 0, paragraph.ChildElements.Count);
                for (DocxPrgLinePr line = i.docxPrgLinePr.first; line != null && line.lineNum < pageElements.first.prgLineNum; line = line.next)
                    offset -= Module1.GetLineHeight(i, i.docxPrgPr, line);
            }
            else if (element is Table && pageElements.first.rowNum > 1)
            {
                DocxTableHeight docxTableHeight = new DocxTableHeight();
                DocxTblPr docxTblPr = new DocxTblPr();
                Module1.SetTblPrAttribsClear(docxTblPr);
                Module1.CalculateTableHeight(i, docxTableHeight, docxTblPr, element.GetFirstChild<OpenXmlElement>(), 0, true, 0, element.ChildElements.Count, 0, -1);
                // rowNum is 1-based, so the rows before it are indexes 0 to rowNum − 2. Example:
                // rowNum 3 with rows 30 and 40 high gives −70.
                for (int r = 0; r < pageElements.first.rowNum - 1; r++)
                    offset -= docxTableHeight.rows[r].rowHeight;
            }
            return offset;
        }

        public void Dispose()
        {
            // Each embedded font file is passed to RemoveFontResourceW and DeleteFile; fixed pins
            // the string so its characters can go as a pointer. fontTable and wordDoc are set to
            // null afterwards, so a second Dispose does nothing.
            if (docxInfo.fontTable != null)
                for (DocxFont f = docxInfo.fontTable.first; f != null; f = f.next)
                    foreach (string file in new[] { f.pszEmbedRegularFont, f.pszEmbedBoldFont, f.pszEmbedItalicFont, f.pszEmbedBoldItalicFont })
                        if (file != null)
                            fixed (char* path = file)
                            {
                                Module1.RemoveFontResourceW(path);
                                Module1.DeleteFile(path);
                            }
            docxInfo.fontTable = null;
            docxInfo.wordDoc?.Dispose();
            docxInfo.wordDoc = null;
        }
    }
}
