/*
 * Evaluates worksheet functions for the formula evaluator: logical tests, text search, rounding,
 * aggregates, lookups and date arithmetic. Each function reads values already converted for it and
 * reports a spreadsheet error such as #VALUE! inside the result, keeping the integer return code
 * for wrong argument counts or shapes (errINVALIDARG) and failures while resolving cells.
 * GetNumber, GetText and GetBoolean return an error string or null, so calls chain with ?? and
 * stop at the first error. Functions taking a range regroup its flattened values with RangeArg,
 * while SUM, MAX, MIN and MEDIAN collect numbers through CollectValues into a RangeValues buffer.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace XlsxWindows {
    // The functions the dispatcher calls. Their arguments are in fn.processedArgs; an argument read from a reference
    // keeps its cellRef, and a range gives one value per cell sharing the range as cellRef (SUM, MAX, MIN and MEDIAN
    // get the range itself and read its cells). A value error goes in the result; the return code is errOK.
    partial class FormulaEvaluator {
        /// <summary>
        /// Each setter assigns a new ExcelValue instead of changing the object result points to, so
        /// a result that is one of the arguments itself (as FnIF and FnIFERROR return) is left
        /// untouched.
        /// </summary>
        static void SetError(ref ExcelValue result, string error) {
            result = new ExcelValue();
            result.type = ValueType.ERROR;
            result.strVal = error;
        }
        static void SetNumber(ref ExcelValue result, double number) {
            result = new ExcelValue();
            result.type = ValueType.DOUBLE;
            result.dVal = number;
        }
        static void SetBoolean(ref ExcelValue result, bool b) {
            result = new ExcelValue();
            result.type = ValueType.BOOLEAN;
            result.bVal = b ? 1 : 0;
        }

        // A value as a number: null, or the error it gives.
        string GetNumber(ExcelValue arg, out double number) {
            // number starts at 0, so EMPTY counts as 0 and every error path leaves 0. Booleans
            // give 1 or 0, text is parsed with m_culture ("abc" gives #VALUE!), and an error
            // argument passes its own code on, so #DIV/0! in an argument comes back as #DIV/0!.
            number = 0;
            switch (arg.type) {
                case ValueType.DOUBLE:
                    number = arg.dVal;
                    return null;
                case ValueType.BOOLEAN:
                    number = arg.bVal;
                    return null;
                case ValueType.EMPTY:
                    return null;
                case ValueType.STRING:
                    return Module1.TryParseDouble(arg.strVal, m_culture, out number) ? null : "#VALUE!";
                case ValueType.ERROR:
                    return arg.strVal;
                default:
                    return "#VALUE!";
            }
        }
        string GetText(ExcelValue arg, out string text) {
            // Appends arg to an empty string with the & operator, so numbers and booleans turn
            // into text just as in ="" & x; if the concatenation leaves an error, its text is
            // returned as the error.
            ExcelValue value = new ExcelValue();
            value.type = ValueType.STRING;
            value.strVal = "";
            OpConcatenation(value, arg);
            text = value.strVal;
            return (value.type == ValueType.ERROR) ? value.strVal : null;
        }
        string GetBoolean(ExcelValue arg, out bool b) {
            b = false;
            // Text counts only as TRUE or FALSE in any case; "yes" gives #VALUE!. Every other kind
            // goes through GetNumber, where any nonzero number is true: 0.5 is TRUE, an empty
            // value FALSE.
            if (arg.type == ValueType.STRING) {
                b = string.Compare(arg.strVal, "TRUE", true, m_culture) == 0;
                return (b || string.Compare(arg.strVal, "FALSE", true, m_culture) == 0) ? null : "#VALUE!";
            }
            double number;
            string error = GetNumber(arg, out number);
            b = number != 0;
            return error;
        }
        // The arguments from 'first' that came from one range (or the one value there).
        static List<ExcelValue> RangeArg(ExcelFunction fn, int first) {
            List<ExcelValue> values = new List<ExcelValue>();
            // The first argument is always taken; later ones join only while the first is a
            // multi-cell reference and they carry that same cellRef. For MATCH(5, A1:A3, 0)
            // processedArgs is [5, A1, A2, A3, 0], RangeArg(fn, 1) returns three values and the
            // match type is found at index array.Count + 1 = 4.
            values.Add(fn.processedArgs[first]);
            for (int i = first + 1; fn.processedArgs[first].cellRef != null && fn.processedArgs[first].cellRef.isSingleCell == 0 && i < fn.processedArgs.Count && fn.processedArgs[i].cellRef == fn.processedArgs[first].cellRef; i++)
                values.Add(fn.processedArgs[i]);
            return values;
        }
        // Excel's wildcards (* ? and ~ before one of them) as a case-insensitive pattern.
        static Regex WildcardPattern(string pattern, bool whole) {
            // The alternatives are tried in order: an escaped pair (~*, ~?, ~~) becomes its
            // literal second character, a lone * or ? becomes .* or ., runs of other characters
            // are escaped, and a ~ before anything else stays literal. "a~*b?" becomes a\*b. and,
            // with whole, ^a\*b.$.
            string expression = Regex.Replace(pattern, @"~[*?~]|[*?]|[^*?~]+|~", m => (m.Value == "*") ? ".*" : (m.Value == "?") ? "." : Regex.Escape((m.Value.Length == 2 && m.Value[0] == '~') ? m.Value.Substring(1) : m.Value));
            // whole anchors the pattern for COUNTIF and MATCH, where the entire cell must match;
            // SEARCH leaves it open to find the pattern anywhere. Singleline lets . and .* match
            // line breaks.
            return new Regex(whole ? "^" + expression + "$" : expression, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }
        // Compares two values of one kind (number, text case-insensitive, boolean): -1, 0, 1, or null when the kinds differ.
        int? CompareValues(ExcelValue a, ExcelValue b) {
            // Values of different kinds never compare, so the number 5 and the text "5" are not
            // equal; errors compare by their text and two empty values compare as equal.
            if (a.type != b.type)
                return null;
            switch (a.type) {
                case ValueType.DOUBLE:
                    return a.dVal.CompareTo(b.dVal);
                case ValueType.BOOLEAN:
                    return a.bVal.CompareTo(b.bVal);
                case ValueType.STRING: case ValueType.ERROR:
                    return Math.Sign(string.Compare(a.strVal, b.strVal, true, m_culture));
                default:
                    return 0;
            }
        }

        int FnAND(ExcelFunction fn, ref ExcelValue result) {
            return AndOr(fn, ref result, true);
        }
        int FnOR(ExcelFunction fn, ref ExcelValue result) {
            return AndOr(fn, ref result, false);
        }
        // Text and empty cells of references are skipped; no logical value at all gives #VALUE!.
        int AndOr(ExcelFunction fn, ref ExcelValue result, bool and) {
            int count = 0;
            // Starts from the identity of the operation, true for AND and false for OR, so one
            // logical value decides alone.
            bool value = and;
            foreach (ExcelValue arg in fn.processedArgs) {
                bool b;
                // Only text and empties read from cells are skipped; the same text typed as an
                // argument still goes to GetBoolean, where "TRUE" counts and "abc" gives #VALUE!.
                if (arg.cellRef != null && (arg.type == ValueType.STRING || arg.type == ValueType.EMPTY))
                    continue;
                string error = GetBoolean(arg, out b);
                // The first error ends the scan and becomes the result, even if a later argument
                // would decide the outcome.
                if (error != null) {
                    SetError(ref result, error);
                    return (int)err.errOK;
                }
                value = and ? (value && b) : (value || b);
                count++;
            }
            if (count == 0)
                SetError(ref result, "#VALUE!");
            else
                SetBoolean(ref result, value);
            return (int)err.errOK;
        }
        int FnNOT(ExcelFunction fn, ref ExcelValue result) {
            bool b;
            if (fn.processedArgs.Count != 1)
                return (int)err.errINVALIDARG;
            string error = GetBoolean(fn.processedArgs[0], out b);
            if (error != null)
                SetError(ref result, error);
            else
                SetBoolean(ref result, !b);
            return (int)err.errOK;
        }
        int FnTRUE(ExcelFunction fn, ref ExcelValue result) {
            SetBoolean(ref result, true);
            return (int)err.errOK;
        }
        int FnFALSE(ExcelFunction fn, ref ExcelValue result) {
            SetBoolean(ref result, false);
            return (int)err.errOK;
        }
        int FnIF(ExcelFunction fn, ref ExcelValue result) {
            bool b;
            if (fn.processedArgs.Count < 1 || fn.processedArgs.Count > 3)
                return (int)err.errINVALIDARG;
            string error = GetBoolean(fn.processedArgs[0], out b);
            // A missing branch leaves result null, and the check below then returns the condition
            // itself: IF(FALSE, 1) gives FALSE and IF(TRUE) gives TRUE.
            if (error != null)
                SetError(ref result, error);
            else if (b)
                result = (fn.processedArgs.Count > 1) ? fn.processedArgs[1] : null;
            else
                result = (fn.processedArgs.Count > 2) ? fn.processedArgs[2] : null;
            if (result == null)
                SetBoolean(ref result, b);
            return (int)err.errOK;
        }
        int FnIFERROR(ExcelFunction fn, ref ExcelValue result) {
            if (fn.processedArgs.Count != 2)
                return (int)err.errINVALIDARG;
            // Returns the argument object itself; any error kind, #N/A included, selects the
            // fallback.
            result = (fn.processedArgs[0].type == ValueType.ERROR) ? fn.processedArgs[1] : fn.processedArgs[0];
            return (int)err.errOK;
        }
        int FnISERR(ExcelFunction fn, ref ExcelValue result) {
            if (fn.processedArgs.Count < 1)
                return (int)err.errINVALIDARG;
            // ISERR is ISERROR without #N/A: ISERR of #N/A is FALSE, ISERROR of #N/A is TRUE.
            SetBoolean(ref result, fn.processedArgs[0].type == ValueType.ERROR && fn.processedArgs[0].strVal != "#N/A");
            return (int)err.errOK;
        }
        int FnISERROR(ExcelFunction fn, ref ExcelValue result) {
            if (fn.processedArgs.Count < 1)
                return (int)err.errINVALIDARG;
            SetBoolean(ref result, fn.processedArgs[0].type == ValueType.ERROR);
            return (int)err.errOK;
        }

        int FnCONCATENATE(ExcelFunction fn, ref ExcelValue result) {
            // One accumulator collects every argument in turn through the & operator; with no
            // arguments the result is "".
            ExcelValue text = new ExcelValue();
            text.type = ValueType.STRING;
            text.strVal = "";
            foreach (ExcelValue arg in fn.processedArgs)
                OpConcatenation(text, arg);
            result = text;
            return (int)err.errOK;
        }
        int FnLEFT(ExcelFunction fn, ref ExcelValue result) {
            string text;
            double count = 1;
            if (fn.processedArgs.Count < 1 || fn.processedArgs.Count > 2)
                return (int)err.errINVALIDARG;
            // The text is converted first, so its error wins over one in the count; the count
            // defaults to 1 when omitted.
            string error = GetText(fn.processedArgs[0], out text) ?? ((fn.processedArgs.Count > 1) ? GetNumber(fn.processedArgs[1], out count) : null);
            if (error == null && count < 0)
                error = "#VALUE!";
            if (error != null) {
                SetError(ref result, error);
                return (int)err.errOK;
            }
            result = new ExcelValue();
            result.type = ValueType.STRING;
            // The count is floored and capped at the text length: LEFT("abc", 2.9) gives "ab",
            // LEFT("abc", 10) gives "abc" and LEFT("abc", 0) gives "".
            result.strVal = text.Substring(0, (int)Math.Min(Math.Floor(count), text.Length));
            return (int)err.errOK;
        }
        int FnFIND(ExcelFunction fn, ref ExcelValue result) {
            return FindSearch(fn, ref result, false);
        }
        int FnSEARCH(ExcelFunction fn, ref ExcelValue result) {
            return FindSearch(fn, ref result, true);
        }
        // FIND: case-sensitive, no wildcards; SEARCH: case-insensitive, with wildcards. 1-based position or #VALUE!.
        int FindSearch(ExcelFunction fn, ref ExcelValue result, bool search) {
            string find, within = null;
            double start = 1;
            if (fn.processedArgs.Count < 2 || fn.processedArgs.Count > 3)
                return (int)err.errINVALIDARG;
            // within stays null only when an error is already set, and the condition below checks
            // error first, so within.Length is read only after a successful conversion.
            string error = GetText(fn.processedArgs[0], out find) ?? GetText(fn.processedArgs[1], out within) ?? ((fn.processedArgs.Count > 2) ? GetNumber(fn.processedArgs[2], out start) : null);
            int position = -1;
            // start must lie between 1 and the text length, with 1 still allowed on empty text, so
            // FIND("", "") gives 1; a fractional start is truncated, 2.7 acting as 2, and a start
            // past the end gives #VALUE!.
            if (error == null && start >= 1 && (int)start <= Math.Max(within.Length, 1)) {
                if (search) {
                    // The search begins at start - 1, but match.Index and IndexOf both count from
                    // the beginning of the text, so the position is absolute rather than relative
                    // to start.
                    Match match = WildcardPattern(find, false).Match(within, (int)start - 1);
                    position = match.Success ? match.Index : -1;
                } else {
                    position = within.IndexOf(find, (int)start - 1, StringComparison.Ordinal);
                }
            }
            if (error != null || position < 0)
                SetError(ref result, error ?? "#VALUE!");
            else
                SetNumber(ref result, position + 1);
            return (int)err.errOK;
        }

        int FnINT(ExcelFunction fn, ref ExcelValue result) {
            // Floors rather than truncates, so INT(-2.5) gives -3.
            return Rounding(fn, ref result, x => Math.Floor(x));
        }
        int FnEVEN(ExcelFunction fn, ref ExcelValue result) {
            // Rounds away from zero to the next even number: 3 gives Ceiling(1.5) * 2 = 4, -3
            // gives -4, and 0 stays 0 because its sign is 0.
            return Rounding(fn, ref result, x => Math.Sign(x) * (Math.Ceiling(Math.Abs(x) / 2) * 2));
        }
        int FnODD(ExcelFunction fn, ref ExcelValue result) {
            // Rounds away from zero to the next odd number: 2 gives Ceiling(1.5) * 2 - 1 = 3, 3
            // stays 3, -2 gives -3, and 0 gives Ceiling(0.5) * 2 - 1 = 1.
            return Rounding(fn, ref result, x => (x < 0) ? -(Math.Ceiling((-x + 1) / 2) * 2 - 1) : Math.Ceiling((x + 1) / 2) * 2 - 1);
        }
        int Rounding(ExcelFunction fn, ref ExcelValue result, Func<double, double> round) {
            double number;
            if (fn.processedArgs.Count != 1)
                return (int)err.errINVALIDARG;
            string error = GetNumber(fn.processedArgs[0], out number);
            if (error != null)
                SetError(ref result, error);
            else
                SetNumber(ref result, round(number));
            return (int)err.errOK;
        }
        int FnMOD(ExcelFunction fn, ref ExcelValue result) {
            double number, divisor = 0;
            if (fn.processedArgs.Count != 2)
                return (int)err.errINVALIDARG;
            string error = GetNumber(fn.processedArgs[0], out number) ?? GetNumber(fn.processedArgs[1], out divisor);
            if (error == null && divisor == 0)
                error = "#DIV/0!";
            if (error != null)
                SetError(ref result, error);
            else
                SetNumber(ref result, number - divisor * Math.Floor(number / divisor));
            return (int)err.errOK;
        }
        int FnRAND(ExcelFunction fn, ref ExcelValue result) {
            SetNumber(ref result, Module1.rand() / 32768.0);
            return (int)err.errOK;
        }

        // The numbers of the arguments for SUM, MAX, MIN, MEDIAN: in references only numbers count; given values are
        // converted (TRUE = 1, "3" = 3). An error found goes to result.
        int CollectValues(XlsxExporter xlsx, ExcelFunction fn, RangeValues values, ref ExcelValue result, int index, int col, int row) {
            // A null result means no error was found; the aggregate functions test result != null
            // after the call to tell an error from a normal finish.
            result = null;
            foreach (ExcelValue arg in fn.processedArgs) {
                List<ExcelValue> cells = new List<ExcelValue>();
                // A reference still marked VT_Invalid is a range left unevaluated: its cells are
                // listed by RangeCells and each resolved with ResolveCell, and the first failing
                // code aborts the whole function.
                if (arg.cellRef != null && arg.type == ValueType.VT_Invalid) {
                    MyWorksheet sheet;
                    foreach (string cellName in RangeCells(xlsx, arg.cellRef, out sheet)) {
                        ExcelValue cellValue = new ExcelValue();
                        // Marking each cell with the reference makes it count as a cell in the
                        // filter below.
                        cellValue.cellRef = arg.cellRef;
                        int code = ResolveCell(xlsx, sheet, cellName, cellValue);
                        if (code != (int)err.errOK)
                            return code;
                        cells.Add(cellValue);
                    }
                } else {
                    cells.Add(arg);
                }
                foreach (ExcelValue cell in cells) {
                    double number;
                    // Cells of references contribute only numbers and errors, so text, booleans
                    // and empties in a range are skipped, while values given directly are
                    // converted: SUM("3", TRUE) gives 4 and SUM("x") gives #VALUE!.
                    if (cell.cellRef != null && cell.type != ValueType.DOUBLE && cell.type != ValueType.ERROR)
                        continue;
                    string error = GetNumber(cell, out number);
                    if (error != null) {
                        SetError(ref result, error);
                        return (int)err.errOK;
                    }
                    // Any return of AddValue other than 1 is reported as running out of memory.
                    if (values.AddValue(number) != 1)
                        return (int)err.errOUTOFMEMORY;
                }
            }
            return (int)err.errOK;
        }
        int FnSUM(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) {
            RangeValues values = new RangeValues();
            int code = CollectValues(xlsx, fn, values, ref result, index, col, row);
            // Returns straight away on a failed code or when CollectValues already put an error in
            // result.
            if (code != (int)err.errOK || result != null)
                return code;
            double sum = 0;
            for (int i = 0; i < values.count; i++)
                sum += values.values[i];
            SetNumber(ref result, sum);
            return (int)err.errOK;
        }
        int FnMAX(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) {
            RangeValues values = new RangeValues();
            int code = CollectValues(xlsx, fn, values, ref result, index, col, row);
            if (code != (int)err.errOK || result != null)
                return code;
            // After sorting in ascending order the maximum is the last value; with no numbers the
            // result is 0.
            values.SortValues();
            SetNumber(ref result, (values.count > 0) ? values.values[values.count - 1] : 0);
            return (int)err.errOK;
        }
        int FnMIN(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) {
            RangeValues values = new RangeValues();
            int code = CollectValues(xlsx, fn, values, ref result, index, col, row);
            if (code != (int)err.errOK || result != null)
                return code;
            values.SortValues();
            // Same as MAX but takes the first sorted value; no numbers also gives 0.
            SetNumber(ref result, (values.count > 0) ? values.values[0] : 0);
            return (int)err.errOK;
        }
        int FnMEDIAN(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) {
            RangeValues values = new RangeValues();
            int code = CollectValues(xlsx, fn, values, ref result, index, col, row);
            if (code != (int)err.errOK || result != null)
                return code;
            values.SortValues();
            // No numbers gives #NUM!. An odd count takes the middle value, {1, 3, 9} giving the
            // value at index 1, 3; an even count averages the two middle ones, {1, 3, 5, 9} giving
            // (3 + 5) / 2 = 4.
            if (values.count == 0)
                SetError(ref result, "#NUM!");
            else if (values.count % 2 == 1)
                SetNumber(ref result, values.values[values.count / 2]);
            else
                SetNumber(ref result, (values.values[values.count / 2 - 1] + values.values[values.count / 2]) / 2);
            return (int)err.errOK;
        }

        // COUNTIF(range, criteria): criteria a value, or text with an operator (= <> < > <= >=) before a number,
        // TRUE/FALSE, an error or text (with wildcards for = and <>); "" and "=" count empty cells, "<>" the others.
        int FnCOUNTIF(ExcelFunction fn, ref ExcelValue result) {
            if (fn.processedArgs.Count < 2)
                return (int)err.errINVALIDARG;
            // The criteria is the last argument and every argument before it is a range cell. A
            // non-text criteria is compared as it stands with "=".
            ExcelValue criteria = fn.processedArgs[fn.processedArgs.Count - 1], target = criteria;
            string op = "=";
            if (criteria.type == ValueType.STRING) {
                string text = criteria.strVal;
                // Two-character operators are tried before their one-character prefixes, so "<=5"
                // is read as <= and 5, not as < and "=5".
                foreach (string prefix in new string[] { "<=", ">=", "<>", "<", ">", "=" }) {
                    if (text.StartsWith(prefix)) {
                        op = prefix;
                        text = text.Substring(prefix.Length);
                        break;
                    }
                }
                target = new ExcelValue();
                target.type = ValueType.STRING;
                target.strVal = text;
                // The text after the operator is classified in order: empty, a number, TRUE or
                // FALSE, a known error code, otherwise plain text. ">=10" becomes >= with the
                // number 10.
                if (text.Length == 0) {
                    target.type = ValueType.EMPTY;
                } else if (Module1.TryParseDouble(text, m_culture, out target.dVal)) {
                    target.type = ValueType.DOUBLE;
                } else if (string.Compare(text, "TRUE", true, m_culture) == 0 || string.Compare(text, "FALSE", true, m_culture) == 0) {
                    target.type = ValueType.BOOLEAN;
                    // Only "TRUE" has four characters, which tells it from "FALSE".
                    target.bVal = (text.Length == 4) ? 1 : 0;
                } else if (m_errorValueTable.ContainsKey(text.ToUpperInvariant())) {
                    target.type = ValueType.ERROR;
                    target.strVal = text.ToUpperInvariant();
                }
            }
            int count = 0;
            for (int i = 0; i < fn.processedArgs.Count - 1; i++) {
                ExcelValue cell = fn.processedArgs[i];
                bool match;
                if (target.type == ValueType.EMPTY) {
                    // Empty cells always count as empty, but a cell holding empty text only when
                    // the criteria itself was "", not "=". "<>" counts all the others; any other
                    // operator before empty text, such as "<", counts nothing.
                    bool empty = cell.type == ValueType.EMPTY || (cell.type == ValueType.STRING && cell.strVal.Length == 0 && criteria.type == ValueType.STRING && criteria.strVal.Length == 0);
                    match = (op == "<>") ? !empty : (op == "=" && empty);
                } else if (target.type == ValueType.STRING && cell.type == ValueType.STRING && (op == "=" || op == "<>")) {
                    // Text against text with = or <> uses the anchored wildcard pattern: "a*"
                    // counts "apple" and "A", and "<>a*" counts everything else that is text.
                    match = WildcardPattern(target.strVal, true).IsMatch(cell.strVal) == (op == "=");
                } else {
                    int? compare = CompareValues(cell, target);
                    // Kinds that cannot be compared count only for <>, so ">5" never counts text
                    // cells while "<>5" does.
                    if (compare == null)
                        match = op == "<>";
                    else
                        match = (op == "=") ? compare == 0 : (op == "<>") ? compare != 0 : (op == "<") ? compare < 0 : (op == ">") ? compare > 0 : (op == "<=") ? compare <= 0 : compare >= 0;
                }
                if (match)
                    count++;
            }
            SetNumber(ref result, count);
            return (int)err.errOK;
        }
        // INDEX(array, row, [column]): 1-based; a single row or column takes one number; outside gives #REF!.
        int FnINDEX(ExcelFunction fn, ref ExcelValue result) {
            if (fn.processedArgs.Count < 2)
                return (int)err.errINVALIDARG;
            List<ExcelValue> array = RangeArg(fn, 0);
            // After the array, exactly one or two index numbers must follow.
            if (fn.processedArgs.Count < array.Count + 1 || fn.processedArgs.Count > array.Count + 2)
                return (int)err.errINVALIDARG;
            int columns = 1;
            ChartsWindows.CellRange range = fn.processedArgs[0].cellRef;
            if (range != null && range.isSingleCell == 0)
                columns = (int)Math.Abs((long)range.cellRange[1].col - range.cellRange[0].col) + 1;
            int rows = array.Count / columns;
            double rowNumber, columnNumber = 0;
            string error = GetNumber(fn.processedArgs[array.Count], out rowNumber) ?? ((fn.processedArgs.Count > array.Count + 1) ? GetNumber(fn.processedArgs[array.Count + 1], out columnNumber) : null);
            // With a single index, a one-row array takes it as the column, so INDEX(A1:C1, 2)
            // reads row 1 column 2; a one-column array takes it as the row; a two-dimensional
            // array gives #REF!.
            if (error == null && fn.processedArgs.Count == array.Count + 1) {
                if (rows == 1) {
                    columnNumber = rowNumber;
                    rowNumber = 1;
                } else if (columns == 1) {
                    columnNumber = 1;
                } else {
                    error = "#REF!";
                }
            }
            int r = (int)rowNumber, c = (int)columnNumber;
            // A zero index on a dimension of size 1 is taken as 1.
            if (error == null && (rows == 1 && r == 0))
                r = 1;
            if (error == null && (columns == 1 && c == 0))
                c = 1;
            if (error == null && (r < 1 || r > rows || c < 1 || c > columns))
                error = (r < 0 || c < 0) ? "#VALUE!" : "#REF!";
            if (error != null) {
                SetError(ref result, error);
                return (int)err.errOK;
            }
            // The values are stored row by row: in B2:D5, row 2 column 3 is (2 - 1) * 3 + (3 - 1)
            // = 5.
            ExcelValue found = array[(r - 1) * columns + (c - 1)];
            // Only the kind and the values are copied into the new result; the cell reference is
            // not carried over.
            result = new ExcelValue();
            result.type = found.type;
            result.bVal = found.bVal;
            result.dVal = found.dVal;
            result.strVal = found.strVal;
            return (int)err.errOK;
        }
        // MATCH(value, array, [type]): 0 the first equal (text with wildcards), 1 (default) the last value <= it in
        // ascending order, -1 the last value >= it in descending order; the 1-based position or #N/A.
        int FnMATCH(ExcelFunction fn, ref ExcelValue result) {
            if (fn.processedArgs.Count < 2)
                return (int)err.errINVALIDARG;
            ExcelValue lookup = fn.processedArgs[0];
            List<ExcelValue> array = RangeArg(fn, 1);
            double type = 1;
            // An error in the lookup value comes first; the optional type is read after the whole
            // array.
            string error = (lookup.type == ValueType.ERROR) ? lookup.strVal : (fn.processedArgs.Count > array.Count + 1) ? GetNumber(fn.processedArgs[array.Count + 1], out type) : null;
            if (error != null) {
                SetError(ref result, error);
                return (int)err.errOK;
            }
            int position = -1;
            for (int i = 0; i < array.Count; i++) {
                int? compare = CompareValues(array[i], lookup);
                // Type 0 stops at the first equal value of the same kind, matching text by its
                // anchored wildcard pattern.
                if (type == 0) {
                    if (compare != null && (lookup.type == ValueType.STRING ? WildcardPattern(lookup.strVal, true).IsMatch(array[i].strVal) : compare == 0)) {
                        position = i;
                        break;
                    }
                } else if (compare != null) {
                    // Any positive type assumes ascending order and any negative descending, and
                    // the scan stops at the first value past the lookup, keeping the last one
                    // before it. Type 1 in {1, 3, 5, 7} for 4 stops at 5 and returns 2; type -1 in
                    // {9, 7, 5} for 6 stops at 5 and returns 2. Values of another kind are stepped
                    // over.
                    if ((type > 0) ? compare > 0 : compare < 0)
                        break;
                    position = i;
                }
            }
            if (position < 0)
                SetError(ref result, "#N/A");
            else
                SetNumber(ref result, position + 1);
            return (int)err.errOK;
        }
        int FnCOLUMN(ExcelFunction fn, ref ExcelValue result, int col) {
            // Without an argument the formula's own column is returned; with one, it must be a
            // reference and the column of its first corner is used. A plain value gives
            // errINVALIDARG.
            if (fn.processedArgs.Count > 0 && fn.processedArgs[0].cellRef == null)
                return (int)err.errINVALIDARG;
            SetNumber(ref result, (fn.processedArgs.Count > 0) ? fn.processedArgs[0].cellRef.cellRange[0].col : col);
            return (int)err.errOK;
        }
        int FnROW(ExcelFunction fn, ref ExcelValue result, int row) {
            if (fn.processedArgs.Count > 0 && fn.processedArgs[0].cellRef == null)
                return (int)err.errINVALIDARG;
            SetNumber(ref result, (fn.processedArgs.Count > 0) ? fn.processedArgs[0].cellRef.cellRange[0].row : row);
            return (int)err.errOK;
        }

        // Dates are Excel serial numbers: 1 = 1900-01-01, with Excel's 29 February 1900 (serial 60).
        static DateTime SerialToDate(double serial) {
            // FromOADate counts from 30 December 1899, so serials below 61 move up by one day to
            // make room for Excel's 29 February: serial 1 becomes OA date 2, while serials 60 and
            // 61 both land on 1 March.
            return DateTime.FromOADate((serial < 61) ? serial + 1 : serial);
        }
        int FnNOW(ExcelFunction fn, ref ExcelValue result) {
            // The OA date is used unshifted, which matches the serials from 61 on; NOW keeps the
            // local time of day as a fraction, while TODAY's fraction is zero.
            SetNumber(ref result, DateTime.Now.ToOADate());
            return (int)err.errOK;
        }
        int FnTODAY(ExcelFunction fn, ref ExcelValue result) {
            SetNumber(ref result, DateTime.Today.ToOADate());
            return (int)err.errOK;
        }
        // WEEKDAY(serial, [type]): 1 or 17 Sunday = 1, 2 or 11 Monday = 1, 3 Monday = 0, 12-16 Tuesday..Saturday = 1.
        int FnWEEKDAY(ExcelFunction fn, ref ExcelValue result) {
            double serial, type = 1;
            if (fn.processedArgs.Count < 1 || fn.processedArgs.Count > 2)
                return (int)err.errINVALIDARG;
            string error = GetNumber(fn.processedArgs[0], out serial) ?? ((fn.processedArgs.Count > 1) ? GetNumber(fn.processedArgs[1], out type) : null);
            // Weekday with 0 = Sunday, counted from serial 1 as a Sunday: serial 45000 gives
            // (45000 + 6) % 7 = 3, a Wednesday. The switch sets first to the weekday counted as 1
            // (as 0 for type 3); an unlisted type leaves -1, which gives #NUM!.
            int day = (int)((Math.Floor(serial) + 6) % 7), first = -1;    // 0 = Sunday
            switch ((int)type) {
                case 1: case 17: first = 0; break;
                case 2: case 11: first = 1; break;
                case 3: first = 1; break;
                case 12: case 13: case 14: case 15: case 16: first = (int)type - 10; break;
            }
            if (error == null && (serial < 0 || first < 0))
                error = "#NUM!";
            if (error != null)
                SetError(ref result, error);
            else
                SetNumber(ref result, (day - first + 7) % 7 + (((int)type == 3) ? 0 : 1));
            return (int)err.errOK;
        }
        // DATEDIF(start, end, unit): Y, M, D, MD, YM, YD; the days of the month before the end borrowed with BorrowMonth.
        unsafe int FnDATEDIF(ExcelFunction fn, ref ExcelValue result) {
            double startSerial, endSerial = 0;
            string unit = null;
            if (fn.processedArgs.Count != 3)
                return (int)err.errINVALIDARG;
            // The unit is converted only after both serials; a start after the end or a negative
            // start gives #NUM!.
            string error = GetNumber(fn.processedArgs[0], out startSerial) ?? GetNumber(fn.processedArgs[1], out endSerial) ?? GetText(fn.processedArgs[2], out unit);
            if (error == null && (startSerial > endSerial || startSerial < 0))
                error = "#NUM!";
            if (error != null) {
                SetError(ref result, error);
                return (int)err.errOK;
            }
            // Flooring drops the time of day so only whole days are compared.
            DateTime start = SerialToDate(Math.Floor(startSerial)), end = SerialToDate(Math.Floor(endSerial));
            int year = end.Year, month = end.Month, day = end.Day;
            // Only when the end's day falls before the start's day is a month borrowed, so that
            // month is not yet counted as complete.
            if (day < start.Day)
                Module1.BorrowMonth(&year, &month, &day);
            // A year is borrowed as well when the month went below the start month. From day 20 of
            // month 3 in one year to day 5 of month 5 in the next: a month is borrowed (month 4),
            // no year, so Y gives 1, M gives 13 and YM 1.
            if (month < start.Month) {
                year--;
                month += 12;
            }
            switch (unit.ToUpperInvariant()) {
                case "Y": SetNumber(ref result, year - start.Year); break;
                case "M": SetNumber(ref result, (year - start.Year) * 12 + month - start.Month); break;
                case "D": SetNumber(ref result, Math.Floor(endSerial) - Math.Floor(startSerial)); break;
                case "MD": SetNumber(ref result, day - start.Day); break;
                case "YM": SetNumber(ref result, month - start.Month); break;
                case "YD":
                    // The start's anniversary in the last year not after the end is built from the
                    // first of the month plus days, so a 29 February start rolls into 1 March in a
                    // year without one instead of forming an invalid date.
                    int shiftedYear = (end.Month > start.Month || (end.Month == start.Month && end.Day >= start.Day)) ? end.Year : end.Year - 1;
                    SetNumber(ref result, (end - new DateTime(shiftedYear, start.Month, 1).AddDays(start.Day - 1)).Days);
                    break;
                // The unit is upper-cased first, so "ym" works; any other unit gives #NUM!.
                default: SetError(ref result, "#NUM!"); break;
            }
            return (int)err.errOK;
        }
    }
}
