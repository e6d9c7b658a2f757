// Pictures, VML shapes and text boxes: GetDocxDrawingProp_inline / _anchor place a DrawingML picture (wp:inline in the
// line, wp:anchor relative to the page, margin, column, paragraph or line; square, tight and through wrapping narrow
// the lines beside it, top-and-bottom puts them below it) and draw its image part through GDI+; ProcessVmlShapes draws
// the VML shapes of a w:pict (v:rect, v:oval, v:roundrect, v:line, v:shape with its path or its v:shapetype's) on the
// engine, and a v:textbox's paragraphs in it through ProcessTextBoxParagraphs (linked text boxes through AddNextTextBox).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocXFilter;
using Gdiplus;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using V = DocumentFormat.OpenXml.Vml;

internal partial class Module1
{
    // wp:inline: the picture is one unit of the line, as wide as its extent, standing on the baseline
    internal static unsafe int GetDocxDrawingProp_inline(DocxInfo docxInfo, OpenXmlElement element, DocxDrawing docxDrawing, DocxPrgShapes docxPrgShapes)
    {
        // The extent and the picture's other properties are read first, because the width and
        // height below come from them.
        GetDocxDrawingChildren(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxDrawing);
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        // In the measuring pass the picture is a unit of the line being built. If the line already
        // holds something and the picture would pass its width by more than 0.01, a new line
        // starts. For example, with lineWidth 500, curPos 450 and width 80, 530 is more than
        // 500.01. A picture wider than an empty line (curPos 0) still stays on that line.
        if (docxInfo.flags.getPrgLinePr)
        {
            DocxPrgLinePr line = GetMeasuredLine(docxInfo, docxInfo.docxRunPr);
            if (line.curPos > 0 && line.curPos + docxDrawing.width > line.lineWidth + 0.01)
                line = StartMeasuredLine(docxInfo, docxInfo.docxRunPr, 0);
            // The picture stands on the baseline, so only the ascent can grow to its height; the
            // line height is then rebuilt from the ascent and the descent.
            if (docxDrawing.height > line.lineAscent)
            {
                line.lineAscent = docxDrawing.height;
                line.lineHeight = line.lineAscent + line.lineDescent;
            }
            line.curPos += docxDrawing.width;
            // lineRim is the width still free on the line after this picture.
            line.lineRim = line.lineWidth - line.curPos;
            line.lineTotalSpaces = 0;
        }
        else if (docxInfo.flags.isRender && linePr.first != null)
        {
            // In the drawing pass, the line comes from nextIndex. Both passes advance nextIndex
            // once per unit, so they must visit the same elements in the same order for the index
            // to find the right line.
            DocxPrgLinePr line = GetDrawnLine(docxInfo, linePr.nextIndex);
            // The picture's bottom sits on the baseline: with line top 100, ascent 40 and height
            // 30, y is 110.
            if (IsDrawnLineOnPage(docxInfo))
                DrawDocxPicture(docxInfo, element, docxDrawing, GetDrawnLineX(docxInfo, line) + line.curPos + docxInfo.controls.xPos, GetDrawnLineTop(docxInfo) + line.lineAscent - docxDrawing.height);
            // The pen position moves on even when the line is off the page, so the units after the
            // picture keep their x.
            line.curPos += docxDrawing.width;
        }
        // This runs in every pass, including when neither branch ran, so the unit count stays the
        // same as the other pass's.
        linePr.nextIndex++;
        return 1;
    }

