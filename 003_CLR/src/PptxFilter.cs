// The PPTX filter's start, the class the host calls: opens one slide of a presentation on the filter's own temp copy,
// fills the Pptx state the helpers read, walks the slide's shape tree running each helper where it applies, and
// hands back what they computed, one line each.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

/// <summary>
/// Results collects one line per step, in the order the steps run: package checks, slide,
/// placeholders, theme, parts, shapes and texts. Error is set only on the -1 and -2 returns.
/// Neither is cleared by LoadSlide, so a second call on the same object appends to the first call's
/// lines.
/// </summary>
public class PptxFilter
{
    /// <summary>What the jobs computed, one line each.</summary>
    public List<string> Results = new List<string>();

    /// <summary>Why LoadSlide failed (it returned non-zero), else null.</summary>
    public string Error;

    /// <summary>Slide nSlide (1-based) of the presentation at uDpi: 0, or -1 not a presentation, -2 no such slide.</summary>
    public unsafe int LoadSlide(string FileName, int nSlide, uint uDpi)
    {
        // A fresh Pptx per call carries everything the helpers read: the options, the open
        // document, the slide and the current part. uPageNumber keeps the 1-based number as given,
        // and both axes use the same resolution.
        Pptx Pptx = new Pptx();
        Pptx.Options.bEnabled = 1;
        Pptx.Options.uPageNumber = (uint)nSlide;
        Pptx.Options.uXResolution = uDpi;
        Pptx.Options.uYResolution = uDpi;

        // The filter works on its own temp copy: FixSdkOpenProb may rewrite that one, never the user's file.
        char* szTempPath = stackalloc char[261];
        char* szTempFile = stackalloc char[261];
        // Both buffers hold 261 chars, and the same 261 bounds what GetTempPathW writes into the
        // folder buffer.
        Module1.GetTempPathW(261, szTempPath);
        // With uUnique 0, GetTempFileNameW picks an unused name from the "ppx" prefix and creates
        // an empty file of that name, such as <temp>\ppx1A2.tmp, which is the form CheckIfTempFile
        // accepts.
        fixed (char* pszPrefix = Module1.TempFilePrefix)
            Module1.GetTempFileNameW(szTempPath, pszPrefix, 0, szTempFile);
        // The path ends at the first NUL that GetTempFileNameW wrote into the buffer.
        string TempFile = new string(szTempFile);
        // From here on, the finally block runs on every return and exception, so the temp copy is
        // removed even when the copy or the open fails.
        try
        {
            // Overwrite must be true because GetTempFileNameW has already created the empty file
            // under this name.
            System.IO.File.Copy(FileName, TempFile, true);
            // OpenPackage returns 0 both when a package check fails and when the main part is not
            // a presentation, and both cases become -1.
            if (OpenPackage(Pptx, FileName, TempFile) == 0)
            {
                Error = FileName + ": not a PowerPoint presentation";
                return -1;
            }
            // Slides come in the order of the p:sldId entries in p:sldIdLst, each resolved through
            // its relationship id, so nSlide 2 means the second listed slide whatever its part
            // name.
            List<SlidePart> Slides = Pptx.PptxDoc.PresentationPart.Presentation.SlideIdList.Elements<P.SlideId>()
                .Select(Id => (SlidePart)Pptx.PptxDoc.PresentationPart.GetPartById(Id.RelationshipId)).ToList();
            // nTotalPages is set before the range check because OpenSlide prints it in the slide
            // line.
            Pptx.nTotalPages = Slides.Count;
            // With 3 slides, nSlide 0 or 4 returns -2, and the Error text reports the count of 3.
            if (nSlide < 1 || nSlide > Slides.Count)
            {
                Error = FileName + ": no slide " + nSlide + " (the presentation has " + Slides.Count + ")";
                return -2;
            }
            // The order matters: OpenSlide fills the slide part, master, size and placeholders,
            // which RunJobs and the helpers then read.
            OpenSlide(Pptx, Slides[nSlide - 1]);
            RunJobs(Pptx);
            return 0;
        }
        finally
        {
            // PptxDoc stays null when OpenPackage returns before the open. When it is set, it is
            // closed first so the file is no longer held when DeleteFileW removes it.
            if (Pptx.PptxDoc != null)
                Pptx.PptxDoc.Close();
            fixed (char* pszTemp = TempFile)
                Module1.DeleteFileW(pszTemp);
        }
    }

