/*
 * Reads a Word package's settings, theme font scheme and style definitions into the shared
 * DocxInfo model, and resolves style inheritance when properties are applied.
 * ProcessStyleDefinitionsPart is the main entry: it reads theme fonts first, then builds a singly
 * linked list of DocxStyle records (first/last) that keep raw property elements unparsed, then
 * fills the document-wide default paragraph and run properties. Lookups walk that list by style
 * id. The ProcessLinkStyle family applies basedOn ancestors before a style's own properties, so
 * values nearer the style overwrite inherited ones. A HashSet of the styles on the current path
 * stops cyclic chains. Table-style conditional formatting is stored per region and parsed later by
 * processTableStyleCnf.
 */
using System;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Bibliography;
using DocXFilter;

internal partial class Module1
{
/// <summary>
/// Always returns 1. The top-level settings children are walked in document order, so a repeated
/// element overwrites the value taken from an earlier one.
/// </summary>
internal static int ProcessDocumentSettingsPart(DocxInfo docxInfo)
{
    int ret = 1;
    // The default is set before the settings part is checked, so a package without a settings part
    // still ends with a converted tab stop.
    docxInfo.docxDocSettings.defaultTabStop = DXFromEU(docxInfo.pageDPI, 720);
    if (docxInfo.docPart.DocumentSettingsPart == null)
    {
        return ret;
    }
    OpenXmlElement docSetting_ = docxInfo.docPart.DocumentSettingsPart.Settings.GetFirstChild<OpenXmlElement>();
    if (docSetting_ != null)
    {
        do
        {
            // Only DefaultTabStop and EvenAndOddHeaders are read here; every other settings child
            // is passed over by the sibling walk.
            if (docSetting_ is DefaultTabStop)
            {
                if (((DefaultTabStop)docSetting_).Val != null)
                {
                    docxInfo.docxDocSettings.defaultTabStop = DXFromEU(docxInfo.pageDPI, ((DefaultTabStop)docSetting_).Val.Value);
                }
            }
            else
            {
                if (docSetting_ is EvenAndOddHeaders)
                {
                    if (((EvenAndOddHeaders)docSetting_).Val != null)
                    {
                        docxInfo.docxDocSettings.isEvenAndOddHeaders = OnOffValue.ToBoolean(((EvenAndOddHeaders)docSetting_).Val.Value);
                    }
                    else
                    {
                        // An element with no val attribute turns the flag on, so the element's
                        // presence alone enables separate even and odd headers.
                        docxInfo.docxDocSettings.isEvenAndOddHeaders = true;
                    }
                }
            }
            docSetting_ = docSetting_.NextSibling();
        } while (docSetting_ != null);
    }
    return ret;
}
/// <summary>
/// Walks the element and its following siblings, writing into themFont. Explicit latin and
/// complex-script entries overwrite whatever the field holds. A supplemental font fills cs only
/// while cs is null or empty. For example, with the caller's non-empty default in cs, a
/// complex-script entry with an empty typeface clears cs, and a later supplemental entry for the
/// "Arab" script then fills it. If the supplemental entry comes first, it is ignored, and the
/// complex-script entry sets cs afterwards.
/// </summary>
internal static void ExploreLatinSupplementalFont(OpenXmlElement element, DocxThemeFont themFont)
{
    if (element != null)
    {
        do
        {
            if (element is DocumentFormat.OpenXml.Drawing.LatinFont)
            {
                DocumentFormat.OpenXml.Drawing.LatinFont lf = (DocumentFormat.OpenXml.Drawing.LatinFont)element;
                themFont.latin = lf.Typeface.Value;
            }
            else
            {
                if (element is DocumentFormat.OpenXml.Drawing.ComplexScriptFont)
                {
                    DocumentFormat.OpenXml.Drawing.ComplexScriptFont cslf = (DocumentFormat.OpenXml.Drawing.ComplexScriptFont)element;
                    themFont.cs = cslf.Typeface.Value;
                }
                else
                {
                    if (element is DocumentFormat.OpenXml.Drawing.SupplementalFont)
                    {
                        if (themFont.cs == null || themFont.cs == "")
                        {
                            DocumentFormat.OpenXml.Drawing.SupplementalFont sf = (DocumentFormat.OpenXml.Drawing.SupplementalFont)element;
                            // The script tag is compared by exact string, so supplemental fonts
                            // for any other script never change cs.
                            if (sf.Script.Value == "Arab")
                            {
                                themFont.cs = sf.Typeface.Value;
                            }
                        }
                    }
                }
            }
            element = element.NextSibling();
        } while (element != null);
    }
}
/// <summary>
/// Expects ThemePart to be non-null; ProcessStyleDefinitionsPart checks this before calling. Each
/// font group that is present gets a new DocxThemeFont, and scheme entries then overwrite its
/// defaults. A missing group leaves its field as it was.
/// </summary>
internal static void ProcessThemePart(DocxInfo docxInfo)
{
    if (docxInfo.docPart.ThemePart.Theme.ThemeElements.FontScheme != null)
    {
        DocumentFormat.OpenXml.Drawing.FontScheme fs = docxInfo.docPart.ThemePart.Theme.ThemeElements.FontScheme;
        if (fs != null)
        {
            if (fs.MajorFont != null)
            {
                docxInfo.docxThemeFonts.major = new DocxThemeFont();
                // Latin and cs both start from a fixed typeface, so neither is null when the
                // scheme omits those entries.
                string defCsMajor = "Times New Roman";
                docxInfo.docxThemeFonts.major.cs = defCsMajor;
                docxInfo.docxThemeFonts.major.latin = defCsMajor;
                ExploreLatinSupplementalFont(fs.MajorFont.GetFirstChild<OpenXmlElement>(), docxInfo.docxThemeFonts.major);
            }
            if (fs.MinorFont != null)
            {
                docxInfo.docxThemeFonts.minor = new DocxThemeFont();
                string defCsMinor = "Arial";
                docxInfo.docxThemeFonts.minor.cs = defCsMinor;
                docxInfo.docxThemeFonts.minor.latin = defCsMinor;
                ExploreLatinSupplementalFont(fs.MinorFont.GetFirstChild<OpenXmlElement>(), docxInfo.docxThemeFonts.minor);
            }
        }
    }
}
/// <summary>
/// Stores the first child of a tblStylePr in the region slot named by its type attribute. The slot
/// list is created lazily on the style's first conditional element. A second tblStylePr with the
/// same type replaces the earlier one.
/// </summary>
internal static void ProcessStyleCnfElement(DocxStyle docxStyle, OpenXmlElement styleElement)
{
    TableStyleProperties tableStylePro = (TableStyleProperties)styleElement;
    if (docxStyle.tblStylePrElement == null)
    {
        docxStyle.tblStylePrElement = new DocxTableStylePropertitesList();
    }
    // A type value with no case here stores nothing, although the list may already have been
    // created above.
    switch (tableStylePro.Type.Value)
    {
        case TableStyleOverrideValues.WholeTable:
            {
                // The stored node is the first child, not the tblStylePr itself;
                // processTableStyleCnf climbs back through Parent, so it must stay a direct child
                // of that wrapper.
                docxStyle.tblStylePrElement.wholeTable = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.FirstRow:
            {
                docxStyle.tblStylePrElement.firstRow = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.LastRow:
            {
                docxStyle.tblStylePrElement.lastRow = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.FirstColumn:
            {
                docxStyle.tblStylePrElement.firstCol = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.LastColumn:
            {
                docxStyle.tblStylePrElement.lastCol = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.Band1Vertical:
            {
                docxStyle.tblStylePrElement.band1Vert = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.Band2Vertical:
            {
                docxStyle.tblStylePrElement.band2Vert = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.Band1Horizontal:
            {
                docxStyle.tblStylePrElement.band1Horz = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.Band2Horizontal:
            {
                docxStyle.tblStylePrElement.band2Horz = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.NorthEastCell:
            {
                docxStyle.tblStylePrElement.neCell = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.NorthWestCell:
            {
                docxStyle.tblStylePrElement.nwCell = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.SouthEastCell:
            {
                docxStyle.tblStylePrElement.seCell = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }

        case TableStyleOverrideValues.SouthWestCell:
            {
                docxStyle.tblStylePrElement.swCell = tableStylePro.GetFirstChild<OpenXmlElement>();
                break;
            }
    }
}
/// <summary>
/// Always returns 1. The order matters: theme fonts, then the style list, then defaults, because
/// the default pass reads the list built just before it.
/// </summary>
internal static int ProcessStyleDefinitionsPart(DocxInfo docxInfo)
{
    int ret = 1;
    // Each style's parsed default flag is compared against this value in the final pass.
    bool defaultSet = true;
    // Counts only Style elements, and the count is handed to SetDefaultPrgPr below.
    int styleCount = 0;
    if (docxInfo.docPart.ThemePart != null)
    {
        ProcessThemePart(docxInfo);
    }
    StyleDefinitionsPart styleDefinitionsPart = docxInfo.docPart.StyleDefinitionsPart;
    if (styleDefinitionsPart != null && styleDefinitionsPart.Styles.StylesPart != null)
    {
        OpenXmlElement styleElement = styleDefinitionsPart.Styles.GetFirstChild<OpenXmlElement>();
        if (styleElement != null)
        {
            do
            {
                OpenXmlElement subStyleElement;
                // Other children of the styles element, such as docDefaults, are skipped here;
                // docDefaults is read after the list is built.
                if (styleElement is Style)
                {
                    styleCount += 1;
                    Style style = (Style)styleElement;
                    // An empty list is detected by first being null. Otherwise the new node is
                    // appended at the tail. Every Style element gets a node, even one with no id,
                    // name or type.
                    if (docxInfo.docxStyles.first == null)
                    {
                        DocxStyle docxStyle = new DocxStyle();
                        docxInfo.docxStyles.last = docxStyle;
                        docxInfo.docxStyles.first = docxStyle;
                        docxInfo.docxStyles.last.next = null;
                    }
                    else
                    {
                        docxInfo.docxStyles.last.next = new DocxStyle();
                        docxInfo.docxStyles.last = docxInfo.docxStyles.last.next;
                    }
                    if (style.StyleId != null)
                    {
                        docxInfo.docxStyles.last.styleId = style.StyleId.Value;
                    }
                    if (style.Default != null)
                    {
                        docxInfo.docxStyles.last.defaultStyle = OnOffValue.ToBoolean(style.Default.Value);
                    }
                    if (style.Type != null)
                    {
                        docxInfo.docxStyles.last.styleType = style.Type.Value;
                    }
                    // Only the raw first child of each property container is kept, not parsed
                    // values, so the same element can be parsed later into different targets.
                    subStyleElement = style.GetFirstChild<OpenXmlElement>();
                    if (subStyleElement != null)
                    {
                        do
                        {
                            if (subStyleElement is StyleName)
                            {
                                if (((StyleName)subStyleElement).Val != null)
                                {
                                    docxInfo.docxStyles.last.styleName = ((StyleName)subStyleElement).Val.Value;
                                }
                            }
                            else
                            {
                                if (subStyleElement is BasedOn)
                                {
                                    if (((BasedOn)subStyleElement).Val != null)
                                    {
                                        docxInfo.docxStyles.last.basedOn = ((BasedOn)subStyleElement).Val.Value;
                                    }
                                }
                                else
                                {
                                    if (subStyleElement is LinkedStyle)
                                    {
                                        if (((LinkedStyle)subStyleElement).Val != null)
                                        {
                                            docxInfo.docxStyles.last.link = ((LinkedStyle)subStyleElement).Val.Value;
                                        }
                                    }
                                    else
                                    {
                                        if (subStyleElement is StyleParagraphProperties)
                                        {
                                            // The stored first child lets later processors walk
                                            // the container's properties sibling by sibling.
                                            docxInfo.docxStyles.last.pPrElement = ((StyleParagraphProperties)subStyleElement).GetFirstChild<OpenXmlElement>();
                                        }
                                        else
                                        {
                                            if (subStyleElement is StyleRunProperties)
                                            {
                                                docxInfo.docxStyles.last.rPrElement = ((StyleRunProperties)subStyleElement).GetFirstChild<OpenXmlElement>();
                                            }
                                            else
                                            {
                                                if (subStyleElement is StyleTableProperties)
                                                {
                                                    docxInfo.docxStyles.last.tblPrElement = ((StyleTableProperties)subStyleElement).GetFirstChild<OpenXmlElement>();
                                                }
                                                else
                                                {
                                                    if (subStyleElement is StyleTableCellProperties)
                                                    {
                                                        docxInfo.docxStyles.last.tcPrElement = ((StyleTableCellProperties)subStyleElement).GetFirstChild<OpenXmlElement>();
                                                    }
                                                    else
                                                    {
                                                        if (subStyleElement is TableStyleConditionalFormattingTableRowProperties)
                                                        {
                                                            docxInfo.docxStyles.last.trPrElement = ((TableStyleConditionalFormattingTableRowProperties)subStyleElement).GetFirstChild<OpenXmlElement>();
                                                        }
                                                        else
                                                        {
                                                            if (subStyleElement is TableStyleProperties)
                                                            {
                                                                // Each tblStylePr is routed to its region slot on
                                                                // this style's node.
                                                                ProcessStyleCnfElement(docxInfo.docxStyles.last, subStyleElement);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            subStyleElement = subStyleElement.NextSibling();
                        } while (subStyleElement != null);
                    }
                }
                styleElement = styleElement.NextSibling();
            } while (styleElement != null);
        }
    }
    // Defaults are created only when absent, so properties already gathered into them are kept;
    // SetDefaultPrgPr also receives the style count.
    if (docxInfo.docxPrgPrDefault == null)
    {
        DocxPrgPr docxPrgPr = new DocxPrgPr();
        docxInfo.docxPrgPrDefault = docxPrgPr;
        SetDefaultPrgPr(docxPrgPr, styleCount);
    }
    if (docxInfo.docxRunPrDefault == null)
    {
        DocxRunPr docxRunPr = new DocxRunPr();
        docxInfo.docxRunPrDefault = docxRunPr;
        SetDefaultRunPr(docxRunPr);
    }
    OpenXmlElement rPrE, pPrE;
    // The docDefaults values go in first, and the default-flagged styles are applied on top, so a
    // default style overrides docDefaults for any property both set.
    if (styleDefinitionsPart != null)
    {
        if (styleDefinitionsPart.Styles.DocDefaults != null)
        {
            if (styleDefinitionsPart.Styles.DocDefaults.ParagraphPropertiesDefault != null)
            {
                pPrE = styleDefinitionsPart.Styles.DocDefaults.ParagraphPropertiesDefault.GetFirstChild<OpenXmlElement>();
                PrgPropertiesProcess(docxInfo, pPrE, docxInfo.docxPrgPrDefault, null, 1);
            }
            if (styleDefinitionsPart.Styles.DocDefaults.RunPropertiesDefault != null)
            {
                rPrE = styleDefinitionsPart.Styles.DocDefaults.RunPropertiesDefault.GetFirstChild<OpenXmlElement>();
                RunPropertiesProcess(docxInfo, rPrE, docxInfo.docxRunPrDefault, 1);
            }
        }
    }
    // Every style whose default flag is true, of any type, contributes its pPr and rPr. Styles are
    // taken in list order, so a later default style overwrites an earlier one.
    DocxStyle tDocxStyle = docxInfo.docxStyles.first;
    if (tDocxStyle != null)
    {
        do
        {
            if (tDocxStyle.defaultStyle == defaultSet)
            {
                pPrE = tDocxStyle.pPrElement;
                if (pPrE != null)
                {
                    PrgPropertiesProcess(docxInfo, pPrE, docxInfo.docxPrgPrDefault, null, 1);
                }
                rPrE = tDocxStyle.rPrElement;
                if (rPrE != null)
                {
                    RunPropertiesProcess(docxInfo, rPrE, docxInfo.docxRunPrDefault, 1);
                }
            }
            tDocxStyle = tDocxStyle.next;
        } while (tDocxStyle != null);
    }
    return ret;
}
/// <summary>
/// A linear search with exact, case-sensitive string comparison. With duplicate ids, the earliest
/// node in document order wins. Returns null when nothing matches.
/// </summary>
internal static DocxStyle GetDocxStyleStyleID(DocxInfo docxInfo, string styleId)
{
    DocxStyle tDocxStyle = docxInfo.docxStyles.first;
    if (tDocxStyle != null)
    {
        do
        {
            if (tDocxStyle.styleId.Equals(styleId))
            {
                return tDocxStyle;
            }
            tDocxStyle = tDocxStyle.next;
        } while (tDocxStyle != null);
    }
    return null;
}
/// <summary>
/// Returns -1 when the link is null, when no style has that id, when the style has no pPr, or when
/// no numId is found. Otherwise it returns the numId inside the style's paragraph properties.
/// </summary>
internal static int getNumberingIDFromNumStyleLink(DocxInfo docxInfo, string numStyleLink)
{
    if (numStyleLink == null)
    {
        return -1;
    }
    OpenXmlElement pPrE, numPrE;
    var tDocxStyle = GetDocxStyleStyleID(docxInfo, numStyleLink);
    if (tDocxStyle != null)
    {
        OpenXmlElement prgPrE = tDocxStyle.pPrElement;
        if (prgPrE != null)
        {
            pPrE = prgPrE;
            // Starts at the stored first pPr child and walks its siblings looking for the numPr
            // container.
            do
            {
                if (pPrE is NumberingProperties)
                {
                    numPrE = pPrE.GetFirstChild<OpenXmlElement>();
                    if (numPrE != null)
                    {
                        do
                        {
                            if (numPrE is NumberingId)
                            {
                                // The first numId found inside the first numPr that holds one is
                                // returned at once.
                                return ((NumberingId)numPrE).Val.Value;
                            }
                            numPrE = numPrE.NextSibling();
                        } while (numPrE != null);
                    }
                }
                pPrE = pPrE.NextSibling();
            } while (pPrE != null);
        }
    }
    return -1;
}
/// <summary>
/// useLocal nonzero writes into the new container's own objects and leaves the caller's targets
/// untouched. Zero writes into the caller's objects, and the returned container keeps its initial
/// contents. Parts are parsed in a fixed order: table, row, cell, paragraph, run. In local mode,
/// row and cell properties also go into pro.tblPr.
/// </summary>
internal static DocxTableStylePropertites processTableStyleCnf(DocxInfo docxInfo, OpenXmlElement tblStylePrElement, int useLocal, DocxPrgPr docxPrgPr, DocxRunPr docxRunPr, DocxTblPr docxTblPr)
{
    DocxTableStylePropertites pro = new DocxTableStylePropertites();
    // The cast relies on the argument being a direct child of a tblStylePr, as
    // ProcessStyleCnfElement stores it.
    TableStyleProperties tblStyleCnfPro = (TableStyleProperties)tblStylePrElement.Parent;
    if (tblStyleCnfPro.TableStyleConditionalFormattingTableProperties != null)
    {
        OpenXmlElement tblPrE = tblStyleCnfPro.TableStyleConditionalFormattingTableProperties.GetFirstChild<OpenXmlElement>();
        if (useLocal != 0)
        {
            ParseTablePr(docxInfo, tblPrE, pro.tblPr, 0);
        }
        else
        {
            ParseTablePr(docxInfo, tblPrE, docxTblPr, 0);
        }
    }
    if (tblStyleCnfPro.TableStyleConditionalFormattingTableRowProperties != null)
    {
        OpenXmlElement trPrE = tblStyleCnfPro.TableStyleConditionalFormattingTableRowProperties.GetFirstChild<OpenXmlElement>();
        if (useLocal != 0)
        {
            ReadTableRowProperties(docxInfo, trPrE, pro.tblPr);
        }
        else
        {
            ReadTableRowProperties(docxInfo, trPrE, docxTblPr);
        }
    }
    if (tblStyleCnfPro.TableStyleConditionalFormattingTableCellProperties != null)
    {
        OpenXmlElement tcPrE = tblStyleCnfPro.TableStyleConditionalFormattingTableCellProperties.GetFirstChild<OpenXmlElement>();
        if (useLocal != 0)
        {
            ReadTableCellProperties(docxInfo, tcPrE, pro.tblPr);
        }
        else
        {
            ReadTableCellProperties(docxInfo, tcPrE, docxTblPr);
        }
    }
    if (tblStyleCnfPro.StyleParagraphProperties != null)
    {
        OpenXmlElement pPrE = tblStyleCnfPro.StyleParagraphProperties.GetFirstChild<OpenXmlElement>();
        if (useLocal != 0)
        {
            PrgPropertiesProcess(docxInfo, pPrE, pro.pPr, null, 1);
        }
        else
        {
            PrgPropertiesProcess(docxInfo, pPrE, docxPrgPr, null, 1);
        }
    }
    if (tblStyleCnfPro.RunPropertiesBaseStyle != null)
    {
        OpenXmlElement rPrE = tblStyleCnfPro.RunPropertiesBaseStyle.GetFirstChild<OpenXmlElement>();
        if (useLocal != 0)
        {
            RunPropertiesProcess(docxInfo, rPrE, pro.rPr, 1);
        }
        else
        {
            RunPropertiesProcess(docxInfo, rPrE, docxRunPr, 1);
        }
    }
    return pro;
}
/// <summary>
/// Each top-level call gets a fresh path set, so cycle tracking never carries over between calls.
/// </summary>
internal static int ProcessLinkStyle(DocxInfo docxInfo, DocxStyle docxStyle, DocxTblPr docxTblPr, DocxPrgPr docxPrgPr, DocxRunPr docxRunPr)
{
    return ProcessLinkStyle(docxInfo, docxStyle, docxTblPr, docxPrgPr, docxRunPr, new HashSet<DocxStyle>());
}
/// <summary>
/// Applies the basedOn ancestor first, then this style's table, row, cell, paragraph and run
/// properties, each only when its target is non-null. For example, if B is based on A, A's values
/// are written first and B's then overwrite them. If A and B are based on each other, the second
/// visit to A returns at once because A is already on the path.
/// </summary>
private static int ProcessLinkStyle(DocxInfo docxInfo, DocxStyle docxStyle, DocxTblPr docxTblPr, DocxPrgPr docxPrgPr, DocxRunPr docxRunPr, HashSet<DocxStyle> stylePath)
{
    if (!stylePath.Add(docxStyle))
    {
        return 1;
    }
    if (docxStyle.basedOn != null)
    {
        var bStyle = GetDocxStyleStyleID(docxInfo, docxStyle.basedOn);
        // The ancestor is followed only when its style type matches this style's type; a basedOn
        // pointing at a different type is ignored.
        if (bStyle != null && object.Equals(docxStyle.styleType, bStyle.styleType))
        {
            ProcessLinkStyle(docxInfo, bStyle, docxTblPr, docxPrgPr, docxRunPr, stylePath);
        }
    }
    OpenXmlElement ttlPrE = docxStyle.tblPrElement;
    if (ttlPrE != null && docxTblPr != null)
    {
        ParseTablePr(docxInfo, ttlPrE, docxTblPr, 0);
    }
    OpenXmlElement trPrE = docxStyle.trPrElement;
    if (trPrE != null && docxTblPr != null)
    {
        ReadTableRowProperties(docxInfo, trPrE, docxTblPr);
    }
    OpenXmlElement tcPrE = docxStyle.tcPrElement;
    if (tcPrE != null && docxTblPr != null)
    {
        ReadTableCellProperties(docxInfo, tcPrE, docxTblPr);
    }
    OpenXmlElement pPrE = docxStyle.pPrElement;
    if (pPrE != null && docxPrgPr != null)
    {
        PrgPropertiesProcess(docxInfo, pPrE, docxPrgPr, null, 1);
    }
    OpenXmlElement rPrE = docxStyle.rPrElement;
    if (rPrE != null && docxRunPr != null)
    {
        RunPropertiesProcess(docxInfo, rPrE, docxRunPr, 1);
    }
    DocxTableStylePropertitesList tempTablestylePro = docxStyle.tblStylePrElement;
    if (tempTablestylePro != null && docxTblPr != null)
    {
        // The region list is assigned by reference, not merged. Because the deepest ancestor runs
        // first, the nearest style that has one wins.
        docxTblPr.tblStylePr = tempTablestylePro;
    }
    // Removing the style on exit keeps the set limited to the current chain, so the same style can
    // be reached again by a later, unrelated call path.
    stylePath.Remove(docxStyle);
    return 1;
}
/// <summary>
/// Each top-level call starts with an empty path set, which is shared across both the paragraph and
/// character recursion below.
/// </summary>
internal static int ProcessStyleParagraphStyleLink(DocxInfo docxInfo, DocxStyle docxStyle, string linkedStyle, DocxPrgPr docxPrgPr, DocxRunPr docxRunPr)
{
    return ProcessStyleParagraphStyleLink(docxInfo, docxStyle, linkedStyle, docxPrgPr, docxRunPr, new HashSet<DocxStyle>());
}
/// <summary>
/// Order of application: basedOn ancestors, then the linked character style's run properties, then
/// this style's own pPr and rPr. The own run properties therefore override those from the linked
/// style. Ancestors get null as linkedStyle, so each follows its own link.
/// </summary>
private static int ProcessStyleParagraphStyleLink(DocxInfo docxInfo, DocxStyle docxStyle, string linkedStyle, DocxPrgPr docxPrgPr, DocxRunPr docxRunPr, HashSet<DocxStyle> stylePath)
{
    if (!stylePath.Add(docxStyle))
    {
        return 1;
    }
    if (docxStyle.basedOn != null)
    {
        var bStyle = GetDocxStyleStyleID(docxInfo, docxStyle.basedOn);
        if (bStyle != null && object.Equals(docxStyle.styleType, bStyle.styleType))
        {
            ProcessStyleParagraphStyleLink(docxInfo, bStyle, null, docxPrgPr, docxRunPr, stylePath);
        }
    }
    // linkedStyle holds the id of the style that led here. For example, paragraph P linked to
    // character C, which links back to P: C is entered with "P" as linkedStyle, so C does not
    // follow its link back to P.
    if (docxStyle.link != null && !docxStyle.link.Equals(linkedStyle))
    {
        DocxStyle sDocxStyle = GetDocxStyleStyleID(docxInfo, docxStyle.link);
        // Only a link target of character type is applied; a link to any other type is skipped.
        if (sDocxStyle != null && object.Equals(StyleValues.Character, sDocxStyle.styleType))
        {
            ProcessStyleCharacterStyleLink(docxInfo, sDocxStyle, docxStyle.styleId, docxRunPr, stylePath);
        }
    }
    OpenXmlElement tpPrE = docxStyle.pPrElement;
    if (tpPrE != null && docxPrgPr != null)
    {
        PrgPropertiesProcess(docxInfo, tpPrE, docxPrgPr, null, 1);
    }
    OpenXmlElement trPrE = docxStyle.rPrElement;
    if (trPrE != null && docxRunPr != null)
    {
        RunPropertiesProcess(docxInfo, trPrE, docxRunPr, 1);
    }
    stylePath.Remove(docxStyle);
    return 1;
}
/// <summary>
/// Each top-level call starts with an empty path set, shared with any linked paragraph style
/// visited below.
/// </summary>
internal static int ProcessStyleCharacterStyleLink(DocxInfo docxInfo, DocxStyle docxStyle, string linkedStyle, DocxRunPr docxRunPr)
{
    return ProcessStyleCharacterStyleLink(docxInfo, docxStyle, linkedStyle, docxRunPr, new HashSet<DocxStyle>());
}
/// <summary>
/// Mirrors the paragraph version for character styles: basedOn ancestors first, then the linked
/// paragraph style, then this style's own run properties, which override both.
/// </summary>
private static int ProcessStyleCharacterStyleLink(DocxInfo docxInfo, DocxStyle docxStyle, string linkedStyle, DocxRunPr docxRunPr, HashSet<DocxStyle> stylePath)
{
    if (!stylePath.Add(docxStyle))
    {
        return 1;
    }
    if (docxStyle.basedOn != null)
    {
        var bStyle = GetDocxStyleStyleID(docxInfo, docxStyle.basedOn);
        if (bStyle != null && object.Equals(docxStyle.styleType, bStyle.styleType))
        {
            ProcessStyleCharacterStyleLink(docxInfo, bStyle, null, docxRunPr, stylePath);
        }
    }
    if (docxStyle.link != null && !docxStyle.link.Equals(linkedStyle))
    {
        DocxStyle sDocxStyle = GetDocxStyleStyleID(docxInfo, docxStyle.link);
        if (sDocxStyle != null && object.Equals(StyleValues.Paragraph, sDocxStyle.styleType))
        {
            // The paragraph target is passed as null, so the linked paragraph style and its
            // ancestors contribute only run properties; their pPr is skipped by the null check.
            ProcessStyleParagraphStyleLink(docxInfo, sDocxStyle, docxStyle.styleId, null, docxRunPr, stylePath);
        }
    }
    OpenXmlElement pPrE = docxStyle.rPrElement;
    if (pPrE != null && docxRunPr != null)
    {
        RunPropertiesProcess(docxInfo, pPrE, docxRunPr, 1);
    }
    stylePath.Remove(docxStyle);
    return 1;
}
/// <summary>
/// Overwrites the twelve region fields of dst with those of src, including values in src that are
/// unset.
/// </summary>
internal static void applyCnfStyle(DocxConditionalFormatStyle dstCnfStyle, DocxConditionalFormatStyle srcCnfStyle)
{
    dstCnfStyle.band1Horz = srcCnfStyle.band1Horz;
    dstCnfStyle.band1Vert = srcCnfStyle.band1Vert;
    dstCnfStyle.band2Horz = srcCnfStyle.band2Horz;
    dstCnfStyle.band2Vert = srcCnfStyle.band2Vert;
    dstCnfStyle.firstCol = srcCnfStyle.firstCol;
    dstCnfStyle.firstRow = srcCnfStyle.firstRow;
    dstCnfStyle.lastCol = srcCnfStyle.lastCol;
    dstCnfStyle.lastRow = srcCnfStyle.lastRow;
    dstCnfStyle.neCell = srcCnfStyle.neCell;
    dstCnfStyle.nwCell = srcCnfStyle.nwCell;
    dstCnfStyle.seCell = srcCnfStyle.seCell;
    dstCnfStyle.swCell = srcCnfStyle.swCell;
}
/// <summary>
/// The element must be a TableGrid. Each gridCol width is converted, scaled by the current
/// section's widthScaleFactor and stored in order. Children that are not gridCol are skipped.
/// Columns beyond the array's length are dropped. For example, with an array of length 3 and five
/// gridCol children, only the first three are stored and the count is 3. Always returns 1.
/// </summary>
internal static int ProcessGridElementProperties(DocxInfo docxInfo, OpenXmlElement element, DocxTblPr docxTblPr)
{
    OpenXmlElement gridChildElement = ((TableGrid)element).GetFirstChild<OpenXmlElement>();
    int cellCount = 0;
    if (gridChildElement != null)
    {
        do
        {
            if (gridChildElement is GridColumn && cellCount < docxTblPr.gridColumn.Length)
            {
                // The cast truncates toward zero. For example, a converted width of 100 with a
                // factor of 0.999 gives 99.9, which is stored as 99.
                docxTblPr.gridColumn[cellCount] = (int)(DXFromEU(docxInfo.pageDPI, CIntFromExtantion(((GridColumn)gridChildElement).Width.Value)) * docxInfo.curSectPr.widthScaleFactor);
                cellCount += 1;
            }
            gridChildElement = gridChildElement.NextSibling();
        } while (gridChildElement != null);
    }
    // The count is set even when the grid has no columns, giving 0. Array entries past the count
    // are not cleared, so readers must rely on the count rather than the array contents.
    docxTblPr.gridColumnCount = cellCount;
    return 1;
}
}
