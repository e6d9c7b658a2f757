/*
 * Reads the numbering part into arrays of abstract numberings and numbering instances, and
 * supplies handlers that turn single paragraph-property elements into DocxPrgPr fields.
 * ProcessNumberingDefinitionsPart builds docxAbstractNumList first and shares level arrays along
 * numbering style links. It then builds docxNumList, each instance pointing at its abstract
 * numbering and carrying its level overrides. GetNumberingLevels looks an instance up by numId and
 * applies its start overrides once; the curNum counters live in those level arrays until the part
 * is processed again. Every int-returning method here returns 1, except that lookup, which returns
 * 0 on failure.
 */
using DocXFilter;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using System.IO.Compression;
using System.Data.Odbc;
using System.Security.Permissions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Resources;

    partial class Module1
    {        

       
        
        #region Pages  documentPage scope -------------------------------

       

        #region Numbering  documentPage scope -------------------------------

        /// <summary>
        /// Rebuilds both numbering arrays from scratch on each call; this is how Restart puts list
        /// counters back to their start values. numPart is stored even when null. Without a
        /// numbering part nothing else changes, so docxNumList keeps what it held, which is null
        /// before the first build.
        /// </summary>
        [System.CLSCompliant(false)]       
        internal static int ProcessNumberingDefinitionsPart(DocXFilter.DocxInfo docxInfo)
        {
            int abstractNumbering;
            int sLkIndex;
            int i, j;
            DocumentFormat.OpenXml.Wordprocessing.AbstractNum abstractNum;
            DocumentFormat.OpenXml.Wordprocessing.Level Level;
            DocumentFormat.OpenXml.Wordprocessing.NumberingInstance numbering;
            DocXFilter.DocxAbstractNumbering docxAbsNum;
            if ((docxInfo.numPart = docxInfo.docPart.NumberingDefinitionsPart) != null)
            {
                List<DocumentFormat.OpenXml.Wordprocessing.AbstractNum> abstractNumberingList;
                List<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance> numberingList;
                List<DocumentFormat.OpenXml.Wordprocessing.Level> levelsList;
                /* --- ABSTRACT NUMBERING --- */  
                abstractNumberingList = (new List<DocumentFormat.OpenXml.Wordprocessing.AbstractNum>(docxInfo.numPart.Numbering.Descendants<DocumentFormat.OpenXml.Wordprocessing.AbstractNum>()));
                // sLkIndex first serves as a flag that some abstract numbering has a numStyleLink;
                // further down it holds the numId that link resolves to.
                sLkIndex = 0;
                docxInfo.docxAbstractNumList = new DocXFilter.DocxAbstractNumbering[abstractNumberingList.Count];
                for (abstractNumbering = 0; abstractNumbering < abstractNumberingList.Count; abstractNumbering++)
                {
                    abstractNum = abstractNumberingList[abstractNumbering];
                    docxInfo.docxAbstractNumList[abstractNumbering] = new DocXFilter.DocxAbstractNumbering();

                    // A linked abstract numbering records the style it points to. Its levels are
                    // resolved in the second pass below, once every abstract numbering's levels
                    // exist.
                    if (abstractNum.NumberingStyleLink != null && abstractNum.NumberingStyleLink.Val != null)
                    {
                        docxInfo.docxAbstractNumList[abstractNumbering].numStyleLink = abstractNum.NumberingStyleLink.Val.Value;
                        sLkIndex = 1;
                    }
                    // A singleLevel list gets one level slot; any other, including one with no
                    // multiLevelType, gets nine. For example, a singleLevel list whose only lvl
                    // has ilvl 2 keeps no Level, since index 2 is outside its one slot.
                    int numberOfLevels = (abstractNum.MultiLevelType?.Val?.Value != DocumentFormat.OpenXml.Wordprocessing.MultiLevelValues.SingleLevel) ? 9 : 1;
                    levelsList = (new List<DocumentFormat.OpenXml.Wordprocessing.Level>(abstractNum.Descendants<DocumentFormat.OpenXml.Wordprocessing.Level>()));
                    docxInfo.docxAbstractNumList[abstractNumbering].abstractNumId = abstractNum.AbstractNumberId.Value;
                    // An abstract numbering without lvl elements keeps levels null, which
                    // GetNumberingLevels reports as failure.
                    if (levelsList.Count > 0)
                    {
                        docxInfo.docxAbstractNumList[abstractNumbering].levels = new DocXFilter.DocxLevel[numberOfLevels];

                        for (i = 0; i < numberOfLevels; i++)
                        {
                            docxInfo.docxAbstractNumList[abstractNumbering].levels[i] = new DocXFilter.DocxLevel();
                        }
                        
                        
                        foreach (DocumentFormat.OpenXml.Wordprocessing.Level lvl in levelsList)
                        {
                            Level = lvl;
                            // A level without ilvl, or with an ilvl outside the slots (such as 9
                            // in a nine-level list), is skipped.
                            if (Level.LevelIndex == null || Level.LevelIndex.Value < 0 ||
                                Level.LevelIndex.Value >= docxInfo.docxAbstractNumList[abstractNumbering].levels.Length)
                            {
                                continue;
                            }
                            // The level's counter starts at its start value; a level without a
                            // start element keeps the DocxLevel default.
                            docxInfo.docxAbstractNumList[abstractNumbering].levels[Level.LevelIndex].lvl = Level;
                            if(Level.StartNumberingValue != null)
                                docxInfo.docxAbstractNumList[abstractNumbering].levels[Level.LevelIndex].curNum = Level.StartNumberingValue.Val.Value;
                        }
                    }
                }

                // Each abstract numbering that links to a numbering style gets a numId from that
                // style. The abstract numbering behind that numId lends its level array, which
                // becomes the same array object in both entries, so they share counters. Without a
                // matching instance, or an abstract numbering with levels, the linked entry keeps
                // its own levels.
                if (sLkIndex != 0)
                {
                    for (i = 0; i < docxInfo.docxAbstractNumList.Length; i++)
                    {
                        if (docxInfo.docxAbstractNumList[i].numStyleLink == null)
                        {
                            continue;
                        }
                        
                        sLkIndex = Module1.getNumberingIDFromNumStyleLink(docxInfo, docxInfo.docxAbstractNumList[i].numStyleLink);
                        
                        foreach (DocumentFormat.OpenXml.Wordprocessing.NumberingInstance numberingInstance in (new List<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance>(docxInfo.numPart.Numbering.Descendants<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance>())))
                        {
                            numbering = numberingInstance;
                            if (numbering.NumberID.Value == sLkIndex)
                            {
                                for (j = 0; j < docxInfo.docxAbstractNumList.Length; j++)
                                {
                                    docxAbsNum = docxInfo.docxAbstractNumList[j];
                                    if (docxAbsNum.abstractNumId == numbering.AbstractNumId.Val.Value && docxAbsNum.levels != null)
                                    {
                                        docxInfo.docxAbstractNumList[i].levels = docxAbsNum.levels;
                                    }
                                }
                            }
                        }
                    }
                }

                /* --- NUMBERING --- */
                numberingList = ( new List<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance>(docxInfo.numPart.Numbering.Descendants<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance>()));
                // One DocxNumbering per num element in document order; i indexes both.
                docxInfo.docxNumList = new DocXFilter.DocxNumbering[numberingList.Count];
                

                i = 0;
                foreach (DocumentFormat.OpenXml.Wordprocessing.NumberingInstance numberingInstance in (new List<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance>(docxInfo.numPart.Numbering.Descendants<DocumentFormat.OpenXml.Wordprocessing.NumberingInstance>())))
                {
                    numbering = numberingInstance;
                    docxInfo.docxNumList[i] = new DocXFilter.DocxNumbering();
                    docxInfo.docxNumList[i].numId = numbering.NumberID.Value;
                    // The instance's level overrides are read before its abstract numbering is
                    // linked.
                    GetNumberingInstance(docxInfo, numbering, docxInfo.docxNumList[i]);

                    // The abstract numbering is found by abstractNumId. An instance naming an id
                    // that is not present keeps abstractNum unset. The loop does not stop, so if
                    // ids repeat the last match wins.
                    for (j = 0; j < docxInfo.docxAbstractNumList.Length; j++)
                    {
                        docxAbsNum = docxInfo.docxAbstractNumList[j];
                        if (numbering.AbstractNumId.Val == docxAbsNum.abstractNumId)
                        {
                            docxInfo.docxNumList[i].abstractNum = docxAbsNum;
                            docxInfo.docxNumList[i].abstractNumId = docxInfo.docxAbstractNumList[j].abstractNumId;
                            docxInfo.docxNumList[i].numId = numbering.NumberID.Value;
                        }
                    }
                    i++;

                }
            }
            return 1;
        }



        //Set a level's value based on exising data
        [System.CLSCompliant(false)]       
        internal static void ApplyLevelOverrides(DocXFilter.DocxLevel[] levels, DocXFilter.DocxLevelOverride[] lvlOverride)
        {
            // Each start override is applied once. Example: an override for level 0 with start 5
            // sets curNum to 5 on the first lookup; being marked updated, it leaves later values
            // of that counter alone. Overrides with no start (0), or with an index outside the
            // levels array, are skipped.
            int i;

            for (i = 0; i < lvlOverride.Length; i++)
            {
                DocXFilter.DocxLevelOverride DocxLevelOverride = lvlOverride[i];
                if (DocxLevelOverride.updated != 0 || DocxLevelOverride.startOverride == 0)
                {
                    continue;
                }
                if (DocxLevelOverride.lvlIndex < 0 || DocxLevelOverride.lvlIndex >= levels.Length)
                {
                    continue;
                }
                levels[DocxLevelOverride.lvlIndex].curNum = DocxLevelOverride.startOverride;
                lvlOverride[i].updated = 1;

            }
        }

        //Get WmlLevel ptr from numId
        [System.CLSCompliant(false)]       
        internal static int GetNumberingLevels(DocXFilter.DocxInfo docxInfo, int numId, ref DocXFilter.DocxLevel[] levels)
        {
            // A linear search of docxNumList by numId. On success, levels refers to the abstract
            // numbering's own array, so changes to curNum through it persist, and the instance's
            // start overrides are applied to it first. When the numId is not listed, 0 is returned
            // and levels is left unchanged.
            int i;
            var docxNumList = docxInfo.docxNumList;

            for (i = 0; i < docxNumList.Length; i++)
            {
                DocXFilter.DocxNumbering docxNumbering = docxNumList[i];
                if (docxNumbering.numId == numId)
                {
                    DocXFilter.DocxLevel[] Levels;
                    DocXFilter.DocxNumbering numbering;
                    DocXFilter.DocxAbstractNumbering docxAbstractNumbering;
                    
                    docxAbstractNumbering = docxNumList[i].abstractNum;
                    // An instance whose abstract numbering has no levels fails here even though
                    // its numId matched; later entries with the same numId are not tried.
                    if (docxAbstractNumbering.levels != null)
                    {
                        Levels = docxAbstractNumbering.levels;
                        levels = Levels;
                        numbering = docxInfo.docxNumList[i];
                        if (numbering.lvlOverride != null)
                        {
                            ApplyLevelOverrides(Levels, numbering.lvlOverride);
                        }
                        return 1;
                    }
                    return 0;
                }
            }
            return 0;
        }

        //Initialize a "DocxNumbering" from a "NumberingInstance"
        [System.CLSCompliant(false)]       
        internal static int GetNumberingInstance(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.Wordprocessing.NumberingInstance numIns, DocXFilter.DocxNumbering num)
        {
            // Every lvlOverride under the num element gets an entry, including one without ilvl or
            // start. A start value of 0 is not stored, and ApplyLevelOverrides treats 0 as no
            // start override, so such an override never changes a counter.
            DocumentFormat.OpenXml.Wordprocessing.LevelOverride levelOverride;           
            int i;
            List<DocumentFormat.OpenXml.Wordprocessing.LevelOverride> levelOverrideList = new List<DocumentFormat.OpenXml.Wordprocessing.LevelOverride>(numIns.Descendants<DocumentFormat.OpenXml.Wordprocessing.LevelOverride>());
            num.lvlOverride = new DocXFilter.DocxLevelOverride[levelOverrideList.Count];
            for (i = 0; i < levelOverrideList.Count; i++)
            {
                levelOverride = levelOverrideList[i];
                num.lvlOverride[i] = new DocXFilter.DocxLevelOverride();
                if (levelOverride.LevelIndex != null)
                {
                    // An override without ilvl keeps the entry's default index.
                    num.lvlOverride[i].lvlIndex = (int)levelOverride.LevelIndex;
                }

                if (levelOverride.StartOverrideNumberingValue != null &&
                    (int)levelOverride.StartOverrideNumberingValue.Val != 0)
                {
                    num.lvlOverride[i].startOverride = (int)levelOverride.StartOverrideNumberingValue.Val;
                }
            }

            return 1;
        }


        //Initialize a "DocxLvl" from a "lvl"
        [System.CLSCompliant(false)]
        internal static int GetNumberingLevel(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.Wordprocessing.Level lvl, DocXFilter.DocxLvl docxLvl)
        {
            // Copies a level's definition into docxLvl by walking its children. Each value is read
            // through the level's property for that kind, which gives the first element of the
            // kind. The level's pPr is applied straight to docxInfo.docxPrgPr, the current
            // paragraph properties, so a caller reading levels outside a paragraph resets those
            // afterwards. The level's rPr is kept only as its first child element.
            DocumentFormat.OpenXml.OpenXmlElement element;
            element = lvl.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
            if (element != null)
            {
                do
                {
                    if (element is DocumentFormat.OpenXml.Wordprocessing.LevelText)
                    {
                        docxLvl.text = lvl.LevelText.Val.Value;
                    }
                    else if (element is DocumentFormat.OpenXml.Wordprocessing.NumberingFormat)
                    {
                        docxLvl.numFrm = lvl.NumberingFormat.Val.Value;
                    }
                    else if (element is DocumentFormat.OpenXml.Wordprocessing.StartNumberingValue)
                    {
                        docxLvl.start = lvl.StartNumberingValue.Val.Value;
                    }
                    else if (element is DocumentFormat.OpenXml.Wordprocessing.LevelSuffix)
                    {
                        docxLvl.suff = lvl.LevelSuffix.Val.Value;
                    }
                    else if (element is DocumentFormat.OpenXml.Wordprocessing.ParagraphStyleIdInLevel)
                    {
                        docxLvl.pStyle = lvl.ParagraphStyleIdInLevel.Val.Value;
                    }
                    else if (element is DocumentFormat.OpenXml.Wordprocessing.PreviousParagraphProperties)
                    {
                        DocumentFormat.OpenXml.OpenXmlElement element2;
                        element2 = ((DocumentFormat.OpenXml.Wordprocessing.PreviousParagraphProperties)element).GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                        PrgPropertiesProcess(docxInfo, element2, docxInfo.docxPrgPr, null, 0);
                    }
                    else if (element is DocumentFormat.OpenXml.Wordprocessing.NumberingSymbolRunProperties)
                    {
                        docxLvl.rPrElement = ((DocumentFormat.OpenXml.Wordprocessing.NumberingSymbolRunProperties)element).GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();

                    }
                    element = element.NextSibling();
                }
                while (element != null);
            }
            return 1;
        }
        #endregion Numbering  documentPage scope -------------------------------



        #region Paragraph  documentPage scope -------------------------------

        [System.CLSCompliant(false)]
        internal static int GetTabStop(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxTab docxTab)
        {
            // Fills docxTab from a tab element, writing only the attributes present. The position
            // goes through CIntFromExtantion and DXFromEU at the page DPI, the same conversion
            // GetIndentation uses for indents.
            DocumentFormat.OpenXml.Wordprocessing.TabStop Tab;
            Tab = (DocumentFormat.OpenXml.Wordprocessing.TabStop)element;

            if (Tab.Leader != null)
            {
                docxTab.tabLeader = Tab.Leader.Value;
            }
            if (Tab.Position != null)
            {
                docxTab.tabPos = DXFromEU(docxInfo.pageDPI, CIntFromExtantion(Tab.Position.InnerText));
            }
            if (Tab.Val != null)
            {
                docxTab.tabType = Tab.Val.Value;
            }
            return 1;
        }

        [System.CLSCompliant(false)]
        internal static int GetTabs(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPrgPr docxPrs)
        {
            // Merges the tab elements from ELEMENT onward, including its following siblings, into
            // the paragraph's tab list. The list is doubly linked and kept in ascending position,
            // with first, last and count. A clear tab removes an inherited tab at its position; a
            // clear tab with an empty list, or with no tab at that position, changes nothing.
            DocXFilter.DocxTab docxTab;
            DocXFilter.DocxTab tabListFirst, currentTab;
            if (element != null)
            {
                do
                {
                    
                    if (element is DocumentFormat.OpenXml.Wordprocessing.TabStop )
                    { 
                        docxTab = new DocXFilter.DocxTab();
                        GetTabStop(docxInfo, element, docxTab);

                        // Removal checks the first tab, then the last, then walks the list for an
                        // exact position match. The match is unlinked and the count lowered.
                        if (docxTab.tabType == DocumentFormat.OpenXml.Wordprocessing.TabStopValues.Clear && docxPrs.tabs.first != null)
                        {
                            tabListFirst = docxPrs.tabs.first;
                            currentTab = tabListFirst;
                            double td = docxTab.tabPos;
                            if (tabListFirst.tabPos == td)
                            {
                                // When the first tab matches, the head moves to its successor; if
                                // it was the only tab, last becomes null too.
                                docxPrs.tabs.first = tabListFirst.next;
                                if (docxPrs.tabs.first != null)
                                {
                                    docxPrs.tabs.first.prev = null;
                                }
                                else
                                {
                                    docxPrs.tabs.last = null;
                                }
                                --docxPrs.tabs.count;
                            }
                            else if (docxPrs.tabs.last != null && docxPrs.tabs.last.tabPos == td)
                            {
                                tabListFirst = docxPrs.tabs.last;
                                docxPrs.tabs.last = tabListFirst.prev;
                                docxPrs.tabs.last.next = null;
                                --docxPrs.tabs.count;
                            }
                            else if (currentTab != null)
                            {
                                do
                                {
                                    if (currentTab.tabPos == td)
                                    {
                                        DocXFilter.DocxTab nxt, prv;
                                        prv = currentTab.prev;
                                        nxt = currentTab.next;
                                        DocXFilter.DocxTab n;
                                        n = nxt;
                                        prv.next = nxt;
                                        n.prev = prv;
                                        --docxPrs.tabs.count;
                                        break;
                                    }
                                    currentTab = currentTab.next;
                                }
                                while (currentTab != null);
                            }


                        }
                        else if (docxTab.tabType != DocumentFormat.OpenXml.Wordprocessing.TabStopValues.Clear)
                        {
                            // Insert cases: an empty list takes the tab as its only entry, a
                            // position past the last tab appends, and one before the first
                            // prepends. Otherwise the walk below stops at the first tab not before
                            // the new position, and the new tab is linked in front of it. Example:
                            // with a list of 100 and 300, the walk moves from 100 to 300, and a
                            // new tab at 200 goes between them.
                            tabListFirst = docxPrs.tabs.first;
                            if (tabListFirst == null)
                            {
                                docxPrs.tabs.first = docxTab;
                                docxPrs.tabs.last = docxTab;
                            }
                            else
                            {
                                tabListFirst = docxPrs.tabs.last;
                                double dTabPos = docxTab.tabPos;
                                if (dTabPos > tabListFirst.tabPos)
                                {
                                    tabListFirst.next = docxTab;
                                    tabListFirst = docxPrs.tabs.last;

                                    DocXFilter.DocxTab previous = tabListFirst;
                                    docxPrs.tabs.last = tabListFirst.next;

                                    docxPrs.tabs.last.prev = previous;
                                }
                                else
                                {
                                    tabListFirst = docxPrs.tabs.first;
                                    if (dTabPos < tabListFirst.tabPos)
                                    {
                                        DocXFilter.DocxTab ft = tabListFirst;
                                        docxPrs.tabs.first = docxTab;
                                        docxPrs.tabs.first.next = ft;
                                        tabListFirst = docxPrs.tabs.first;
                                        tabListFirst.next.prev = tabListFirst;
                                    }
                                    else
                                    {
                                        currentTab = tabListFirst;
                                        if (currentTab.tabPos < dTabPos)
                                        {
                                            double dd = docxTab.tabPos;
                                            do
                                            {
                                                currentTab = currentTab.next;
                                            }
                                            while ((currentTab).tabPos < dd);

                                        }
                                        DocXFilter.DocxTab ct = currentTab.prev;
                                        docxTab.next = currentTab;
                                        docxTab.prev = ct;
                                        if (ct != null)
                                        {
                                            ct.next = docxTab;
                                        }
                                        else
                                        {
                                            docxPrs.tabs.first = docxTab;
                                        }
                                        if (currentTab != null)
                                        {
                                            currentTab.prev = docxTab;
                                        }
                                    }
                                }
                            }
                            // The count grows once for every non-clear tab, whichever insert case
                            // placed it.
                            ++docxPrs.tabs.count;
                        }
                    }

                    element = element.NextSibling();
                }
                while (element != null);
            }
            return 1;
        }

        //Get indentation properties from a "Indentation" element

        [System.CLSCompliant(false)]
        internal static int GetIndentation(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPrgPr docxPrs)
        {
            // Values are converted at the page DPI and truncated to int. indentType records which
            // first-line form applies: 2 for hanging, 1 for firstLine. When both attributes are
            // present, firstLine is read second and wins. Attributes not present leave the
            // inherited values, so a style's left indent survives a paragraph that sets only
            // firstLine.
            DocumentFormat.OpenXml.Wordprocessing.Indentation indentationElement;
            indentationElement = (DocumentFormat.OpenXml.Wordprocessing.Indentation)element;
            if (indentationElement.Hanging != null)
            {
                docxPrs.indentation.hanging = (int)DXFromEU(docxInfo.pageDPI, CIntFromExtantion(indentationElement.Hanging.Value));
                docxPrs.indentation.indentType = 2;

            }
            if (indentationElement.FirstLine != null)
            {
                docxPrs.indentation.firstLine = (int)DXFromEU(docxInfo.pageDPI, CIntFromExtantion(indentationElement.FirstLine.Value));
                docxPrs.indentation.indentType = 1;
            }
            if (indentationElement.Left != null)
            {
                docxPrs.indentation.left = (int)DXFromEU(docxInfo.pageDPI, CIntFromExtantion(indentationElement.Left.Value));
            }
            if (indentationElement.Right != null)
            {
                docxPrs.indentation.right = (int)DXFromEU(docxInfo.pageDPI, CIntFromExtantion(indentationElement.Right.Value));
            }
            return 1;
        }

        //Get contextual spacing        

        [System.CLSCompliant(false)]
        internal static int GetContextualSpacing(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPrgPr docxPrs)
        {
            DocumentFormat.OpenXml.Wordprocessing.ContextualSpacing contextualSpacingElement;
            contextualSpacingElement = (DocumentFormat.OpenXml.Wordprocessing.ContextualSpacing)element;
            // The element alone switches contextual spacing on; a val attribute sets it on or off
            // explicitly.
            if (contextualSpacingElement.Val != null)
            {
                docxPrs.contextualSpacing = DocumentFormat.OpenXml.OnOffValue.ToBoolean(contextualSpacingElement.Val);
            }
            else
            {
                docxPrs.contextualSpacing = true;
            }

            return 1;
        }

      
        [System.CLSCompliant(false)]
        internal static int ProcessPageBreakBefore(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPrgPr docxPrs)
        {
            DocumentFormat.OpenXml.Wordprocessing.PageBreakBefore pgbreakbefore;
            pgbreakbefore = (DocumentFormat.OpenXml.Wordprocessing.PageBreakBefore)element;

            int n;
            bool flag;
            // With no val attribute, the element means a break.
            if (pgbreakbefore.Val != null)
            {
                flag = DocumentFormat.OpenXml.OnOffValue.ToBoolean(pgbreakbefore.Val);
            }
            else
                flag = true;
            // parentElementsCount is the index of the body element being laid out, so no break is
            // made before element 0, which already begins a page.
            n = docxInfo.parentElementsCount;

            if (n != 0 && flag)
            {
                // During pagination, the current page is closed at the previous body element with
                // child and line -1, and the next page opens at this element's start with the
                // current section. Example: a break before element 7 on page 2 ends page 2 at
                // element 6 and starts page 3 at element 7.
                if (docxInfo.flags.isInfo)
                {
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.parent = n - 1;
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.child = -1;
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.prgLineNum = -1;
                    docxInfo.curPageNum = ++docxInfo.curPageNum;
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].first.parent = docxInfo.parentElementsCount;
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].first.child = 0;
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].first.prgLineNum = 0;
                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].sectPr = docxInfo.curSectPr;
                    SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
                }

                // While loading or collecting objects, only a render pass moves to a new page; the
                // page records are left alone.
                if (docxInfo.flags.isLoad || docxInfo.flags.getDocxObjects)
                {
                    if (docxInfo.flags.isRender)
                        SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
                }
            }
            return 1;
        }

        [System.CLSCompliant(false)]
        internal static int IgnoreUnknownProperty(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element)
        {
            // Accepts any element and reads nothing, returning 1 like the handlers that do read.
            return 1;
        }

        //Initialize conditional formatting style of a table element
        [System.CLSCompliant(false)]     
        internal static int GetConditionalFormatStyle(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxConditionalFormatStyle docxCnfStyle)
        {
            DocumentFormat.OpenXml.Wordprocessing.ConditionalFormatStyle condFormatStyle;
            condFormatStyle = (DocumentFormat.OpenXml.Wordprocessing.ConditionalFormatStyle)element;
            
            // With val, the string holds twelve digits in a fixed order: first row, last row,
            // first column, last column, odd and even vertical band, odd and even horizontal band,
            // then the NW, NE, SW and SE corner cells. Any character other than '0' sets its flag,
            // and every flag is written, false past the string's end. For example, "100000000100"
            // sets firstRow and neCell.
            if (condFormatStyle.Val != null)
            {
                char[] cnfBits = condFormatStyle.Val.Value.ToLower().ToCharArray();
                docxCnfStyle.firstRow = (cnfBits.Length > 0 && cnfBits[0] != '0');
                docxCnfStyle.lastRow = (cnfBits.Length > 1 && cnfBits[1] != '0');
                docxCnfStyle.firstCol = (cnfBits.Length > 2 && cnfBits[2] != '0');
                docxCnfStyle.lastCol = (cnfBits.Length > 3 && cnfBits[3] != '0');
                docxCnfStyle.band1Vert = (cnfBits.Length > 4 && cnfBits[4] != '0');
                docxCnfStyle.band2Vert = (cnfBits.Length > 5 && cnfBits[5] != '0');
                docxCnfStyle.band1Horz = (cnfBits.Length > 6 && cnfBits[6] != '0');
                docxCnfStyle.band2Horz = (cnfBits.Length > 7 && cnfBits[7] != '0');
                docxCnfStyle.nwCell = (cnfBits.Length > 8 && cnfBits[8] != '0');
                docxCnfStyle.neCell = (cnfBits.Length > 9 && cnfBits[9] != '0');
                docxCnfStyle.swCell = (cnfBits.Length > 10 && cnfBits[10] != '0');
                docxCnfStyle.seCell = (cnfBits.Length > 11 && cnfBits[11] != '0');
            }
            else
            {
                

                // Without val, the separate on/off attributes are read. Only those present are
                // written, so the others keep their earlier values.
                if (condFormatStyle.FirstRow != null)
                {
                    docxCnfStyle.firstRow = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.FirstRow.Value);
                }
                if (condFormatStyle.LastRow != null)
                {
                    docxCnfStyle.lastRow = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.LastRow.Value);
                }
                if (condFormatStyle.FirstColumn != null)
                {
                    docxCnfStyle.firstCol = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.FirstColumn.Value);
                }
                if (condFormatStyle.LastColumn != null)
                {
                    docxCnfStyle.lastCol = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.LastColumn.Value);
                }
                if (condFormatStyle.OddVerticalBand != null)
                {
                    docxCnfStyle.band1Vert = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.OddVerticalBand.Value);
                }
                if (condFormatStyle.EvenVerticalBand != null)
                {
                    docxCnfStyle.band2Vert = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.EvenVerticalBand.Value);
                }
                if (condFormatStyle.OddHorizontalBand != null)
                {
                    docxCnfStyle.band1Horz = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.OddHorizontalBand.Value);
                }
                if (condFormatStyle.EvenHorizontalBand != null)
                {
                    docxCnfStyle.band2Horz = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.EvenHorizontalBand.Value);
                }
                if (condFormatStyle.FirstRowFirstColumn != null)
                {
                    docxCnfStyle.nwCell = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.FirstRowFirstColumn.Value);
                }
                if (condFormatStyle.FirstRowLastColumn != null)
                {
                    docxCnfStyle.neCell = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.FirstRowLastColumn.Value);
                }
                if (condFormatStyle.LastRowFirstColumn != null)
                {
                    docxCnfStyle.swCell = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.LastRowFirstColumn.Value);
                }
                if (condFormatStyle.LastRowLastColumn != null)
                {
                    docxCnfStyle.seCell = DocumentFormat.OpenXml.OnOffValue.ToBoolean((DocumentFormat.OpenXml.OnOffValue)condFormatStyle.LastRowLastColumn.Value);
                }

            }
            return 1;
        }

        //Get border properties from a "Border" element(use for run borders)
        [System.CLSCompliant(false)]
        internal static int GetRunBorder(DocumentFormat.OpenXml.Wordprocessing.Border bdr, DocXFilter.DocxPrBorder RunBorder)
        {
            

            // haveBorder is set as soon as a border element exists, even one with no attributes.
            // The colour comes from the hex value through LongFromHtml with 0 as the fallback.
            // Space and size are stored as their integer values without conversion.
            RunBorder.haveBorder = 1;
            if (bdr.Color != null)
            {
                RunBorder.color = LongFromHtml(bdr.Color.Value, 0);
            }
            if (bdr.Val != null)
            {
                RunBorder.type = bdr.Val;
            }
            if (bdr.Space != null)
            {
                RunBorder.space = (int)bdr.Space.Value;
            }
            if (bdr.Size != null)
            {
                RunBorder.width = (int)bdr.Size.Value;
            }
            return 1;
        }

        //Get border properties from a "Border" element(use for paragraph borders)
        [System.CLSCompliant(false)]
        internal static int GetParagraphBorder(DocumentFormat.OpenXml.Wordprocessing.BorderType borderType, DocXFilter.DocxPrBorder PrBorder)
        {            
            // Works like the run border, plus the frame and shadow switches. Each attribute is
            // written only when present, so a side set earlier keeps its other values.
            PrBorder.haveBorder = 1;
            if (borderType.Color != null)
            {
                PrBorder.color = LongFromHtml(borderType.Color.Value, 0);
            }
            if (borderType.Val != null)
            {
                PrBorder.type = (DocumentFormat.OpenXml.Wordprocessing.BorderValues)borderType.Val;
            }

            if (borderType.Frame != null)
            {
                PrBorder.isFrame = DocumentFormat.OpenXml.OnOffValue.ToBoolean(borderType.Frame.Value);
            }
            if (borderType.Shadow != null)
            {
                PrBorder.isShadow = DocumentFormat.OpenXml.OnOffValue.ToBoolean(borderType.Shadow.Value);
            }
            if (borderType.Space != null)
            {
                PrBorder.space = (int)borderType.Space.Value;
            }
            if (borderType.Size != null)
            {
                PrBorder.width = (int)borderType.Size.Value;
            }

            return 1;
        }

        //Get paragraph bordering from a "paragraph_border" element

        [System.CLSCompliant(false)]
        internal static int GetParagraphBorders(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPrBorders prgBorders)
        {
            DocumentFormat.OpenXml.Wordprocessing.ParagraphBorders pBorders;
            pBorders = (DocumentFormat.OpenXml.Wordprocessing.ParagraphBorders)element;

            // Only the sides present in pBdr are touched; the others keep what the style or
            // defaults gave them.
            if (pBorders.TopBorder != null)
            {
                GetParagraphBorder(pBorders.TopBorder, prgBorders.top);
            }
            if (pBorders.LeftBorder != null)
            {
                GetParagraphBorder(pBorders.LeftBorder, prgBorders.left);
            }
            if (pBorders.RightBorder != null)
            {
                GetParagraphBorder(pBorders.RightBorder, prgBorders.right);
            }
            if (pBorders.BottomBorder != null)
            {
                GetParagraphBorder(pBorders.BottomBorder, prgBorders.bottom);
            }
            return 1;
        }
        #endregion Paragraph  documentPage scope -------------------------------


        #endregion Pages scope -------------------------------
    }