    // Check the package, repair the temp copy, open it.
    unsafe int OpenPackage(Pptx Pptx, string FileName, string TempFile)
    {
        // Both paths are pinned for the native calls. Only the temp copy is checked and repaired,
        // while the user's path goes only to CheckIfTempFile, for the report.
        fixed (char* pszTemp = TempFile, pszFile = FileName)
        {
            // bIsPptx is only reported and does not decide anything.
            int bIsPptx = Module1.IsPptxFile(pszTemp);
            int bPackage;
            // An exception from the package check counts as a failed check, so a broken file gives
            // -1 instead of an exception out of LoadSlide.
            try { bPackage = Module1.CheckPpxPackages(pszTemp); }
            catch (System.Exception) { bPackage = 0; }
            if (bPackage == 0)
                return 0;
            // The repair runs only after the package check passes, and its result is logged before
            // a 0 ends the open, so Results shows which step failed.
            int bFixed = Module1.FixSdkOpenProb(pszTemp);
            Results.Add("package IsPptxFile=" + bIsPptx + " CheckPpxPackages=" + bPackage + " FixSdkOpenProb=" + bFixed
                + " CheckIfTempFile(copy)=" + Module1.CheckIfTempFile(pszTemp) + " CheckIfTempFile(file)=" + Module1.CheckIfTempFile(pszFile));
            if (bFixed == 0)
                return 0;
        }
        // The document is opened read-only, after any rewriting of the temp copy.
        Pptx.PptxDoc = PresentationDocument.Open(TempFile, false);
        // The SDK opens any Office package so; its main part tells a workbook or a document from a presentation.
        if (!Pptx.PptxDoc.PresentationPart.ContentType.Contains("presentation"))
            return 0;
        // This counts parts directly related to the presentation part whose URI contains
        // printerSettings; the count is only reported.
        Results.Add("package printerSettings=" + Pptx.PptxDoc.PresentationPart.Parts.Count(Part => Part.OpenXmlPart.Uri.OriginalString.Contains("printerSettings")));
        return 1;
    }

