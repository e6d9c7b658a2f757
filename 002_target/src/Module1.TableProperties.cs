internal partial class Module1
{
    /// <summary>
    /// Reads a run of sibling margin elements into cellMargin, starting at element and walking
    /// forward with NextSibling. Each recognised margin type overwrites one field of cellMargin, so
    /// when two siblings map to the same side (for example TableCellLeftMargin and then
    /// StartMargin), the later sibling's value is the one kept. Siblings of any other type are
    /// passed over. A null element leaves cellMargin unchanged. The result is always 1.
    /// </summary>
    internal static int GetCellMargins(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxCellMargin cellMargin)
    {
        if (element != null)
        {
            do
            {
                // The type tests form one else-if chain, so each sibling can match at most one
                // branch. The first two branches handle the cell-margin types whose width is a
                // short, and the later branches handle the types that share the TableWidthType
                // base with a string width.
                if (((element as DocumentFormat.OpenXml.Wordprocessing.TableCellLeftMargin) != null))
                {
                    DocumentFormat.OpenXml.Wordprocessing.TableCellLeftMargin cellLeftMargin = ((DocumentFormat.OpenXml.Wordprocessing.TableCellLeftMargin)(element));
                    // Type and Width are reached through the shared TableWidthDxaNilType base. The
                    // short Width value and its TableWidthValues type go to
                    // TablePrWidthToDXUnitAuto, and its result is stored as the left margin.
                    cellMargin.left = Module1.TablePrWidthToDXUnitAuto(docxInfo, ((DocumentFormat.OpenXml.Wordprocessing.TableWidthValues)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthDxaNilType)(cellLeftMargin)).Type)), ((DocumentFormat.OpenXml.OpenXmlSimpleValue<short>)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthDxaNilType)(cellLeftMargin)).Width)).Value);
                }
                else
                {
                    if (((element as DocumentFormat.OpenXml.Wordprocessing.TableCellRightMargin) != null))
                    {
                        DocumentFormat.OpenXml.Wordprocessing.TableCellRightMargin cellRightMargin = ((DocumentFormat.OpenXml.Wordprocessing.TableCellRightMargin)(element));
                        // This mirrors the left-margin branch, reading the same
                        // TableWidthDxaNilType base, but it stores the result in cellMargin.right.
                        cellMargin.right = Module1.TablePrWidthToDXUnitAuto(docxInfo, ((DocumentFormat.OpenXml.Wordprocessing.TableWidthValues)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthDxaNilType)(cellRightMargin)).Type)), ((DocumentFormat.OpenXml.OpenXmlSimpleValue<short>)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthDxaNilType)(cellRightMargin)).Width)).Value);
                    }
                    else
                    {
                        if (((element as DocumentFormat.OpenXml.Wordprocessing.TopMargin) != null))
                        {
                            DocumentFormat.OpenXml.Wordprocessing.TopMargin topMargin = ((DocumentFormat.OpenXml.Wordprocessing.TopMargin)(element));
                            // For TableWidthType margins the Width attribute is a string.
                            // CIntFromExtantion turns it into an int, and TableColWidthToDXPerc
                            // combines that int with the TableWidthUnitValues type to give the
                            // stored margin.
                            cellMargin.top = Module1.TableColWidthToDXPerc(docxInfo, ((DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(topMargin)).Type)), Module1.CIntFromExtantion(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(topMargin)).Width.Value));
                        }
                        else
                        {
                            if (((element as DocumentFormat.OpenXml.Wordprocessing.BottomMargin) != null))
                            {
                                DocumentFormat.OpenXml.Wordprocessing.BottomMargin bottomMargin = ((DocumentFormat.OpenXml.Wordprocessing.BottomMargin)(element));
                                // The bottom margin is converted exactly like the top one: the
                                // string width goes through CIntFromExtantion, then through
                                // TableColWidthToDXPerc with the element's unit type.
                                cellMargin.bottom = Module1.TableColWidthToDXPerc(docxInfo, ((DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(bottomMargin)).Type)), Module1.CIntFromExtantion(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(bottomMargin)).Width.Value));
                            }
                            else
                            {
                                // StartMargin and LeftMargin both land in cellMargin.left. Because
                                // they share the TableWidthType base, one cast handles either, and
                                // whichever appears later among the siblings wins.
                                if (((element as DocumentFormat.OpenXml.Wordprocessing.StartMargin) != null) || ((element as DocumentFormat.OpenXml.Wordprocessing.LeftMargin) != null))
                                {
                                    DocumentFormat.OpenXml.Wordprocessing.TableWidthType startMargin = ((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(element));
                                    cellMargin.left = Module1.TableColWidthToDXPerc(docxInfo, ((DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(startMargin)).Type)), Module1.CIntFromExtantion(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(startMargin)).Width.Value));
                                }
                                else
                                {
                                    // EndMargin and RightMargin both map to cellMargin.right,
                                    // using the same shared-base cast as the start/left branch
                                    // above.
                                    if (((element as DocumentFormat.OpenXml.Wordprocessing.EndMargin) != null) || ((element as DocumentFormat.OpenXml.Wordprocessing.RightMargin) != null))
                                    {
                                        DocumentFormat.OpenXml.Wordprocessing.TableWidthType endMargin = ((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(element));
                                        cellMargin.right = Module1.TableColWidthToDXPerc(docxInfo, ((DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues)(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(endMargin)).Type)), Module1.CIntFromExtantion(((DocumentFormat.OpenXml.Wordprocessing.TableWidthType)(endMargin)).Width.Value));
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Only siblings that come after element are visited. Passing a child from the
                // middle of the margin list skips the margins that come before it.
                element = element.NextSibling();
            }
            while ((element != null));
        }
        
        // The return value is constant, so callers cannot tell from it whether any margin was
        // found.
        return 1;
    }
    
    /// <summary>
    /// Converts a TableIndentation element into docxTblPr.tableIndent. The element must really be a
    /// TableIndentation, because the explicit cast throws InvalidCastException for any other type.
    /// An absent Type falls back to Dxa and an absent Width falls back to 0. So a bare indentation
    /// element becomes TableColWidthToDXPerc(docxInfo, Dxa, 0) rather than leaving tableIndent
    /// untouched. The result is always 1.
    /// </summary>
    internal static int GetTableIndentation(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxTblPr docxTblPr)
    {
        DocumentFormat.OpenXml.Wordprocessing.TableIndentation tableIndentation = ((DocumentFormat.OpenXml.Wordprocessing.TableIndentation)(element));
        int width;
        // Dxa is the starting unit, so the conversion below always gets a defined unit even when
        // the attribute is missing.
        DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues type = DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues.Dxa;
        width = 0;
        if ((tableIndentation.Type != null))
        {
            type = tableIndentation.Type.Value;
        }
        
        if ((tableIndentation.Width != null))
        {
            // Here Width is read as an int, unlike the string widths used in GetCellMargins, so it
            // goes straight to the conversion with no CIntFromExtantion step.
            width = ((DocumentFormat.OpenXml.OpenXmlSimpleValue<int>)(tableIndentation.Width)).Value;
        }
        
        // tableIndent is overwritten on every call, including when both attributes were absent.
        docxTblPr.tableIndent = Module1.TableColWidthToDXPerc(docxInfo, type, width);
        return 1;
    }
    
    /// <summary>
    /// Walks element and its following siblings, copying each border type into the matching side of
    /// tableBorder. StartBorder shares the left slot with LeftBorder, and EndBorder shares the
    /// right slot with RightBorder. Each attribute (Val, Color, Size, Space) is copied only when
    /// present. So when two siblings target the same side, the later one overwrites just the
    /// attributes it carries and the earlier sibling's other values stay. Any sibling that is not
    /// one of the eight handled border types is skipped. The result is always 1.
    /// </summary>
    internal static int GetTableBorders(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxTableBorder tableBorder)
    {
        // This flag is set before the null check and the loop. A borders container with no child
        // borders, or a null element, is therefore still recorded as having borders, even though
        // no side has haveBorder set.
        tableBorder.haveBorders = true;
        if (element != null)
        {
            do
            {
                if (((element as DocumentFormat.OpenXml.Wordprocessing.TopBorder) != null))
                {
                    DocumentFormat.OpenXml.Wordprocessing.TopBorder topBorder = ((DocumentFormat.OpenXml.Wordprocessing.TopBorder)(element));
                    if ((topBorder.Val != null))
                    {
                        // Val holds the border style enumeration value. It is stored as-is, with
                        // no conversion.
                        tableBorder.top.value = topBorder.Val.Value;
                    }
                    
                    if ((topBorder.Color != null))
                    {
                        // The colour string goes through LongFromHtml with a second argument of 0.
                        // If Color is missing, the earlier color value of this side is kept.
                        tableBorder.top.color = Module1.LongFromHtml(topBorder.Color.Value, 0);
                    }
                    
                    if ((topBorder.Size != null))
                    {
                        // Size and Space are unsigned in the markup. They are cast to int for the
                        // tableBorder fields.
                        tableBorder.top.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(topBorder.Size)).Value));
                    }
                    
                    if ((topBorder.Space != null))
                    {
                        tableBorder.top.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(topBorder.Space)).Value));
                    }
                    
                    // The side is marked present whenever the element exists, even if none of its
                    // four attributes was set.
                    tableBorder.top.haveBorder = true;
                }
                else
                {
                    if (((element as DocumentFormat.OpenXml.Wordprocessing.BottomBorder) != null))
                    {
                        DocumentFormat.OpenXml.Wordprocessing.BottomBorder bottomBorder = ((DocumentFormat.OpenXml.Wordprocessing.BottomBorder)(element));
                        if ((bottomBorder.Val != null))
                        {
                            tableBorder.bottom.value = bottomBorder.Val.Value;
                        }
                        
                        if ((bottomBorder.Color != null))
                        {
                            tableBorder.bottom.color = Module1.LongFromHtml(bottomBorder.Color.Value, 0);
                        }
                        
                        if ((bottomBorder.Size != null))
                        {
                            tableBorder.bottom.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(bottomBorder.Size)).Value));
                        }
                        
                        if ((bottomBorder.Space != null))
                        {
                            tableBorder.bottom.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(bottomBorder.Space)).Value));
                        }
                        
                        // The bottom side follows the same rule: the element's presence alone
                        // marks it, whatever attributes it had.
                        tableBorder.bottom.haveBorder = true;
                    }
                    else
                    {
                        if (((element as DocumentFormat.OpenXml.Wordprocessing.LeftBorder) != null))
                        {
                            DocumentFormat.OpenXml.Wordprocessing.LeftBorder leftBorder = ((DocumentFormat.OpenXml.Wordprocessing.LeftBorder)(element));
                            if ((leftBorder.Val != null))
                            {
                                tableBorder.left.value = leftBorder.Val.Value;
                            }
                            
                            if ((leftBorder.Color != null))
                            {
                                tableBorder.left.color = Module1.LongFromHtml(leftBorder.Color.Value, 0);
                            }
                            
                            if ((leftBorder.Size != null))
                            {
                                tableBorder.left.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(leftBorder.Size)).Value));
                            }
                            
                            if ((leftBorder.Space != null))
                            {
                                tableBorder.left.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(leftBorder.Space)).Value));
                            }
                            
                            tableBorder.left.haveBorder = true;
                        }
                        else
                        {
                            // StartBorder writes into tableBorder.left, the same slot as
                            // LeftBorder. If a table has both, their attributes merge, and the
                            // later sibling wins for each attribute it carries.
                            if (((element as DocumentFormat.OpenXml.Wordprocessing.StartBorder) != null))
                            {
                                DocumentFormat.OpenXml.Wordprocessing.StartBorder startBorder = ((DocumentFormat.OpenXml.Wordprocessing.StartBorder)(element));
                                if ((startBorder.Val != null))
                                {
                                    tableBorder.left.value = startBorder.Val.Value;
                                }
                                
                                if ((startBorder.Color != null))
                                {
                                    tableBorder.left.color = Module1.LongFromHtml(startBorder.Color.Value, 0);
                                }
                                
                                if ((startBorder.Size != null))
                                {
                                    tableBorder.left.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(startBorder.Size)).Value));
                                }
                                
                                if ((startBorder.Space != null))
                                {
                                    tableBorder.left.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(startBorder.Space)).Value));
                                }
                                
                                tableBorder.left.haveBorder = true;
                            }
                            else
                            {
                                // RightBorder and the EndBorder branch below both feed
                                // tableBorder.right, merging in the same way as the left and start
                                // pair.
                                if (((element as DocumentFormat.OpenXml.Wordprocessing.RightBorder) != null))
                                {
                                    DocumentFormat.OpenXml.Wordprocessing.RightBorder rightBorder = ((DocumentFormat.OpenXml.Wordprocessing.RightBorder)(element));
                                    if ((rightBorder.Val != null))
                                    {
                                        tableBorder.right.value = rightBorder.Val.Value;
                                    }
                                    
                                    if ((rightBorder.Color != null))
                                    {
                                        tableBorder.right.color = Module1.LongFromHtml(rightBorder.Color.Value, 0);
                                    }
                                    
                                    if ((rightBorder.Size != null))
                                    {
                                        tableBorder.right.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(rightBorder.Size)).Value));
                                    }
                                    
                                    if ((rightBorder.Space != null))
                                    {
                                        tableBorder.right.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(rightBorder.Space)).Value));
                                    }
                                    
                                    tableBorder.right.haveBorder = true;
                                }
                                else
                                {
                                    if (((element as DocumentFormat.OpenXml.Wordprocessing.EndBorder) != null))
                                    {
                                        DocumentFormat.OpenXml.Wordprocessing.EndBorder endBorder = ((DocumentFormat.OpenXml.Wordprocessing.EndBorder)(element));
                                        if ((endBorder.Val != null))
                                        {
                                            tableBorder.right.value = endBorder.Val.Value;
                                        }
                                        
                                        if ((endBorder.Color != null))
                                        {
                                            tableBorder.right.color = Module1.LongFromHtml(endBorder.Color.Value, 0);
                                        }
                                        
                                        if ((endBorder.Size != null))
                                        {
                                            tableBorder.right.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(endBorder.Size)).Value));
                                        }
                                        
                                        if ((endBorder.Space != null))
                                        {
                                            tableBorder.right.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(endBorder.Space)).Value));
                                        }
                                        
                                        tableBorder.right.haveBorder = true;
                                    }
                                    else
                                    {
                                        // The inside borders go into their own insideHor and
                                        // insideVer slots and never mix with the outer sides.
                                        if (((element as DocumentFormat.OpenXml.Wordprocessing.InsideHorizontalBorder) != null))
                                        {
                                            DocumentFormat.OpenXml.Wordprocessing.InsideHorizontalBorder insideHorizontalBorder = ((DocumentFormat.OpenXml.Wordprocessing.InsideHorizontalBorder)(element));
                                            if ((insideHorizontalBorder.Val != null))
                                            {
                                                tableBorder.insideHor.value = insideHorizontalBorder.Val.Value;
                                            }
                                            
                                            if ((insideHorizontalBorder.Color != null))
                                            {
                                                tableBorder.insideHor.color = Module1.LongFromHtml(insideHorizontalBorder.Color.Value, 0);
                                            }
                                            
                                            if ((insideHorizontalBorder.Size != null))
                                            {
                                                tableBorder.insideHor.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(insideHorizontalBorder.Size)).Value));
                                            }
                                            
                                            if ((insideHorizontalBorder.Space != null))
                                            {
                                                tableBorder.insideHor.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(insideHorizontalBorder.Space)).Value));
                                            }
                                            
                                            tableBorder.insideHor.haveBorder = true;
                                        }
                                        else
                                        {
                                            if (((element as DocumentFormat.OpenXml.Wordprocessing.InsideVerticalBorder) != null))
                                            {
                                                DocumentFormat.OpenXml.Wordprocessing.InsideVerticalBorder insideVerticalBorder = ((DocumentFormat.OpenXml.Wordprocessing.InsideVerticalBorder)(element));
                                                if ((insideVerticalBorder.Val != null))
                                                {
                                                    tableBorder.insideVer.value = insideVerticalBorder.Val.Value;
                                                }
                                                
                                                if ((insideVerticalBorder.Color != null))
                                                {
                                                    tableBorder.insideVer.color = Module1.LongFromHtml(insideVerticalBorder.Color.Value, 0);
                                                }
                                                
                                                if ((insideVerticalBorder.Size != null))
                                                {
                                                    tableBorder.insideVer.size = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(insideVerticalBorder.Size)).Value));
                                                }
                                                
                                                if ((insideVerticalBorder.Space != null))
                                                {
                                                    tableBorder.insideVer.space = ((int)(((DocumentFormat.OpenXml.OpenXmlSimpleValue<uint>)(insideVerticalBorder.Space)).Value));
                                                }
                                                
                                                tableBorder.insideVer.haveBorder = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The loop ends when NextSibling returns null, so only borders after element are
                // seen.
                element = element.NextSibling();
            }
            while ((element != null));
        }
        
        return 1;
    }
    
    /// <summary>
    /// Fills docxTblLook from a TableLook element, which the explicit cast requires. When the Val
    /// attribute exists, it is parsed as a hexadecimal bitmask and the individual FirstRow and
    /// similar attributes are ignored. When Val is absent, each individual attribute is read
    /// instead. If Val exists but its Value is null, neither path runs and docxTblLook is left as
    /// it was.
    /// </summary>
    internal static int GetTableLook(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxTableLook docxTblLook)
    {
        DocumentFormat.OpenXml.Wordprocessing.TableLook tableLook = ((DocumentFormat.OpenXml.Wordprocessing.TableLook)(element));
        if ((tableLook.Val != null))
        {
            if ((tableLook.Val.Value != null))
            {
                // Base 16 parsing means a Val of "04A0" gives 1184 (1024 + 128 + 32), while a
                // string that is not hexadecimal makes Convert.ToInt32 throw FormatException.
                int num = System.Convert.ToInt32(tableLook.Val.Value.ToString(), 16);
                // Only the two band flags are reset before the bit tests, so they can end up
                // false. firstRow, lastRow, firstColumn and lastColumn are only ever set to true
                // here, which means a true value from an earlier call survives when its bit is
                // clear.
                docxTblLook.noHBand = false;
                docxTblLook.noVBand = false;
                // OR-ing a mask into num leaves num unchanged only when that bit is already set,
                // so each test reads one flag. Tracing 1184 through the tests: bit 32 sets
                // firstRow, bit 128 sets firstColumn, and bit 1024 sets noVBand, while 64, 256 and
                // 512 are clear.
                if (((num | 32) 
                            == num))
                {
                    docxTblLook.firstRow = true;
                }
                
                if (((num | 64) 
                            == num))
                {
                    docxTblLook.lastRow = true;
                }
                
                if (((num | 128) 
                            == num))
                {
                    docxTblLook.firstColumn = true;
                }
                
                if (((num | 256) 
                            == num))
                {
                    docxTblLook.lastColumn = true;
                }
                
                if (((num | 512) 
                            == num))
                {
                    // Bit 512 is the only place noHBand can turn back to true after the reset
                    // above.
                    docxTblLook.noHBand = true;
                }
                
                if (((num | 1024) 
                            == num))
                {
                    docxTblLook.noVBand = true;
                }
            }
        }
        else
        {
            // Each OnOff attribute is applied only if present, and unlike the bitmask path it can
            // also write false. Missing attributes keep whatever docxTblLook already held.
            if ((tableLook.FirstRow != null))
            {
                docxTblLook.firstRow = DocumentFormat.OpenXml.OnOffValue.ToBoolean(tableLook.FirstRow);
            }
            
            if ((tableLook.LastRow != null))
            {
                docxTblLook.lastRow = DocumentFormat.OpenXml.OnOffValue.ToBoolean(tableLook.LastRow);
            }
            
            if ((tableLook.FirstColumn != null))
            {
                docxTblLook.firstColumn = DocumentFormat.OpenXml.OnOffValue.ToBoolean(tableLook.FirstColumn);
            }
            
            if ((tableLook.LastColumn != null))
            {
                docxTblLook.lastColumn = DocumentFormat.OpenXml.OnOffValue.ToBoolean(tableLook.LastColumn);
            }
            
            if ((tableLook.NoVerticalBand != null))
            {
                // noVBand and noHBand are not reset on this path, so when their attributes are
                // absent they keep any earlier value.
                docxTblLook.noVBand = DocumentFormat.OpenXml.OnOffValue.ToBoolean(tableLook.NoVerticalBand);
            }
            
            if ((tableLook.NoHorizontalBand != null))
            {
                docxTblLook.noHBand = DocumentFormat.OpenXml.OnOffValue.ToBoolean(tableLook.NoHorizontalBand);
            }
        }
        
        return 1;
    }
    
    /// <summary>
    /// Applies the document's default table style to docxTblPr, but only when no TableStyle element
    /// appears among element and its following siblings. The default is found by scanning the
    /// linked list that starts at docxInfo.docxStyles.first and follows next. The chosen style's
    /// tblPrElement is then handed to ParseTablePr. The result is 1 whether or not a style was
    /// applied.
    /// </summary>
    internal static int ApplyDefaultTableStyle(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxTblPr docxTblPr)
    {
        // cont stays true while no TableStyle has been seen, so after the loop it also means that
        // no style reference was found.
        bool cont = true;
        DocXFilter.DocxStyle style;
        DocXFilter.DocxStyle defaultStyle = null;
        // Check if table has style
        DocumentFormat.OpenXml.OpenXmlElement temp = element;
        // Only element and the siblings after it are checked. A TableStyle placed before element
        // would not stop the default from being applied.
        while (cont && temp != null)
        {
            if (((temp as DocumentFormat.OpenXml.Wordprocessing.TableStyle) != null))
            {
                cont = false;
            }
            
            temp = temp.NextSibling();
        }
        
        // A TableStyle sibling means the table names a style of its own, so the default is left
        // alone and docxTblPr is not touched.
        if (cont == false)
        {
            return 1;
        }
        
        // Get default style
        if ((docxInfo.docxStyles.first != null))
        {
            style = docxInfo.docxStyles.first;
            // The loop does not stop at the first match. If several table styles are flagged
            // default, the last one in the list is used.
            do
            {
                // The style must be both of Table type and flagged default. A default paragraph or
                // character style is never chosen here.
                if ((style.styleType == DocumentFormat.OpenXml.Wordprocessing.StyleValues.Table 
                            && style.defaultStyle == true))
                {
                    defaultStyle = style;
                }
                
                style = style.next;
            }
            while ((style != null));
        }
        
        if ((defaultStyle != null))
        {
            // This runs only when a default table style exists. With none, docxTblPr keeps
            // whatever the caller had already filled in.
            Module1.ParseTablePr(docxInfo, defaultStyle.tblPrElement, docxTblPr, 1);
        }
        
        return 1;
    }
}
