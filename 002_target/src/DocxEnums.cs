// The part's own enums.
namespace DocXFilter
{
    /// <summary>
    /// Values count up from 0, so ENTERING_AND_EXITING (3) equals ENTERING | EXITING as a number,
    /// even though the enum has no Flags attribute.
    /// </summary>
    enum DocxParagraphBorderType
    {
        DOCX_PARAGRAPH_BORDER_NONE = 0,
        DOCX_PARAGRAPH_BORDER_ENTERING,
        DOCX_PARAGRAPH_BORDER_EXITING,
        DOCX_PARAGRAPH_BORDER_ENTERING_AND_EXITING
    }

    enum DocxCurrentPosition
    {
        NEW_PAGE = 0,
        iTable = 1,
        iParagraph = 2
    }

    enum DocxTextType
    {
        normalText = 0,
        textBoxText = 1
    }

    /// <summary>
    /// GetAnchorParagraphTop measures from the section's header height only for mainBody with
    /// normalText; text boxes, headers and footers start at yStartPos.
    /// </summary>
    enum DocxBodyType
    {
        mainBody = 0,
        header = 1,
        footer = 2
    }

    enum MsoPosition
    {
        msoPositionStatic = 0,
        msoPositionAbsolute = 1,
        msoPositionRelative = 2
    }

    enum MsoPositionHorizontal
    {
        msoPositionHorizontalAbsolute = 0,
        msoPositionHorizontalLeft,
        msoPositionHorizontalCenter,
        msoPositionHorizontalRight,
        msoPositionHorizontalInside,
        msoPositionHorizontalOutside
    }

    /// <summary>
    /// GetVmlShapePlace reads Page and Margin for the horizontal area and treats any other value as
    /// the current column; vertically, Line means the current line and any other value the
    /// paragraph top.
    /// </summary>
    enum MsoPositionRelative
    {
        msoPositionRelativeText = 0,
        msoPositionRelativePage,
        msoPositionRelativeMargin,
        msoPositionRelativeLine,
        msoPositionRelativeNone
    }

    enum PDFTOOLS_OBJECT_TYPE
    {
    }
}