    // The slide's parts, size, background colour and the layout's placeholders.
    void OpenSlide(Pptx Pptx, SlidePart Slide)
    {
        // The master is reached through the slide's own layout, so it is the master this slide
        // uses.
        Pptx.MyPptxSlide.PptxSlidePart = Slide;
        Pptx.MyPptxSlide.PptxSlideMasterPart = Slide.SlideLayoutPart.SlideMasterPart;
        P.SlideSize Size = Pptx.PptxDoc.PresentationPart.Presentation.SlideSize;
        // Slide sizes are in EMU, at 914400 per inch. For example, 12192000 by 6858000 at 96 dpi
        // gives 1280 by 720. The long cast keeps Cx times a high dpi, such as 600, from
        // overflowing an int.
        Pptx.MyPptxSlide.nWidth = (int)((long)Size.Cx.Value * Pptx.Options.uXResolution / 914400);
        Pptx.MyPptxSlide.nHeight = (int)((long)Size.Cy.Value * Pptx.Options.uYResolution / 914400);
        Pptx.Options.dPageWidth = Pptx.MyPptxSlide.nWidth;
        Pptx.Options.dPageHeight = Pptx.MyPptxSlide.nHeight;

        // The default is white as a COLORREF. It stays when no p:bg is found or its fill is
        // neither solid nor a style reference. It is set before any parsing because
        // ParseSchemeColor returns clBackColor for slots it does not map.
        Pptx.MyPptxSlide.clBackColor = 0xFFFFFF;
        // The first of slide, layout and master that has a p:bg wins, even when its fill is one
        // that the next lines do not read.
        P.Background Bg = Slide.Slide.CommonSlideData.Background ?? Slide.SlideLayoutPart.SlideLayout.CommonSlideData.Background
            ?? Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.CommonSlideData.Background;
        if (Bg != null && Bg.BackgroundProperties != null && Bg.BackgroundProperties.GetFirstChild<A.SolidFill>() != null)
            Pptx.MyPptxSlide.clBackColor = Module1.ParseFillColor(Pptx, Bg.BackgroundProperties.GetFirstChild<A.SolidFill>());
        else if (Bg != null && Bg.BackgroundStyleReference != null)
            Pptx.MyPptxSlide.clBackColor = Module1.ParseFillColor(Pptx, Bg.BackgroundStyleReference);
        Results.Add("slide " + Pptx.Options.uPageNumber + " of " + Pptx.nTotalPages + " size=" + Pptx.MyPptxSlide.nWidth + "x" + Pptx.MyPptxSlide.nHeight
            + " dpi=" + Pptx.Options.uXResolution + " background=" + Hex(Pptx.MyPptxSlide.clBackColor));

        // Only the layout's p:sp elements are read here. A shape without p:ph sets
        // bHasLayoutShapes instead of producing a placeholder.
        MyPlaceholders Phs = Pptx.MyPptxSlide.Placeholders;
        foreach (P.Shape Shape in Slide.SlideLayoutPart.SlideLayout.CommonSlideData.ShapeTree.Elements<P.Shape>())
        {
            P.PlaceholderShape Ph = Shape.NonVisualShapeProperties.ApplicationNonVisualDrawingProperties.PlaceholderShape;
            if (Ph == null)
            {
                Pptx.bHasLayoutShapes = 1;
                continue;
            }
            MyPlaceholder MyPh = new MyPlaceholder();
            // A p:ph without a type counts as body, so <p:ph idx="1"/> goes to PhBody. Types
            // without their own case, such as a slide number, are added to phOthers as new
            // entries.
            switch (Ph.Type == null ? P.PlaceholderValues.Body : Ph.Type.Value)
            {
                case P.PlaceholderValues.Title: MyPh = Phs.PhTitle; break;
                case P.PlaceholderValues.Body: MyPh = Phs.PhBody; break;
                case P.PlaceholderValues.CenteredTitle: MyPh = Phs.PhCenterTitle; break;
                case P.PlaceholderValues.SubTitle: MyPh = Phs.PhSubTitle; break;
                case P.PlaceholderValues.DateAndTime: MyPh = Phs.PhDateTime; break;
                case P.PlaceholderValues.Header: MyPh = Phs.phHeader; break;
                case P.PlaceholderValues.Footer: MyPh = Phs.PhFooter; break;
                default: Phs.phOthers.Add(MyPh); break;
            }
            MyPh.LayoutShape = Shape;
            MyPh.Placeholder = Ph;
            A.Transform2D Xfrm = Shape.ShapeProperties != null ? Shape.ShapeProperties.Transform2D : null;
            // A layout placeholder without its own a:off and a:ext keeps bSizeFound and the
            // rectangle as MyPlaceholder starts them.
            if (Xfrm != null && Xfrm.Offset != null && Xfrm.Extents != null)
            {
                MyPh.bSizeFound = 1;
                // This is the same EMU-to-pixel scale kept in doubles, so 838200 EMU at 96 dpi
                // gives 88.
                MyPh.Left = Xfrm.Offset.X * (double)Pptx.Options.uXResolution / 914400d;
                MyPh.Top = Xfrm.Offset.Y * (double)Pptx.Options.uYResolution / 914400d;
                MyPh.Width = Xfrm.Extents.Cx * (double)Pptx.Options.uXResolution / 914400d;
                MyPh.Height = Xfrm.Extents.Cy * (double)Pptx.Options.uYResolution / 914400d;
            }
            // Ph.Type.InnerText is the XML token, for example ctrTitle, and an untyped placeholder
            // prints as body.
            Results.Add("layout placeholder " + (Ph.Type == null ? "body" : Ph.Type.InnerText) + " found=" + MyPh.bSizeFound
                + " rect=" + Num(MyPh.Left) + "," + Num(MyPh.Top) + "," + Num(MyPh.Width) + "," + Num(MyPh.Height));
        }
    }