    // wp:anchor: the picture at its place on the page (it takes no unit of the line); laying out, a picture that text
    // wraps around (square, tight, through) is kept for the lines beside it
    internal static unsafe int GetDocxDrawingProp_anchor(DocxInfo docxInfo, OpenXmlElement element, DocxDrawing docxDrawing, DocxPrgShapes docxPrgShapes)
    {
        Wp.Anchor anchor = (Wp.Anchor)element;
        GetDocxDrawingChildren(docxInfo, anchor.GetFirstChild<OpenXmlElement>(), docxDrawing);
        // The distances keep text away from the picture; a missing attribute counts as 0. They
        // widen the wrap rectangle recorded below.
        docxDrawing.distLeft = DXFromEMU(docxInfo.pageDPI, anchor.DistanceFromLeft != null ? anchor.DistanceFromLeft.Value : 0);
        docxDrawing.distTop = DXFromEMU(docxInfo.pageDPI, anchor.DistanceFromTop != null ? anchor.DistanceFromTop.Value : 0);
        docxDrawing.distRight = DXFromEMU(docxInfo.pageDPI, anchor.DistanceFromRight != null ? anchor.DistanceFromRight.Value : 0);
        docxDrawing.distBottom = DXFromEMU(docxInfo.pageDPI, anchor.DistanceFromBottom != null ? anchor.DistanceFromBottom.Value : 0);
        DocxSectPr sectPr = docxInfo.curSectPr;
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        bool measure = docxInfo.flags.getPrgLinePr;
        // When the code is neither measuring nor drawing a paragraph that has lines, only the
        // properties read above are kept.
        if (!measure && (!docxInfo.flags.isRender || linePr.first == null))
            return 1;
        double top = GetAnchorParagraphTop(docxInfo);
        // Its return value is not used; GetDrawnLineTop and linePr.curr are read after this call.
        if (!measure)
            GetDrawnLine(docxInfo, linePr.nextIndex);
        double lineTop = measure ? top : GetDrawnLineTop(docxInfo);
        double lineHeight = measure || linePr.curr == null ? 0 : GetLineHeight(docxInfo, docxInfo.docxPrgPr, linePr.curr);
        // While measuring, the line being built is the last one, so its top is the paragraph top
        // plus the heights of every line before it. Its height is taken as 0 in this pass.
        if (measure)
            for (DocxPrgLinePr line = linePr.first; line != null && line != linePr.last; line = line.next)
                lineTop += GetLineHeight(docxInfo, docxInfo.docxPrgPr, line);

        double areaX, areaWidth, areaY, areaHeight;
        DocxSectCols cols = sectPr.columns;
        double marginWidth = sectPr.pageWidth - sectPr.marginLeft - sectPr.marginRight;
        // The area is the rectangle that the offset and the alignment refer to. Margin,
        // InsideMargin and OutsideMargin all use the span from the left margin to the right
        // margin. Character starts at the pen position and has width 0; for example, margin 96,
        // column 0, paragraph 0, indent 20 and pen 150 give 266. Any other value uses the current
        // column, and curCol counts from 1.
        switch (docxDrawing.hPosType)
        {
            case Wp.HorizontalRelativePositionValues.Page: areaX = 0; areaWidth = sectPr.pageWidth; break;
            case Wp.HorizontalRelativePositionValues.Margin:
            case Wp.HorizontalRelativePositionValues.InsideMargin:
            case Wp.HorizontalRelativePositionValues.OutsideMargin: areaX = sectPr.marginLeft; areaWidth = marginWidth; break;
            case Wp.HorizontalRelativePositionValues.LeftMargin: areaX = 0; areaWidth = sectPr.marginLeft; break;
            case Wp.HorizontalRelativePositionValues.RightMargin: areaX = sectPr.pageWidth - sectPr.marginRight; areaWidth = sectPr.marginRight; break;
            case Wp.HorizontalRelativePositionValues.Character:
                areaX = sectPr.marginLeft + cols.curPosX + docxInfo.controls.xPrgPos + GetIndentationWidth(docxInfo, docxInfo.docxPrgPr) + (measure ? (linePr.last != null ? linePr.last.curPos : 0) : linePr.curr.curPos);
                areaWidth = 0;
                break;
            default: areaX = sectPr.marginLeft + cols.curPosX; areaWidth = cols.col[cols.curCol - 1].width; break;
        }
        // Paragraph starts at the paragraph top with height 0, so a centred picture is lifted by
        // half its height. Any value not listed uses the area between the top and bottom margins.
        switch (docxDrawing.vPosType)
        {
            case Wp.VerticalRelativePositionValues.Page: areaY = 0; areaHeight = sectPr.pageHeight; break;
            case Wp.VerticalRelativePositionValues.TopMargin: areaY = 0; areaHeight = sectPr.marginTop; break;
            case Wp.VerticalRelativePositionValues.BottomMargin: areaY = sectPr.pageHeight - sectPr.marginBottom; areaHeight = sectPr.marginBottom; break;
            case Wp.VerticalRelativePositionValues.Paragraph: areaY = top; areaHeight = 0; break;
            case Wp.VerticalRelativePositionValues.Line: areaY = lineTop; areaHeight = lineHeight; break;
            default: areaY = sectPr.marginTop; areaHeight = sectPr.pageHeight - sectPr.marginTop - sectPr.marginBottom; break;
        }
        // An alignment replaces the offset. Centring a picture 200 wide in an area at 96 that is
        // 600 wide gives 96 + 200 = 296. Any alignment text other than center, right or outside
        // (left, inside) puts the picture flush with the area's start.
        double x = areaX + docxDrawing.x, y = areaY + docxDrawing.y;
        string alignH = anchor.HorizontalPosition != null && anchor.HorizontalPosition.HorizontalAlignment != null ? anchor.HorizontalPosition.HorizontalAlignment.Text : null;
        string alignV = anchor.VerticalPosition != null && anchor.VerticalPosition.VerticalAlignment != null ? anchor.VerticalPosition.VerticalAlignment.Text : null;
        if (alignH == "center")
            x = areaX + (areaWidth - docxDrawing.width) / 2;
        else if (alignH == "right" || alignH == "outside")
            x = areaX + areaWidth - docxDrawing.width;
        else if (alignH != null)
            x = areaX;
        if (alignV == "center")
            y = areaY + (areaHeight - docxDrawing.height) / 2;
        else if (alignV == "bottom" || alignV == "outside")
            y = areaY + areaHeight - docxDrawing.height;
        else if (alignV != null)
            y = areaY;
        // With simplePos set, the wp:simplePos point replaces everything computed above.
        if (anchor.SimplePos != null && anchor.SimplePos.Value)
        {
            x = docxDrawing.xSimple;
            y = docxDrawing.ySimple;
        }

        // The rectangle is keyed by its element, so measuring the same paragraph again replaces
        // the entry instead of adding another. Anchors with none of these wraps are not recorded,
        // so lines run over them. The rectangle includes the distances. A top-and-bottom rectangle
        // spans the whole page width, so WrapMeasuredLine pushes any line it meets below it.
        if (measure)
        {
            // top and bottom: across the page, no line beside it
            bool topAndBottom = anchor.GetFirstChild<Wp.WrapTopBottom>() != null;
            if (anchor.GetFirstChild<Wp.WrapSquare>() != null || anchor.GetFirstChild<Wp.WrapTight>() != null || anchor.GetFirstChild<Wp.WrapThrough>() != null || topAndBottom)
            {
                RectDimensions rect = new RectDimensions();
                rect.x = topAndBottom ? 0 : x - docxDrawing.distLeft;
                rect.y = y - docxDrawing.distTop;
                rect.width = topAndBottom ? sectPr.pageWidth : docxDrawing.width + docxDrawing.distLeft + docxDrawing.distRight;
                rect.height = docxDrawing.height + docxDrawing.distTop + docxDrawing.distBottom;
                docxInfo.wrapRects[element] = rect;
            }
        }
        else if (IsDrawnLineOnPage(docxInfo))
            DrawDocxPicture(docxInfo, element, docxDrawing, x, y);
        return 1;
    }

    // the top of the paragraph's first line: drawing, where ProcessParagraph draws it; laying out, where it will be (after its spacing before)
    internal static double GetAnchorParagraphTop(DocxInfo docxInfo)
    {
        DocxControls controls = docxInfo.controls;
        // In the drawing pass, ProcessParagraph has already placed the paragraph, so its stored
        // start is used as it is.
        if (docxInfo.flags.isRender && !docxInfo.flags.getPrgLinePr)
            return controls.yStartPos + controls.yPos;
        // While measuring, the spacing before is added to the top. It is divided by 10 and then by
        // 2 before DXFromTWips converts it.
        double yStart = docxInfo.bodyType == DocxBodyType.mainBody && controls.TextType == DocxTextType.normalText ? docxInfo.curSectPr.headerHeight : controls.yStartPos;
        return yStart + controls.yPos + DXFromTWips(docxInfo.docxPrgPr.spacing.before / 10 / 2, docxInfo.pageDPI);
    }

