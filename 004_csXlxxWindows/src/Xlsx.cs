/*
 * Per-document state: the open spreadsheet, its options, the worksheet model, unmanaged dispatch
 * and filter pointers, scale factors and accumulated rotation and offsets. Only Options and
 * MySheet are created here; every other field starts at null or zero.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

internal class Xlsx
{
    public SpreadsheetDocument XlsxDoc;
    public XlsxOptions Options;
    public MyWorksheet MySheet;

    public unsafe _INFODISPATCH* pInfoDispatch;
    public unsafe _LOADDISPATCH* pLoadDispatch;
    public int bFromInfo;
    public int nTotalPages;

    public unsafe _MYFLTDATA* pfltData;
    public double dScaleFactorX;
    public double dScaleFactorY;

    public double dAccumRotation;
    public double dAccumOffsetX;
    public double dAccumOffsetY;

    /// <summary>
    /// These references are readonly, so each field always points to the same point object, but its
    /// x and y can still be changed, for example through op_Assign.
    /// </summary>
    public readonly XLSXPOINT ParentOrigin = new XLSXPOINT();
    public readonly XLSXPOINT ParentCenter = new XLSXPOINT();

    public unsafe HDC__* engineDispatchUtil;

    public Xlsx()
    {
        Options = new XlsxOptions();
        MySheet = new MyWorksheet();
    }
}