    /// <summary>
    /// The steps run in this order: theme colours, per-part counts, the recursive walk of the
    /// slide's shapes, then the run texts.
    /// </summary>
    void RunJobs(Pptx Pptx)
    {
        // The theme's colours.
        A.ColorScheme Scheme = Pptx.MyPptxSlide.PptxSlideMasterPart.ThemePart.Theme.ThemeElements.ColorScheme;
        // This covers each Color2Type child of a:clrScheme, from dk1 to folHlink. Its FirstChild
        // names the colour form, such as srgbClr or sysClr.
        foreach (A.Color2Type Clr2 in Scheme.Elements<A.Color2Type>())
            Results.Add("theme " + Clr2.LocalName + " " + Clr2.FirstChild.LocalName + " color=" + Hex(Module1.ParsePptxColor2(Pptx, Clr2)));

        // The master's and the layout's shape trees, then the slide's, each as the current part.
        foreach (_PPTXCURRENTPART Part in new[] { _PPTXCURRENTPART.IS_MASTER, _PPTXCURRENTPART.IS_LAYOUT, _PPTXCURRENTPART.slide })
        {
            // GetCurrentPart is called just after CurrentPart is set. The loop leaves CurrentPart
            // at slide, which the walk and FixSpaceRuns then run under.
            Pptx.CurrentPart = Part;
            OpenXmlPart CurrentPart = Module1.GetCurrentPart(Pptx);
            OpenXmlElement Tree = CurrentPart.RootElement.GetFirstChild<P.CommonSlideData>().ShapeTree;
            // The counts cover only direct children of spTree, not shapes nested inside groups.
            Results.Add("part " + Part + " " + CurrentPart.Uri + " shapes=" + Tree.Elements().Count(IsShapeOrConnection) + " groups="
                + Tree.Elements<P.GroupShape>().Count() + " pictures=" + Tree.Elements<P.Picture>().Count() + " frames=" + Tree.Elements<P.GraphicFrame>().Count());
        }
        // Only the slide's own tree is walked, while the master and layout trees are only counted.
        WalkShapeTree(Pptx, Pptx.MyPptxSlide.PptxSlidePart.Slide.CommonSlideData.ShapeTree);

        // The slide's run texts, spaces kept.
        Module1.FixSpaceRuns(Pptx, Module1.GetCurrentPart(Pptx));
        // Each entry left in AllRunTexts after FixSpaceRuns becomes one quoted line.
        foreach (string Text in Pptx.AllRunTexts)
            Results.Add("text \"" + Text + "\"");
    }

    /// <summary>
    /// The element type is required by the native signature and then thrown away, so the method can
    /// serve as a Count predicate.
    /// </summary>
    static unsafe bool IsShapeOrConnection(OpenXmlElement Element)
    {
        _PPTX_ELEMENT_TYPE Type;
        return Module1.IsShapeOrConncetionShape(Element, &Type) != 0;
    }