    // the children of wp:inline / wp:anchor: the extent, the simple position, the position offsets and their bases,
    // the wrap side, the picture's image (blip) and crop
    internal static void GetDocxDrawingChildren(DocxInfo docxInfo, OpenXmlElement element, DocxDrawing docxDrawing)
    {
        // The loop walks the siblings from the first child and skips any element it does not
        // recognise. Values that are absent leave the drawing's earlier values in place; a missing
        // simple-position coordinate becomes 0.
        for (; element != null; element = element.NextSibling())
        {
            if (element is Wp.Extent)
                GetDrawingExtent(docxInfo, element, docxDrawing);
            else if (element is Wp.SimplePosition)
            {
                Wp.SimplePosition simplePos = (Wp.SimplePosition)element;
                docxDrawing.xSimple = DXFromEMU(docxInfo.pageDPI, simplePos.X != null ? simplePos.X.Value : 0);
                docxDrawing.ySimple = DXFromEMU(docxInfo.pageDPI, simplePos.Y != null ? simplePos.Y.Value : 0);
            }
            else if (element is Wp.HorizontalPosition)
            {
                Wp.HorizontalPosition position = (Wp.HorizontalPosition)element;
                if (position.RelativeFrom != null)
                    docxDrawing.hPosType = position.RelativeFrom.Value;
                if (position.PositionOffset != null)
                    docxDrawing.x = DXFromEMU(docxInfo.pageDPI, long.Parse(position.PositionOffset.Text, System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (element is Wp.VerticalPosition)
            {
                Wp.VerticalPosition position = (Wp.VerticalPosition)element;
                if (position.RelativeFrom != null)
                    docxDrawing.vPosType = position.RelativeFrom.Value;
                if (position.PositionOffset != null)
                    docxDrawing.y = DXFromEMU(docxInfo.pageDPI, long.Parse(position.PositionOffset.Text, System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (element is Wp.WrapSquare && ((Wp.WrapSquare)element).WrapText != null)
                docxDrawing.anchorWrapText = ((Wp.WrapSquare)element).WrapText.Value;
            else if (element is Wp.WrapTight && ((Wp.WrapTight)element).WrapPolygon != null)
                GetDrawingWarpPolygonProp(docxInfo, ((Wp.WrapTight)element).WrapPolygon, docxDrawing);
            else if (element is DocumentFormat.OpenXml.Drawing.Graphic && ((DocumentFormat.OpenXml.Drawing.Graphic)element).GraphicData != null)
                GetPictureBlipProp(docxInfo, ((DocumentFormat.OpenXml.Drawing.Graphic)element).GraphicData.GetFirstChild<OpenXmlElement>(), docxDrawing);
        }
    }

    // a line started beside pictures that text wraps around: it keeps to the wider side of each it meets, or, with no
    // room beside one, goes below it (its ascent grows to the picture's bottom)
    internal static void WrapMeasuredLine(DocxInfo docxInfo, DocxPrgLinePr line)
    {
        // wrapLeft is reset so that a line measured again starts with no shift.
        line.wrapLeft = 0;
        // Without wrap rectangles, or inside a text box, the line keeps its full width.
        // DrawVmlTextBox also empties wrapRects while it lays out.
        if (docxInfo.wrapRects.Count == 0 || docxInfo.controls.TextType != DocxTextType.normalText)
            return;
        DocxSectPr sectPr = docxInfo.curSectPr;
        // The top of this line is the paragraph top plus the heights of the lines before it.
        double top = GetAnchorParagraphTop(docxInfo);
        for (DocxPrgLinePr prev = docxInfo.docxPrgLinePr.first; prev != null && prev != line; prev = prev.next)
            top += GetLineHeight(docxInfo, docxInfo.docxPrgPr, prev);
        // These are the line's left and right edges in page coordinates, built from the same sum
        // that Character anchors use.
        double left = sectPr.marginLeft + sectPr.columns.curPosX + docxInfo.controls.xPrgPos + GetIndentationWidth(docxInfo, docxInfo.docxPrgPr);
        double right = left + line.lineWidth;
        foreach (RectDimensions rect in docxInfo.wrapRects.Values)
        {
            // Rectangles that miss the line's band from top to top + lineHeight, or that miss its
            // span from left to right, are skipped.
            if (rect.y >= top + line.lineHeight || rect.y + rect.height <= top || rect.x >= right || rect.x + rect.width <= left)
                continue;
            // A rectangle covering the whole width leaves no room beside it. The ascent grows down
            // to the rectangle's bottom, which moves the line below it: with top 200 and a
            // rectangle at y 180 with height 100, the ascent grows by 80 and the top becomes 280.
            // Later rectangles are tested against this new top.
            if (rect.x <= left && rect.x + rect.width >= right)
            {
                line.lineAscent += rect.y + rect.height - top;
                line.lineHeight = line.lineAscent + line.lineDescent;
                top = rect.y + rect.height;
                continue;
            }
            // The text takes the wider side. With left 100, right 700 and a rectangle from 150 to
            // 350, there is 350 free on the right and 50 on the left. The line therefore starts at
            // 350, and wrapLeft grows by 250.
            if (right - (rect.x + rect.width) >= rect.x - left)
            {
                line.wrapLeft += rect.x + rect.width - left;
                left = rect.x + rect.width;
            }
            else
                right = rect.x;
        }
        // When rectangles leave no room, the width is clamped to 0 and not allowed to go negative.
        line.lineWidth = Math.Max(0, right - left);
        line.lineRim = line.lineWidth - line.curPos;
    }

    // the picture's image part written to a temporary file, opened and drawn through GDI+ in the rectangle of its extent
    // at (X, Y); of a cropped picture only its source rectangle (in the image's pixels) is drawn in that rectangle
    internal static unsafe void DrawDocxPicture(DocxInfo docxInfo, OpenXmlElement element, DocxDrawing docxDrawing, double x, double y)
    {
        // the part holding the picture: the document, a header or a footer
        OpenXmlPartRootElement root = element.Ancestors<OpenXmlPartRootElement>().FirstOrDefault();
        // Relationship ids belong to a single part, so the image is looked up in the header or
        // footer whose root holds the picture. Anything else falls back to the main document part.
        OpenXmlPart part = docxInfo.docPart.HeaderParts.Cast<OpenXmlPart>().Concat(docxInfo.docPart.FooterParts).FirstOrDefault(p => p.RootElement == root) ?? docxInfo.docPart;
        if (docxDrawing.picId == null)
            return;
        IdPartPair pair = part.Parts.FirstOrDefault(p => p.RelationshipId == docxDrawing.picId);
        // Only a relationship that points to an image part is drawn.
        if (pair == null || !(pair.OpenXmlPart is ImagePart))
            return;
        // The buffers hold 260 characters. GetTempFileNameW with 0 as its unique value creates an
        // empty file with an "img" prefix, and File.Create then overwrites it with the image
        // bytes, because GdipLoadImageFromFile reads from a path.
        char* tempPath = stackalloc char[260];
        char* tempFile = stackalloc char[260];
        GetTempPathW(260, tempPath);
        fixed (char* prefix = "img")
            GetTempFileNameW(tempPath, prefix, 0, tempFile);
        using (Stream stream = pair.OpenXmlPart.GetStream(FileMode.Open, FileAccess.Read))
        using (FileStream file = File.Create(new string(tempFile)))
            stream.CopyTo(file);
        ulong token;
        // GDI+ is started and shut down for each picture, and the token pairs the two calls.
        GdiplusStartupInput input = default(GdiplusStartupInput);
        input.GdiplusVersion = 1;
        GdiplusStartup(&token, &input, null);
        GpImage* image = null;
        // If the image fails to load, nothing is drawn, but GDI+ is still shut down and the
        // temporary file is still deleted.
        if (GdipLoadImageFromFile(tempFile, &image) == Status.Ok)
        {
            double width = docxDrawing.width, height = docxDrawing.height;
            Graphics graphics = default(Graphics);
            if (GdipCreateFromHDC(docxInfo.engineDispatch, &graphics.nativeGraphics) == Status.Ok)
            {
                // srcRect holds fractions cut from each side. An image of 1000 by 800 with left
                // 0.1, right 0.2, top 0 and bottom 0.25 gives a source of x 100, y 0, width 700
                // and height 600, which is stretched into the extent. All coordinates are rounded
                // to whole pixels.
                if (docxDrawing.cropped)
                {
                    DocxRectF src = docxDrawing.srcRect;
                    uint imageWidth, imageHeight;
                    GdipGetImageWidth(image, &imageWidth);
                    GdipGetImageHeight(image, &imageHeight);
                    GdipDrawImageRectRectI(graphics.nativeGraphics, image, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(width), (int)Math.Round(height),
                        (int)Math.Round(src.left * imageWidth), (int)Math.Round(src.top * imageHeight), (int)Math.Round((1 - src.left - src.right) * imageWidth), (int)Math.Round((1 - src.top - src.bottom) * imageHeight), Unit.UnitPixel, null, null, null);
                }
                else
                    GdipDrawImageRectI(graphics.nativeGraphics, image, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(width), (int)Math.Round(height));
                // The graphics object is released before the image, and the image before
                // GdiplusShutdown.
                DisposeGraphics(&graphics);
            }
            GdipDisposeImage(image);
        }
        GdiplusShutdown(token);
        // The file is deleted only after the image is disposed, because a GDI+ image loaded from a
        // file can keep that file open.
        DeleteFile(tempFile);
    }

    // the VML children of a w:pict: shape types kept by id; on a page being drawn, each shape whose paragraph line is
    // on the page drawn at its place with its fill and stroke, its text box's paragraphs in it
    internal static unsafe int ProcessVmlShapes(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, bool isParent, int childFirst, int childLast)
    {
        // i only counts, so at most childLast - childFirst siblings are visited, starting at
        // element. Shape types are kept in every pass, and GetDocxShapeType returns the entry
        // already kept for a known id.
        for (int i = childFirst; i < childLast && element != null; i++, element = element.NextSibling())
        {
            if (element is V.Shapetype)
                GetDocxShapeType(docxInfo, element);
            else if (element is V.Rectangle || element is V.Oval || element is V.RoundRectangle || element is V.Line || element is V.Shape)
            {
                DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
                // laying out: a shape that text wraps around (w10:wrap square, tight, through) kept for the lines beside it
                OpenXmlElement wrap = element.ChildElements.FirstOrDefault(IsTextWrap);
                // Only square, tight and through are recorded. A VML rectangle is the shape's own
                // box, with no distances added, unlike a DrawingML anchor.
                if (docxInfo.flags.getPrgLinePr && wrap != null && ((DocumentFormat.OpenXml.Vml.Wordprocessing.TextWrap)wrap).Type != null)
                {
                    DocumentFormat.OpenXml.Vml.Wordprocessing.WrapValues wrapType = ((DocumentFormat.OpenXml.Vml.Wordprocessing.TextWrap)wrap).Type.Value;
                    if (wrapType == DocumentFormat.OpenXml.Vml.Wordprocessing.WrapValues.Square || wrapType == DocumentFormat.OpenXml.Vml.Wordprocessing.WrapValues.Tight || wrapType == DocumentFormat.OpenXml.Vml.Wordprocessing.WrapValues.Through)
                    {
                        RectDimensions rect = new RectDimensions();
                        double x, y;
                        DocxPictureStyle pictStyle = GetVmlShapePlace(docxInfo, element, docxPrgShapes, &x, &y);
                        rect.x = x;
                        rect.y = y;
                        rect.width = pictStyle.width;
                        rect.height = pictStyle.height;
                        docxInfo.wrapRects[element] = rect;
                    }
                }
                // nextIndex is read here but not advanced, so a shape finds the same line as the
                // unit that follows it.
                if (docxInfo.flags.isRender && !docxInfo.flags.getPrgLinePr && linePr.first != null)
                {
                    GetDrawnLine(docxInfo, linePr.nextIndex);
                    if (IsDrawnLineOnPage(docxInfo))
                        DrawVmlShape(docxInfo, element, docxPrgShapes);
                }
            }
            // Every sibling visited is counted, whether or not it is a shape.
            if (isParent)
                docxInfo.childElementsCount++;
        }
        return 1;
    }

    // a VML attribute by its name (no namespace), or null
    internal static string GetVmlAttribute(OpenXmlElement element, string name)
    {
        // Attributes in a namespace (o:, w10: and others) never match. The first attribute with
        // the right local name wins.
        foreach (OpenXmlAttribute attribute in element.GetAttributes())
            if (attribute.LocalName == name && attribute.NamespaceUri.Length == 0)
                return attribute.Value;
        return null;
    }

    // a v:shapetype kept (id, path, coordsize) for the shapes that name it
    internal static DocxShapeType GetDocxShapeType(DocxInfo docxInfo, OpenXmlElement element)
    {
        // A type whose id is already kept is returned as it is. Two types without an id both have
        // a null id, so the first one kept is returned for the second.
        string id = GetVmlAttribute(element, "id");
        for (DocxShapeType type = docxInfo.docxShapeType.first; type != null; type = type.next)
            if (type.id == id)
                return type;
        DocxShapeType shapeType = new DocxShapeType();
        shapeType.id = id;
        shapeType.path = GetVmlAttribute(element, "path");
        string coordsize = GetVmlAttribute(element, "coordsize");
        // A single number in coordsize serves as both the width and the height.
        if (coordsize != null)
        {
            string[] size = coordsize.Split(',');
            shapeType.coordsize.width = dbUnits(docxInfo, size[0]);
            shapeType.coordsize.height = size.Length > 1 ? dbUnits(docxInfo, size[1]) : shapeType.coordsize.width;
            shapeType.coordsize.useCoordSize = true;
        }
        // New types are appended, so the list keeps document order.
        if (docxInfo.docxShapeType.first == null)
            docxInfo.docxShapeType.first = shapeType;
        else
            docxInfo.docxShapeType.last.next = shapeType;
        docxInfo.docxShapeType.last = shapeType;
        return shapeType;
    }

    // a VML flag: "t", "true", "1" on; "f", "false", "0" off
    internal static bool GetVmlOnOff(string value, bool defValue)
    {
        if (value == null)
            return defValue;
        // An unknown word such as "yes" falls back to defValue, just as a missing value does.
        return value == "t" || value == "true" || value == "1" || (value != "f" && value != "false" && value != "0" && defValue);
    }

    // a VML shape's place on the page from its style (relative to the page, margin, column, paragraph or line): its
    // top-left at (X, Y), its size in the style returned
    internal static unsafe DocxPictureStyle GetVmlShapePlace(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, double* x, double* y)
    {
        // With no style attribute, the shape keeps the defaults of a new DocxPictureStyle.
        DocxPictureStyle pictStyle = new DocxPictureStyle();
        string style = GetVmlAttribute(element, "style");
        if (style != null)
            GetVmlPictureStyle(docxInfo, docxPrgShapes, style, element, pictStyle);
        DocxSectPr sectPr = docxInfo.curSectPr;
        DocxSectCols cols = sectPr.columns;
        // The current column is the default area, and curCol counts from 1.
        double areaX = sectPr.marginLeft + cols.curPosX, areaWidth = cols.col[cols.curCol - 1].width;
        if (pictStyle.positionHorRel == MsoPositionRelative.msoPositionRelativePage)
        {
            areaX = 0;
            areaWidth = sectPr.pageWidth;
        }
        else if (pictStyle.positionHorRel == MsoPositionRelative.msoPositionRelativeMargin)
        {
            areaX = sectPr.marginLeft;
            areaWidth = sectPr.pageWidth - sectPr.marginLeft - sectPr.marginRight;
        }
        // The paragraph top is the default. For Line, the drawing pass uses the drawn line's top,
        // while the measuring pass adds the heights of the lines before the last one.
        double areaY = GetAnchorParagraphTop(docxInfo);
        if (pictStyle.positionVer == MsoPositionRelative.msoPositionRelativePage)
            areaY = 0;
        else if (pictStyle.positionVer == MsoPositionRelative.msoPositionRelativeMargin)
            areaY = sectPr.marginTop;
        else if (pictStyle.positionVer == MsoPositionRelative.msoPositionRelativeLine && !docxInfo.flags.getPrgLinePr)
            areaY = GetDrawnLineTop(docxInfo);
        else if (pictStyle.positionVer == MsoPositionRelative.msoPositionRelativeLine)
            for (DocxPrgLinePr line = docxInfo.docxPrgLinePr.first; line != null && line != docxInfo.docxPrgLinePr.last; line = line.next)
                areaY += GetLineHeight(docxInfo, docxInfo.docxPrgPr, line);
        *x = areaX + pictStyle.marginLeft + pictStyle.left;
        *y = areaY + pictStyle.marginTop + pictStyle.top;
        // Left, center and right replace the offset; any other value keeps it. The vertical place
        // always comes from the offsets.
        if (pictStyle.positionHor == MsoPositionHorizontal.msoPositionHorizontalLeft)
            *x = areaX;
        else if (pictStyle.positionHor == MsoPositionHorizontal.msoPositionHorizontalCenter)
            *x = areaX + (areaWidth - pictStyle.width) / 2;
        else if (pictStyle.positionHor == MsoPositionHorizontal.msoPositionHorizontalRight)
            *x = areaX + areaWidth - pictStyle.width;
        return pictStyle;
    }

    // a VML shape drawn at its place with its fill and stroke (attributes, then v:fill and v:stroke), its outline, and its text box
    internal static unsafe void DrawVmlShape(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes)
    {
        double x, y;
        DocxPictureStyle pictStyle = GetVmlShapePlace(docxInfo, element, docxPrgShapes, &x, &y);
        // A hidden shape draws nothing, and neither does its text box.
        if (!pictStyle.visibility)
            return;
        double width = pictStyle.width, height = pictStyle.height;
        // a text box that fits its shape to its text (mso-fit-shape-to-text): the shape as high as its paragraphs and inset
        V.TextBox textBox = element.GetFirstChild<V.TextBox>();
        // The text box's style is read into the same pictStyle, which is where fitShapeToText
        // comes from.
        if (textBox != null && GetVmlAttribute(textBox, "style") != null)
            GetVmlPictureStyle(docxInfo, null, GetVmlAttribute(textBox, "style"), textBox, pictStyle);
        if (textBox != null && pictStyle.fitShapeToText)
        {
            double textHeight = 0;
            // This call only measures, because the height pointer is set. The result includes the
            // top and bottom insets, and a result of 0 leaves the style's height in place.
            DrawVmlTextBox(docxInfo, element, textBox, pictStyle, x, y, &textHeight);
            if (textHeight > 0)
                height = pictStyle.height = textHeight;
        }

        DocxShapeProp shapeProp = new DocxShapeProp();
        string value;
        double strokeWeight = 1;
        int strokeStyle = 0;
        // Fill and stroke default to on. The shape's attributes come first and v:fill and v:stroke
        // override them: filled="f" with v:fill on="t" gives a filled shape.
        shapeProp.filled = GetVmlOnOff(GetVmlAttribute(element, "filled"), true);
        shapeProp.stroked = GetVmlOnOff(GetVmlAttribute(element, "stroked"), true);
        if ((value = GetVmlAttribute(element, "fillcolor")) != null)
            shapeProp.fillColor = LongFromHtmlSpec(value, shapeProp.fillColor);
        if ((value = GetVmlAttribute(element, "strokecolor")) != null)
            shapeProp.strokColor = LongFromHtmlSpec(value, shapeProp.strokColor);
        if ((value = GetVmlAttribute(element, "strokeweight")) != null)
            strokeWeight = dbUnits(docxInfo, value);
        V.Fill fill = element.GetFirstChild<V.Fill>();
        if (fill != null)
        {
            shapeProp.filled = GetVmlOnOff(GetVmlAttribute(fill, "on"), shapeProp.filled);
            if ((value = GetVmlAttribute(fill, "color")) != null)
                shapeProp.fillColor = LongFromHtmlSpec(value, shapeProp.fillColor);
        }
        V.Stroke stroke = element.GetFirstChild<V.Stroke>();
        if (stroke != null)
        {
            shapeProp.stroked = GetVmlOnOff(GetVmlAttribute(stroke, "on"), shapeProp.stroked);
            if ((value = GetVmlAttribute(stroke, "color")) != null)
                shapeProp.strokColor = LongFromHtmlSpec(value, shapeProp.strokColor);
            if ((value = GetVmlAttribute(stroke, "weight")) != null)
                strokeWeight = dbUnits(docxInfo, value);
            // Any dash style containing "dash" gives style 1, any other style that is not solid
            // gives 2, and solid or no style gives 0.
            if ((value = GetVmlAttribute(stroke, "dashstyle")) != null && value != "solid")
                strokeStyle = value.Contains("dash") ? 1 : 2;
        }

        HDC__* engine = docxInfo.engineDispatch;
        HPEN__* oldPen = null;
        HBRUSH__* oldBrush = null;
        // The pen is rounded to at least 1: a weight of 0.4 becomes 1. A line never gets a brush.
        HPEN__* pen = shapeProp.stroked ? SetDrawPen(engine, shapeProp.strokColor, (uint)Math.Max(1, Math.Round(strokeWeight)), strokeStyle, &oldPen) : null;
        HBRUSH__* brush = shapeProp.filled && !(element is V.Line) ? SetDrawBrush(engine, shapeProp.fillColor, 0, 0, &oldBrush) : null;
        if (element is V.Rectangle)
            AddDrawRectangle(engine, pen, brush, x, y, width, height);
        else if (element is V.Oval)
            AddDrawEllipse(engine, pen, brush, x, y, width, height);
        else if (element is V.RoundRectangle)
        {
            // arcsize: the corners' radius, a fraction of half the shorter side (fixed 1/65536 with "f")
            double arcSize = 0.2;
            // A value ending in "f" is divided by 65536, one ending in "%" by 100, and anything
            // else is used as it is. The corner is the fraction times the shorter side: 0.25 on a
            // shape 200 by 100 gives 25, passed as both corner sizes.
            if ((value = GetVmlAttribute(element, "arcsize")) != null)
                arcSize = value.EndsWith("f") ? dbUnits(docxInfo, value) / 65536 : value.EndsWith("%") ? dbUnits(docxInfo, value) / 100 : dbUnits(docxInfo, value);
            double corner = arcSize * Math.Min(width, height);
            AddDrawRoundRect(engine, pen, brush, x, y, width, height, corner, corner);
        }
        else if (element is V.Line)
        {
            // from / to: relative to where the style places the shape
            double[] from = GetVmlPoint(docxInfo, GetVmlAttribute(element, "from"));
            double[] to = GetVmlPoint(docxInfo, GetVmlAttribute(element, "to"));
            // A line is drawn only with a pen; an unstroked line draws nothing.
            if (pen != null)
                AddDrawLine(engine, pen, x + from[0], y + from[1], x + to[0], y + to[1]);
        }
        else
            DrawVmlPath(docxInfo, element, pen, brush, x, y, width, height);
        // The brush and pen are released after drawing, which also restores the ones that were
        // selected before.
        if (brush != null)
            FreeDrawBrush(engine, brush, &oldBrush);
        if (pen != null)
            FreeDrawPen(engine, pen, &oldPen);

        // The text box is drawn last, so its text lies over the fill.
        if (textBox != null)
            DrawVmlTextBox(docxInfo, element, textBox, pictStyle, x, y, null);
    }

    // a VML point "x,y" (lengths with units), default 0,0
    internal static double[] GetVmlPoint(DocxInfo docxInfo, string value)
    {
        double[] point = new double[2];
        if (value == null)
            return point;
        string[] xy = value.Split(',');
        // Parts beyond the second are ignored, and empty parts stay 0: "5," gives (5, 0).
        for (int i = 0; i < 2 && i < xy.Length; i++)
            if (xy[i].Trim().Length > 0)
                point[i] = dbUnits(docxInfo, xy[i].Trim());
        return point;
    }

    // a v:shape's path (its own or its v:shapetype's), read with GetVmlPathParameters in the shape's coordinate space (coordsize,
    // coordorigin) and drawn scaled into its box: moveto m/t, lineto l/r, curveto c/v (relative r, t, v), close x, end e
    internal static unsafe void DrawVmlPath(DocxInfo docxInfo, OpenXmlElement element, HPEN__* pen, HBRUSH__* brush, double x, double y, double width, double height)
    {
        string path = GetVmlAttribute(element, "path"), coordsize = GetVmlAttribute(element, "coordsize");
        string type = GetVmlAttribute(element, "type");
        DocxShapeType shapeType = null;
        // A type written as "#id" names a shape type. The kept list is searched first, then the
        // whole part, because a type given earlier in the document may sit in an element the
        // current pass never visited. A type found there is kept.
        if (type != null && type.StartsWith("#"))
        {
            for (DocxShapeType t = docxInfo.docxShapeType.first; t != null && shapeType == null; t = t.next)
                if (t.id == type.Substring(1))
                    shapeType = t;
            if (shapeType == null)
            {
                // a shape type given earlier in the document, on a page not drawn
                OpenXmlElement typeElement = element.Ancestors<OpenXmlPartRootElement>().First().Descendants<V.Shapetype>().FirstOrDefault(t => GetVmlAttribute(t, "id") == type.Substring(1));
                if (typeElement != null)
                    shapeType = GetDocxShapeType(docxInfo, typeElement);
            }
        }
        // The shape's own path wins over its type's path.
        if (path == null && shapeType != null)
            path = shapeType.path;
        // With no path at all, the box is drawn as a rectangle.
        if (path == null)
        {
            AddDrawRectangle(docxInfo.engineDispatch, pen, brush, x, y, width, height);
            return;
        }
        // The size defaults to 21600 by 21600, and the shape's own coordsize wins over its type's.
        // A size of 0 gives a scale of 1. A box 200 wide scales x by 200 / 21600, so a point at
        // 10800 lands at x + 100.
        double[] size = { 21600, 21600 };
        if (coordsize != null)
            size = GetVmlPoint(docxInfo, coordsize);
        else if (shapeType != null && shapeType.coordsize.useCoordSize)
            size = new[] { shapeType.coordsize.width, shapeType.coordsize.height };
        double[] origin = GetVmlPoint(docxInfo, GetVmlAttribute(element, "coordorigin"));
        double scaleX = size[0] != 0 ? width / size[0] : 1, scaleY = size[1] != 0 ? height / size[1] : 1;

        List<tagPOINT> points = new List<tagPOINT>();
        List<byte> types = new List<byte>();
        char[] chars = path.ToCharArray();
        double[] parameters = new double[6];
        double curX = 0, curY = 0;
        // A command stays in force for any further groups of numbers, and a path that starts with
        // numbers reads them as a moveto.
        char command = 'm';
        int pos = 0;
        while (pos < chars.Length)
        {
            while (pos < chars.Length && chars[pos] == ' ')
                pos++;
            if (pos >= chars.Length)
                break;
            if (IsVmlPathCommand(chars, pos))
            {
                // Two-letter commands are read by their first letter. The skipped second letter
                // and a command of '\0' make the numbers that follow be skipped one character at a
                // time, except q, which becomes a lineto.
                command = chars[pos++];
                // the two-letter commands: nf, ns (no fill, no stroke) and the arcs ae, al, at, ar, wa, wr, ha..hi are
                // left out (their numbers skipped), the quadrant curves qx, qy and qb go straight to their points
                if (command == 'n' || command == 'a' || command == 'w' || command == 'q' || command == 'h')
                {
                    command = command == 'q' ? 'l' : '\0';
                    pos++;
                    continue;
                }
                // x sets bit 1 on the last point. The type bytes have the values of Win32
                // PolyDraw's PT_CLOSEFIGURE (1), PT_LINETO (2), PT_BEZIERTO (4) and PT_MOVETO (6).
                if (command == 'x' && types.Count > 0)
                    types[types.Count - 1] |= 1;
                if (command == 'x' || command == 'e')
                    continue;
            }
            else if (command == 'x' || command == 'e' || command == '\0')
            {
                pos++;
                continue;
            }
            // A curve takes three points (two control points and an end), while the other commands
            // take one.
            int count = command == 'c' || command == 'v' ? 6 : 2;
            pos = GetVmlPathParameters(docxInfo, chars, pos, count, parameters);
            bool relative = command == 'r' || command == 't' || command == 'v';
            for (int k = 0; k < count; k += 2)
            {
                // Every point of a relative curve is offset from the current point as it stood
                // before the curve. From (100,100), "v 10,0,20,10,30,30" gives (110,100),
                // (120,110) and (130,130), and the current point becomes (130,130) only after the
                // last pair.
                double px = parameters[k] + (relative ? curX : 0), py = parameters[k + 1] + (relative ? curY : 0);
                tagPOINT point;
                point.x = (int)Math.Round(x + (px - origin[0]) * scaleX);
                point.y = (int)Math.Round(y + (py - origin[1]) * scaleY);
                points.Add(point);
                types.Add((byte)(command == 'm' || command == 't' ? 6 : count == 6 ? 4 : 2));
                if (k == count - 2)
                {
                    curX = px;
                    curY = py;
                }
            }
        }
        // A path that yields no points draws nothing, not even the fallback rectangle.
        if (points.Count == 0)
            return;
        tagPOINT[] pointArray = points.ToArray();
        byte[] typeArray = types.ToArray();
        fixed (tagPOINT* pPoints = pointArray)
        fixed (byte* pTypes = typeArray)
            AddDrawPolyDraw(docxInfo.engineDispatch, pen, brush, pPoints, pTypes, pointArray.Length, 0);
    }

    // a v:textbox's paragraphs laid out and drawn by ProcessTextBoxParagraphs inside the shape's box less the inset (a text box that goes on
    // from one before it starts where AddNextTextBox left that one's text), or only measured: their height and the inset's in
    // PDTEXTBOXCONTENTHEIGHT; the paragraph being drawn around it is kept, the body's wrapping pictures left outside
    internal static unsafe void DrawVmlTextBox(DocxInfo docxInfo, OpenXmlElement shape, V.TextBox textBox, DocxPictureStyle pictStyle, double x, double y, double* pdTextBoxContentHeight)
    {
        OpenXmlElement element = null;
        // The text starts at the first child of the text box's content. A kept DocxTextBox whose
        // id matches the shape or the text box replaces that start, and if several match, the last
        // one wins.
        TextBoxContent content = textBox.GetFirstChild<TextBoxContent>();
        if (content != null)
            element = content.GetFirstChild<OpenXmlElement>();
        string id = GetVmlAttribute(shape, "id"), textBoxId = GetVmlAttribute(textBox, "id");
        for (DocxTextBox linked = docxInfo.docxTextBox.first; linked != null; linked = linked.next)
            if (linked.id != null && (linked.id == id || linked.id == textBoxId))
                element = linked.element;
        // With no text, the function returns before any state is saved or changed.
        if (element == null)
            return;
        // inset: left, top, right, bottom (0.1in, 0.05in, 0.1in, 0.05in)
        double[] inset = { docxInfo.pageDPI / 10, docxInfo.pageDPI / 20, docxInfo.pageDPI / 10, docxInfo.pageDPI / 20 };
        string insetValue = GetVmlAttribute(textBox, "inset");
        if (insetValue != null)
        {
            string[] parts = insetValue.Split(',');
            for (int i = 0; i < 4 && i < parts.Length; i++)
                if (parts[i].Trim().Length > 0)
                    inset[i] = dbUnits(docxInfo, parts[i].Trim());
        }

        // the paragraph around: its lines, properties, position and flags
        DocxControls controls = docxInfo.controls;
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        // The surrounding paragraph's state is saved so it can be restored after the text box. For
        // the lines, only the list's fields are copied and the line objects are shared. The body's
        // wrap rectangles are copied and then cleared, so they do not narrow the lines inside the
        // box.
        DocxPrgLinePrLinkList savedLinePr = new DocxPrgLinePrLinkList();
        CopyPrgLinePrList(savedLinePr, linePr);
        DocxPrgPr savedPrgPr = new DocxPrgPr();
        DocxRunPr savedRunPr = new DocxRunPr();
        SetPrgPrAttribsFromPrgPr(savedPrgPr, docxInfo.docxPrgPr);
        SetRunPrAttribsFromRunPr(savedRunPr, docxInfo.docxRunPr);
        double[] savedControls = { controls.xPos, controls.yPos, controls.xPrgPos, controls.yStartPos, controls.paragraphHeight };
        bool isFirstLine = controls.isFirstLine, getPrgLinePr = docxInfo.flags.getPrgLinePr, isNum = docxInfo.flags.isNum;
        DocxNum curNum = docxInfo.docxCurNum;
        Dictionary<OpenXmlElement, RectDimensions> wrapRects = new Dictionary<OpenXmlElement, RectDimensions>(docxInfo.wrapRects);
        docxInfo.wrapRects.Clear();

        DocxSectPr sectPr = docxInfo.curSectPr;
        // xPrgPos is chosen so that marginLeft + curPosX + xPrgPos, the sum used by
        // WrapMeasuredLine and Character anchors, equals x plus the left inset.
        controls.xPrgPos = x + inset[0] - sectPr.marginLeft - sectPr.columns.curPosX;
        controls.yStartPos = y + inset[1];
        controls.yPos = 0;
        // The previous paragraph's spacing after, its style and its contextual spacing are cleared
        // so that nothing from the body affects the first paragraph in the box.
        linePr.prevPrgSpacingAfter = 0;
        linePr.prevPrgStyle = null;
        linePr.prevPrgContextualSpacing = false;
        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxInfo.docxPrgPrDefault);
        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxInfo.docxRunPrDefault);
        DocxPrgShapes docxPrgShapesText = new DocxPrgShapes();
        docxPrgShapesText.drawShapes = true;
        double height = pictStyle.height;
        // During layout the height excludes the top and bottom insets, and it is restored right
        // after. The width passed in excludes the left and right insets.
        pictStyle.height -= inset[1] + inset[3];
        // When measuring, no next text box is passed and the last argument is 1. When drawing,
        // pictStyle.nextTextbox is passed and the last argument is 0.
        ProcessTextBoxParagraphs(docxInfo, element, docxPrgShapesText, pictStyle.width - inset[0] - inset[2], pictStyle, pdTextBoxContentHeight == null ? pictStyle.nextTextbox : null, pdTextBoxContentHeight, pdTextBoxContentHeight == null ? 0 : 1);
        pictStyle.height = height;
        if (pdTextBoxContentHeight != null)
            *pdTextBoxContentHeight += inset[1] + inset[3];

        CopyPrgLinePrList(linePr, savedLinePr);
        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, savedPrgPr);
        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, savedRunPr);
        controls.xPos = savedControls[0];
        controls.yPos = savedControls[1];
        controls.xPrgPos = savedControls[2];
        controls.yStartPos = savedControls[3];
        controls.paragraphHeight = savedControls[4];
        controls.isFirstLine = isFirstLine;
        docxInfo.flags.getPrgLinePr = getPrgLinePr;
        docxInfo.flags.isNum = isNum;
        docxInfo.docxCurNum = curNum;
        // Any rectangles recorded inside the text box are dropped, and the body's rectangles are
        // put back.
        docxInfo.wrapRects.Clear();
        foreach (KeyValuePair<OpenXmlElement, RectDimensions> wrapRect in wrapRects)
            docxInfo.wrapRects[wrapRect.Key] = wrapRect.Value;
    }

    internal static void CopyPrgLinePrList(DocxPrgLinePrLinkList dst, DocxPrgLinePrLinkList src)
    {
        // Only the list's own fields are copied: first, last and curr remain references to the
        // same line objects. Of the flags, havePageBreak and inTable are copied.
        dst.first = src.first;
        dst.last = src.last;
        dst.curr = src.curr;
        dst.firstPrgLineNum = src.firstPrgLineNum;
        dst.lastPrgLineNum = src.lastPrgLineNum;
        dst.linesCount = src.linesCount;
        dst.nextIndex = src.nextIndex;
        dst.prgHeight = src.prgHeight;
        dst.prgWidth = src.prgWidth;
        dst.currPrgSpacingBefore = src.currPrgSpacingBefore;
        dst.currPrgSpacingAfter = src.currPrgSpacingAfter;
        dst.currPrgContextualSpacing = src.currPrgContextualSpacing;
        dst.prevPrgSpacingAfter = src.prevPrgSpacingAfter;
        dst.prevPrgStyle = src.prevPrgStyle;
        dst.currPrgStyle = src.currPrgStyle;
        dst.prevPrgContextualSpacing = src.prevPrgContextualSpacing;
        dst.flags.havePageBreak = src.flags.havePageBreak;
        dst.flags.inTable = src.flags.inTable;
    }
}
