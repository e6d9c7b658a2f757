using System;

namespace XlsxWindows {
    // The functions the dispatcher calls and the cell reference resolver (issue 5 evaluates them;
    // until then each leaves its result invalid, as the dispatcher does for the functions it has no body for).
    partial class FormulaEvaluator {
        int ResolveCellRef(XlsxExporter xlsx, ExcelValue arg, int index, int col, int row) { return (int)err.errOK; }
        int FnAND(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnCOLUMN(ExcelFunction fn, ref ExcelValue result, int col) { result = new ExcelValue(); return (int)err.errOK; }
        int FnCONCATENATE(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnCOUNTIF(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnDATEDIF(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnEVEN(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnFALSE(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnFIND(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnIF(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnIFERROR(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnINDEX(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnINT(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnISERR(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnISERROR(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnLEFT(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnMATCH(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnMAX(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) { result = new ExcelValue(); return (int)err.errOK; }
        int FnMEDIAN(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) { result = new ExcelValue(); return (int)err.errOK; }
        int FnMIN(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) { result = new ExcelValue(); return (int)err.errOK; }
        int FnMOD(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnNOT(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnNOW(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnODD(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnOR(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnRAND(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnROW(ExcelFunction fn, ref ExcelValue result, int row) { result = new ExcelValue(); return (int)err.errOK; }
        int FnSEARCH(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnSUM(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) { result = new ExcelValue(); return (int)err.errOK; }
        int FnTODAY(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnTRUE(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
        int FnWEEKDAY(ExcelFunction fn, ref ExcelValue result) { result = new ExcelValue(); return (int)err.errOK; }
    }
}