    unsafe void WalkShapeTree(Pptx Pptx, OpenXmlElement Tree)
    {
        // Only direct children are visited here, and groups recurse through the branch below.
        foreach (OpenXmlElement Element in Tree.Elements())
        {
            _PPTX_ELEMENT_TYPE Type;
            if (Module1.IsShapeOrConncetionShape(Element, &Type) != 0)
            {
                // Only p:sp gets shape jobs; a connection shape is listed with its type and
                // nothing more.
                Results.Add("shape \"" + Name(Element) + "\" " + Type);
                if (Element is P.Shape Shape)
                    RunShapeJobs(Pptx, Shape);
            }
            else if (Element is P.GroupShape)
            {
                // The group's place and its children's coordinate space.
                int bFound = Module1.GetGrpDimensions(Pptx, Element, Pptx.GrpSpDimensions, Pptx.GrpSpChDimensions, 0);
                Results.Add("group \"" + Name(Element) + "\" found=" + bFound + " rect=" + Rect(Pptx.GrpSpDimensions) + " child=" + Rect(Pptx.GrpSpChDimensions));
                // bIsGroupShape is 1 while the group's children are walked and is set back to 0
                // after the walk.
                Pptx.bIsGroupShape = 1;
                WalkShapeTree(Pptx, Element);
                Pptx.bIsGroupShape = 0;
            }
            else if (Element is P.GraphicFrame Frame && Frame.Graphic != null && Frame.Graphic.GraphicData.GetFirstChild<A.Table>() != null)
                RunTableJobs(Pptx, Frame.Graphic.GraphicData.GetFirstChild<A.Table>());
            else if (Element is P.Picture Picture)
                RunPictureJobs(Pptx, Picture);
        }
    }

