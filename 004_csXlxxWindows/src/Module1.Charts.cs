using System;

// The chart drawing functions that DrawChartPart, ApplyShapeFill and the Free* functions call
// (issue 6 draws the charts; until then nothing is drawn and nothing is held inside the native records).
internal partial class Module1
{
    internal static unsafe int DrawChart(DocumentFormat.OpenXml.Drawing.Charts.ChartSpace chartSpace, ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engineDispatch, L_RECTD* chartRect)
    {
        return 1;
    }

    internal static unsafe int DrawPie3DChart(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engineDispatch, DocumentFormat.OpenXml.Drawing.Charts.ChartSpace chartSpace, L_RECTD* chartRect, double scale)
    {
        return 1;
    }

    internal static unsafe int ApplySolidFill(ChartsWindows.GeneralProperties chartStruct, DocumentFormat.OpenXml.Drawing.SolidFill solidFill, tagLOGBRUSH* pMyBrush)
    {
        return 0;
    }

    internal static unsafe int ApplyGradientFill(ChartsWindows.GeneralProperties chartStruct, DocumentFormat.OpenXml.Drawing.GradientFill gradientFill, tagLOGBRUSH* pMyBrush)
    {
        return 0;
    }

    internal static unsafe void ReleaseTitle(ChartsWindows.Title* p)
    {
    }

    internal static unsafe void ReleaseChartData(ChartsWindows.ChartData* p)
    {
    }

    internal static unsafe void ReleaseDifferentialStyles(XlsxWindows.DifferentialStyle* p, uint flags)
    {
    }
}