    unsafe void RunShapeJobs(Pptx Pptx, P.Shape Shape)
    {
        // The shape's fill colour and alpha.
        A.SolidFill Fill = Shape.ShapeProperties != null ? Shape.ShapeProperties.GetFirstChild<A.SolidFill>() : null;
        // FirstChild is the colour element. Alpha starts fully opaque at 255, and
        // UpdateColorValues may change both Rgb and Alpha through the pointers.
        if (Fill != null && Fill.FirstChild != null)
        {
            uint Rgb = Module1.ParseFillColor(Pptx, Fill);
            byte Alpha = 255;
            Module1.UpdateColorValues(Fill.FirstChild, &Rgb, &Alpha);
            Results.Add("fill " + Fill.FirstChild.LocalName + " color=" + Hex(Rgb) + " alpha=" + Alpha);
        }

        // The guides of the preset geometry; an arc's angles on its ellipse.
        A.PresetGeometry Geom = Shape.ShapeProperties != null ? Shape.ShapeProperties.GetFirstChild<A.PresetGeometry>() : null;
        if (Geom != null && Geom.AdjustValueList != null)
        {
            // The zero-filled 8-byte native shape is passed to each formula evaluation.
            _MYSHAPE MyShape = new _MYSHAPE();
            A.Transform2D Xfrm = Shape.ShapeProperties.Transform2D;
            foreach (A.ShapeGuide Guide in Geom.AdjustValueList.Elements<A.ShapeGuide>())
            {
                int Value = Module1.GetFormulaValue(Pptx, &MyShape, Guide.Formula);
                string Line = "guide " + Guide.Name + " \"" + Guide.Formula + "\" value=" + Value;
                // Arc guides hold angles in 60000ths of a degree, so "val 16200000" is 270
                // degrees. A value of -1 is not converted, and the ellipse is given by the half
                // extents.
                if (Geom.Preset.Value == A.ShapeTypeValues.Arc && Value != -1 && Xfrm != null)
                    Line += " arc angle=" + Num(Value / 60000.0) + " on ellipse=" + Num(Module1.FixEllipticalArcAngle(Xfrm.Extents.Cx / 2.0, Xfrm.Extents.Cy / 2.0, Value / 60000.0));
                Results.Add(Line);
            }
        }

        // A shape without text ends here, after its fill and guides.
        if (Shape.TextBody == null)
            return;
        P.PlaceholderShape Ph = Shape.NonVisualShapeProperties.ApplicationNonVisualDrawingProperties.PlaceholderShape;
        // The placeholder state is set for the inherited style lookups and cleared again after the
        // paragraphs.
        Pptx.CurrentPlaceholder = Ph;
        Pptx.bIsPlaceholder = Ph != null ? DrawTypes.TRUE : DrawTypes.FALSE;
        foreach (A.Paragraph Paragraph in Shape.TextBody.Elements<A.Paragraph>())
        {
            // The paragraph's properties, inherited by level and placeholder type, then its own.
            Pptx.nCurrentParagraphLevel = (Paragraph.ParagraphProperties != null && Paragraph.ParagraphProperties.Level != null ? Paragraph.ParagraphProperties.Level.Value : 0) + 1;
            MyParagraphProperties MyParagProp = new MyParagraphProperties();
            // The inherited properties are gathered first, and the paragraph's own a:pPr is merged
            // in after them.
            Module1.GetUpperParagraphStyles(Pptx, MyParagProp);
            Module1.MergeParagProp(MyParagProp, Paragraph.ParagraphProperties);
            A.TextParagraphPropertiesType Prop = MyParagProp.ParagProp;
            string Line = "paragraph \"" + Paragraph.InnerText + "\" level=" + Pptx.nCurrentParagraphLevel + " algn=" + (Prop.Alignment != null ? Prop.Alignment.InnerText : "")
                + " marL=" + Prop.LeftMargin + " indent=" + Prop.Indent + " spcBef=" + Spacing(Prop.SpaceBefore) + " lnSpc=" + Spacing(Prop.LineSpacing) + " bullet=" + Module1.ParagraphHasBullet(MyParagProp);
            if (MyParagProp.CharacterBullet != null)
                Line += " char=" + MyParagProp.CharacterBullet.Char;
            if (MyParagProp.BulletFont != null)
                Line += " font=" + MyParagProp.BulletFont.Typeface;
            if (MyParagProp.BulletColor != null)
                Line += " color=" + Hex(Module1.ParseDrawingPptxColor(Pptx, MyParagProp.BulletColor));
            // buSzPct is in 1000ths of a percent, so 100000 prints as 100%, using integer
            // division.
            if (MyParagProp.BulletSizePercentage != null)
                Line += " size=" + MyParagProp.BulletSizePercentage.Val / 1000 + "%";
            if (MyParagProp.BulletAutoNum != null)
                Line += " autonum=" + MyParagProp.BulletAutoNum.Type.InnerText;
            Results.Add(Line);

            // Each run's properties, inherited, then its own a:rPr.
            _MYRUNPROPERTIES UpperRunProp;
            // The inherited run properties depend on the paragraph level, so they are read once
            // per paragraph. Each run starts from a copy of the struct, so one run's a:rPr never
            // carries into the next.
            Module1.GetUpperRunStyles(Pptx, &UpperRunProp);
            foreach (A.Run Run in Paragraph.Elements<A.Run>())
            {
                _MYRUNPROPERTIES RunProp = UpperRunProp;
                if (Run.RunProperties != null)
                    Module1.GetMyRunProperties(Pptx, Run.RunProperties, &RunProp);
                Results.Add("run \"" + Run.InnerText + "\" height=" + RunProp.LogFont.lfHeight + " weight=" + RunProp.LogFont.lfWeight + " italic=" + RunProp.LogFont.lfItalic
                    + " underline=" + RunProp.LogFont.lfUnderline + " face=" + new string(RunProp.LogFont.lfFaceName) + (RunProp.bHasColor != 0 ? " color=" + Hex(RunProp.Color) : ""));
            }
        }
        // The placeholder state is reset so that a following shape without a placeholder does not
        // see this one.
        Pptx.CurrentPlaceholder = null;
        Pptx.bIsPlaceholder = DrawTypes.FALSE;
    }

    // The table style's borders as pens, and each cell's table-style flags.
    void RunTableJobs(Pptx Pptx, A.Table Table)
    {
        // StyleId is the text of a:tableStyleId, or null when there is no tblPr or no id.
        string StyleId = Table.TableProperties != null && Table.TableProperties.GetFirstChild<A.TableStyleId>() != null ? Table.TableProperties.GetFirstChild<A.TableStyleId>().Text : null;
        TableStylesPart StylesPart = Pptx.PptxDoc.PresentationPart.TableStylesPart;
        // Without a table styles part or a matching entry, Style is null and the name shows as
        // (none).
        A.TableStyleEntry Style = StylesPart == null ? null : StylesPart.TableStyleList.Elements<A.TableStyleEntry>().FirstOrDefault(Entry => Entry.StyleId == StyleId);
        Results.Add("table style=" + StyleId + " name=" + (Style != null ? Style.StyleName.Value : "(none)"));
        if (Style != null)
        {
            // This covers every a:tcBdr in the style, one for each region that has one.
            foreach (A.TableCellBorders Borders in Style.Descendants<A.TableCellBorders>())
            {
                foreach (A.ThemeableLineStyleType Border in Borders.Elements<A.ThemeableLineStyleType>())
                {
                    tagLOGPEN Pen = Module1.GetTableBorderLogPen(Pptx, Border);
                    // Borders.Parent.Parent is the style region, such as firstRow, because a:tcBdr
                    // sits inside a:tcStyle.
                    Results.Add("table border " + Borders.Parent.Parent.LocalName + "/" + Border.LocalName + " style=" + Pen.lopnStyle + " width=" + Pen.lopnWidth.x + " color=" + Hex(Pen.lopnColor));
                }
            }
        }
        // The rows are materialised so that GetAppliedFlags receives the row and column counts
        // alongside each position, for example the last row as nRow == Rows.Count - 1.
        List<A.TableRow> Rows = Table.Elements<A.TableRow>().ToList();
        for (int nRow = 0; nRow < Rows.Count; nRow++)
        {
            List<A.TableCell> Cells = Rows[nRow].Elements<A.TableCell>().ToList();
            for (int nCol = 0; nCol < Cells.Count; nCol++)
                Results.Add("table cell " + nRow + "," + nCol + " \"" + Cells[nCol].InnerText + "\" flags=" + Module1.GetAppliedFlags(Cells[nCol], nRow, nCol, Rows.Count, Cells.Count));
        }
    }

    // The picture's effects on its own pixels.
    unsafe void RunPictureJobs(Pptx Pptx, P.Picture Picture)
    {
        A.Blip Blip = Picture.BlipFill != null ? Picture.BlipFill.Blip : null;
        // Only embedded pictures with r:embed are read, and linked or blip-less pictures are
        // skipped.
        if (Blip == null || Blip.Embed == null)
            return;
        // The relationship id is resolved on the slide part, since this walk covers only the
        // slide's tree.
        ImagePart Image = (ImagePart)Pptx.MyPptxSlide.PptxSlidePart.GetPartById(Blip.Embed);
        byte[] Bytes;
        using (System.IO.Stream Stream = Image.GetStream())
        using (System.IO.MemoryStream Memory = new System.IO.MemoryStream())
        {
            Stream.CopyTo(Memory);
            Bytes = Memory.ToArray();
        }
        // The image is decoded to packed RGB at 3 bytes per pixel, and any alpha channel is
        // dropped.
        StbImageSharp.ImageResult Decoded = StbImageSharp.ImageResult.FromMemory(Bytes, StbImageSharp.ColorComponents.RedGreenBlue);
        _BITMAPHANDLE Bitmap = new _BITMAPHANDLE();
        Bitmap.Width = Decoded.Width;
        Bitmap.Height = Decoded.Height;
        Bitmap.BitsPerPixel = 24;
        // Rows are padded to a multiple of 4 bytes, so a width of 5 gives 15 bytes, rounded up to
        // 16.
        Bitmap.BytesPerLine = (Decoded.Width * 3 + 3) & ~3;
        // The buffer is allocated as Height rows of BytesPerLine bytes and freed after the report.
        Bitmap.Data = (byte*)Module1.L_LocalAlloc((ulong)Bitmap.Height, (ulong)Bitmap.BytesPerLine, 0, null);
        // The index 2 - c reverses each pixel, so the buffer holds B, G, R as the 24-bit layout
        // expects.
        for (int y = 0; y < Bitmap.Height; y++)
            for (int x = 0; x < Bitmap.Width; x++)
                for (int c = 0; c < 3; c++)
                    Bitmap.Data[y * Bitmap.BytesPerLine + x * 3 + c] = Decoded.Data[(y * Bitmap.Width + x) * 3 + 2 - c];
        // The "before" pixels are taken first because SetImageEffects works on the same buffer and
        // may change BitsPerPixel.
        string Before = Pixels(&Bitmap);
        int RetVal = Module1.SetImageEffects(Picture, &Bitmap);
        Results.Add("picture \"" + Name(Picture) + "\" " + Bitmap.Width + "x" + Bitmap.Height + " effects="
            + string.Join(",", Blip.ChildElements.Select(Effect => Effect.LocalName)) + " SetImageEffects=" + RetVal + " bpp=" + Bitmap.BitsPerPixel
            + " pixels " + Before + " -> " + Pixels(&Bitmap));
        Module1.L_LocalFree(Bitmap.Data, 0, null);
    }

    // The bitmap's pixels as stored (B,G,R or grey), pixel by pixel, row by row.
    static unsafe string Pixels(_BITMAPHANDLE* Bitmap)
    {
        List<string> Values = new List<string>();
        // nBytes is 3 at 24 bpp and 1 at 8 bpp, so a pure blue pixel at 24 bpp prints as 255.0.0.
        int nBytes = Bitmap->BitsPerPixel / 8;
        for (int y = 0; y < Bitmap->Height; y++)
            for (int x = 0; x < Bitmap->Width; x++)
                Values.Add(string.Join(".", Enumerable.Range(0, nBytes).Select(c => Bitmap->Data[y * Bitmap->BytesPerLine + x * nBytes + c])));
        return string.Join(" ", Values);
    }

    // a:spcBef, a:lnSpc ...: "20%" (a:spcPct in 1000ths of a percent) or "6pt" (a:spcPts in 100ths of a point).
    static string Spacing(OpenXmlElement Spacing)
    {
        // A missing spacing element prints as an empty value.
        if (Spacing == null)
            return "";
        if (Spacing.GetFirstChild<A.SpacingPercent>() != null)
            return Spacing.GetFirstChild<A.SpacingPercent>().Val / 1000 + "%";
        // Without a:spcPct, a:spcPts is used, so 600 prints as 6pt after integer division.
        return Spacing.GetFirstChild<A.SpacingPoints>().Val / 100 + "pt";
    }

    static string Name(OpenXmlElement Element)
    {
        // The first p:cNvPr in document order is used, which for a group is its own one and not a
        // child's.
        P.NonVisualDrawingProperties Props = Element.Descendants<P.NonVisualDrawingProperties>().FirstOrDefault();
        return Props != null ? Props.Name.Value : "";
    }

    // A COLORREF 0x00BBGGRR as #RRGGBB.
    static string Hex(uint ColorRef)
    {
        // The bytes are swapped back to file order, so 0x000000FF prints as #FF0000.
        return "#" + (ColorRef & 0xFF).ToString("X2") + ((ColorRef >> 8) & 0xFF).ToString("X2") + ((ColorRef >> 16) & 0xFF).ToString("X2");
    }

    static string Num(double Value)
    {
        // The value is rounded to two places with a dot separator, so 1.0/3 prints as 0.33.
        return System.Math.Round(Value, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// This prints the rectangle as left, top, width and height, each through Num.
    /// </summary>
    static string Rect(PptxManagedRect Rect)
    {
        return Num(Rect.Left) + "," + Num(Rect.Top) + "," + Num(Rect.Width) + "," + Num(Rect.Height);
    }
}
