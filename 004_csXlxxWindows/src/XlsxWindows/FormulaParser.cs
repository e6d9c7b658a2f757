/*
 * Evaluates spreadsheet formulas read from an xlsx workbook. EvaluateSheet walks the formula cells
 * of one sheet, and EvaluateCell evaluates each of them, recursively evaluating any formula cells
 * they refer to. EvaluateCell caches each result under a "sheet!CELL" key, guards against cycles
 * and switches m_currSheet, which it restores afterwards. Evaluate parses the text with Parse,
 * which keeps a stack of open functions and parentheses and reduces each argument with
 * ReduceSegments by operator precedence. References stay unresolved until an operator, an argument
 * end or the final result needs a value; then ResolveValue, ResolveCellRef and ResolveCell read
 * the cell values through a cell table built lazily for each sheet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ChartsWindows;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using CellFormula = DocumentFormat.OpenXml.Spreadsheet.CellFormula;
using CellValues = DocumentFormat.OpenXml.Spreadsheet.CellValues;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Sheet = DocumentFormat.OpenXml.Spreadsheet.Sheet;
using SharedStringItem = DocumentFormat.OpenXml.Spreadsheet.SharedStringItem;
using WorksheetPart = DocumentFormat.OpenXml.Packaging.WorksheetPart;

namespace XlsxWindows {
    // The formula parser and the evaluator's entry: a formula is read into segments (values, references not yet
    // resolved, operators) in the argBuilder of the function being read; each argument is reduced by operator
    // precedence into processedArgs and the function is evaluated when its parenthesis closes.
    partial class FormulaEvaluator {
        /// <summary>
        /// Matched against the text after the last '!', anchored at both ends: a cell such as $B$2,
        /// a cell range such as A1:C10, or a column range such as A:C. A row-only range such as 1:3
        /// does not match.
        /// </summary>
        static Regex m_refPattern = new Regex(@"^(\$?[A-Za-z]{1,3}\$?[0-9]+(:\$?[A-Za-z]{1,3}\$?[0-9]+)?|\$?[A-Za-z]{1,3}:\$?[A-Za-z]{1,3})$");
        /// <summary>
        /// Finds references outside string literals for moving a shared formula. The lookbehind
        /// keeps letters inside a name such as Sheet1 from matching. The lookahead rejects a match
        /// followed by '(', so LOG10( stays a function name. Only upper-case column letters are
        /// matched.
        /// </summary>
        static Regex m_sharedRefPattern = new Regex(@"(?<![A-Za-z0-9_.$])(\$?)([A-Z]{1,3})(\$?)([0-9]+)(?![0-9A-Za-z_(])");
        MyWorksheet m_currSheet;    // sheet of the formula being evaluated (references without a sheet name)
        Dictionary<string, ExcelValue> m_cellValues = new Dictionary<string, ExcelValue>();  // "sheet!A1" -> value, for one EvaluateSheet

        // Evaluates the formula cells of the page's sheet, xlsx.mySheets[xlsx.nCurrWorksheet]: each cell reference,
        // its formula, the value evaluated ("errCIRCULARDEPENDENCE" etc. when the evaluation fails, null for a function
        // the evaluator has no body for) and the value cached in the file ("" when none).
        internal List<(string cell, string formula, string value, string cached)> EvaluateSheet(XlsxExporter xlsx) {
            List<(string, string, string, string)> results = new List<(string, string, string, string)>();
            MyWorksheet sheet = xlsx.mySheets[xlsx.nCurrWorksheet];
            m_cellValues.Clear();
            // Cells are visited in document order. A formula cell already evaluated as a
            // dependency of an earlier cell returns its result from m_cellValues.
            foreach (Cell cell in sheet.worksheet.Descendants<Cell>()) {
                if (cell.CellFormula == null || cell.CellReference == null)
                    continue;
                ExcelValue value = new ExcelValue(), cached = new ExcelValue();
                m_indexCount = 0;
                int code = EvaluateCell(xlsx, sheet, cell, value);
                // The cached value is read from the cell as stored, independently of the
                // evaluation, so the two columns of a result can be compared.
                ReadCellValue(xlsx, cell, cached);
                // On failure the err member's name stands in for the value; FormatValue gives null
                // for a type it does not handle, such as an unresolved reference.
                results.Add((cell.CellReference.Value, FormulaText(sheet, cell), (code == (int)err.errOK) ? FormatValue(value) : ((err)code).ToString(), FormatValue(cached)));
            }
            return results;
        }

        // The entry: evaluates a formula ("=" optional) for the cell at col, row (1-based) into result.
        internal int Evaluate(XlsxExporter xlsx, string formula, ref ExcelValue result, int index, int col, int row) {
            int code;
            try {
                // Parse may leave the result as an unresolved reference, for example for "=A1" or
                // "=A1:A9", so ResolveValue turns it into a value before it is returned.
                code = Parse(xlsx, formula, ref result, index, col, row);
                if (code == (int)err.errOK)
                    code = ResolveValue(xlsx, result, index, col, row);
            } catch (Exception e) {
                // Any exception thrown while parsing or resolving becomes errINVALIDARG; only
                // running out of memory is reported apart.
                return (e is OutOfMemoryException) ? (int)err.errOUTOFMEMORY : (int)err.errINVALIDARG;
            }
            // A formula whose result is blank, such as "=A1" with A1 empty, yields the number 0.
            if (code == (int)err.errOK && result.type == ValueType.EMPTY) {
                result.type = ValueType.DOUBLE;
                result.dVal = 0;
            }
            return code;
        }

        // Reads a formula into a value; a reference stays unresolved (cellRef set, type VT_Invalid).
        int Parse(XlsxExporter xlsx, string formula, ref ExcelValue result, int index, int col, int row) {
            if (xlsx == null || string.IsNullOrEmpty(formula))
                return (int)err.errINVALIDARG;
            // The bottom frame stays on the stack for the whole parse. fn always points at the
            // innermost frame that is not a parenthesis, so the contents of a parenthesis are read
            // into the enclosing function's argBuilder, after an OPENINGPARENTHESIS marker
            // segment.
            List<ExcelFunction> stack = new List<ExcelFunction>();
            ExcelFunction fn = new ExcelFunction(FunctionID.UNSPECIFIED);    // the formula itself: one argument
            stack.Add(fn);
            int pos = (formula[0] == '=') ? 1 : 0, len = formula.Length, code;
            while (pos < len) {
                char c = formula[pos];
                ArgSegment last = (fn.argBuilder.Count > 0) ? fn.argBuilder[fn.argBuilder.Count - 1] : null;
                // True after a value, a reference or a postfix '%'. It decides whether '+' and '-'
                // are unary and whether a space means intersection.
                bool afterOperand = last != null && (last.type != SegmentType.OPERATOR || ((ExcelOperator)last.segment).operatorId == OperatorID.PERCENTAGE);
                if (char.IsWhiteSpace(c)) {
                    // In "A1:A5 B3" the space becomes the intersection operator. In "1 + 2" the
                    // space before '+' does not, because '+' is not an operand start. The whole
                    // run of whitespace is skipped either way.
                    int next = pos;
                    while (next < len && char.IsWhiteSpace(formula[next]))
                        next++;
                    // A space between two operands is the range intersection.
                    if (c == ' ' && afterOperand && next < len && (char.IsLetterOrDigit(formula[next]) || "$'(_\\".IndexOf(formula[next]) > -1))
                        fn.argBuilder.Add(new ArgSegment(new ExcelOperator(OperatorID.RANGEINTERSECTION, 0, Associativity.LEFT), SegmentType.OPERATOR));
                    pos = next;
                } else if (c == '"') {
                    // The scan stops at the first lone quote and steps over each doubled quote as
                    // an escape, so "a""b" is read as the text a"b. An unterminated string runs to
                    // the end of the formula.
                    int end = pos + 1;
                    while (end < len && (formula[end] != '"' || (end + 1 < len && formula[end + 1] == '"')))
                        end += (formula[end] == '"') ? 2 : 1;
                    ExcelValue text = new ExcelValue();
                    text.type = ValueType.STRING;
                    text.strVal = (ExtractSegment(formula, pos, end) ?? "").Replace("\"\"", "\"");
                    fn.argBuilder.Add(new ArgSegment(text, SegmentType.VALUE));
                    pos = end + 1;
                } else if (char.IsDigit(c) || (c == '.' && pos + 1 < len && char.IsDigit(formula[pos + 1]))) {
                    int start = pos;
                    // The digit scan accepts any number of dots; "1.2.3" is passed whole to
                    // TryParseDouble, and a string it rejects ends the parse with errINVALIDARG.
                    while (pos < len && (char.IsDigit(formula[pos]) || formula[pos] == '.'))
                        pos++;
                    // An exponent is consumed only when E is followed by a digit or sign, as in
                    // 1.5E+3. Otherwise the E is left for the name branch.
                    if (pos + 1 < len && (formula[pos] == 'E' || formula[pos] == 'e') && (char.IsDigit(formula[pos + 1]) || formula[pos + 1] == '+' || formula[pos + 1] == '-')) {
                        pos += 2;
                        while (pos < len && char.IsDigit(formula[pos]))
                            pos++;
                    }
                    ExcelValue number = new ExcelValue();
                    if (!Module1.TryParseDouble(formula.Substring(start, pos - start), m_culture, out number.dVal))
                        return (int)err.errINVALIDARG;
                    number.type = ValueType.DOUBLE;
                    fn.argBuilder.Add(new ArgSegment(number, SegmentType.VALUE));
                } else if (c == '#') {
                    ExcelValue error = null;
                    // Each known error text is compared case-insensitively at pos; when more than
                    // one matches, the one enumerated last wins, and pos moves by its length.
                    foreach (string key in m_errorValueTable.Keys) {
                        if (string.Compare(formula, pos, key, 0, key.Length, true, m_culture) == 0) {
                            error = new ExcelValue();
                            error.type = ValueType.ERROR;
                            error.strVal = key;
                        }
                    }
                    if (error == null)
                        return (int)err.errINVALIDARG;
                    fn.argBuilder.Add(new ArgSegment(error, SegmentType.VALUE));
                    pos += error.strVal.Length;
                } else if (c == '(') {
                    // The marker segment records where the parenthesis starts in fn's argBuilder.
                    // The PARENTHESIS frame only tells the matching ')' that it closes a
                    // parenthesis and not a function.
                    fn.argBuilder.Add(new ArgSegment(new ExcelOperator(OperatorID.OPENINGPARENTHESIS), SegmentType.OPERATOR));
                    stack.Add(new ExcelFunction(FunctionID.PARENTHESIS));
                    pos++;
                } else if (c == ')' || c == ',') {
                    // Only the bottom frame is open, so there is no function or parenthesis for
                    // this ')' or ',' to close.
                    if (stack.Count == 1)
                        return (int)err.errINVALIDARG;
                    ExcelFunction top = stack[stack.Count - 1];
                    ExcelValue value = null;
                    if (top.functionId == FunctionID.PARENTHESIS) {
                        if (c == ',')
                            return (int)err.errINVALIDARG;     // unions are not evaluated
                        // For "(1+2)*3", the segments after the last marker, 1 + 2, are reduced to
                        // one value. Those segments and the marker are then removed, and the value
                        // is appended as an operand at the end of this branch.
                        int open = fn.argBuilder.FindLastIndex(s => s.type == SegmentType.OPERATOR && ((ExcelOperator)s.segment).operatorId == OperatorID.OPENINGPARENTHESIS);
                        code = ReduceSegments(xlsx, fn.argBuilder, open + 1, ref value, index, col, row);
                        if (code != (int)err.errOK)
                            return code;
                        fn.argBuilder.RemoveRange(open, fn.argBuilder.Count - open);
                        stack.RemoveAt(stack.Count - 1);
                    } else {
                        // A call with nothing read and no earlier arguments, such as PI(), gets no
                        // arguments. For "F(1,)" the ')' still closes an EMPTY second argument,
                        // because processedArgs already holds one.
                        if (c == ',' || fn.argBuilder.Count > 0 || fn.processedArgs.Count > 0) {
                            code = CloseArgument(xlsx, fn, index, col, row);
                            if (code != (int)err.errOK)
                                return code;
                        }
                        if (c == ',') {
                            pos++;
                            continue;
                        }
                        value = new ExcelValue();
                        // An unknown function name still has its arguments evaluated, and any
                        // error among them is returned; only then does the call give the #NAME?
                        // value.
                        if (fn.functionId == FunctionID.UNSPECIFIED) {
                            value.type = ValueType.ERROR;
                            value.strVal = "#NAME?";
                        } else {
                            code = EvaluateFunction(xlsx, fn, ref value, index, col, row);
                            if (code != (int)err.errOK)
                                return code;
                        }
                        stack.RemoveAt(stack.Count - 1);
                        // Removing the frame returns fn to the innermost enclosing function,
                        // skipping parenthesis frames, because their segments live in that
                        // function's argBuilder.
                        fn = stack.FindLast(f => f.functionId != FunctionID.PARENTHESIS);
                    }
                    fn.argBuilder.Add(Operand(value));
                    pos++;
                } else if ("+-*/^&=<>%".IndexOf(c) > -1) {
                    string op = c.ToString();
                    // Reads the two-character comparisons <=, <> and >=. Every other operator is a
                    // single character, and '=' after the leading one is a comparison.
                    if (pos + 1 < len && ((c == '<' && (formula[pos + 1] == '=' || formula[pos + 1] == '>')) || (c == '>' && formula[pos + 1] == '=')))
                        op += formula[pos + 1];
                    pos += op.Length;
                    // A '+' with no operand before it is dropped. A '-' with no operand before it
                    // becomes the negation looked up as "-x".
                    if (!afterOperand && c == '+')
                        continue;   // unary plus
                    if (!afterOperand && c == '-')
                        op = "-x";
                    fn.argBuilder.Add(new ArgSegment(m_operatorTable[op], SegmentType.OPERATOR));
                } else {
                    // A name: function, TRUE/FALSE, reference (with a sheet name), defined name.
                    int start = pos;
                    // A quoted sheet name such as 'My ''x'' sheet'!A1 is read up to its closing
                    // quote, stepping over doubled quotes; an unterminated one is an error.
                    if (c == '\'') {
                        pos = formula.IndexOf('\'', pos + 1);
                        while (pos > -1 && pos + 1 < len && formula[pos + 1] == '\'')
                            pos = formula.IndexOf('\'', pos + 2);
                        if (pos < 0)
                            return (int)err.errINVALIDARG;
                        pos++;
                    }
                    // The name runs on through '!', ':' and '$', so Sheet1!$A$1:B2 is read as one
                    // name.
                    while (pos < len && (char.IsLetterOrDigit(formula[pos]) || "_.$!:\\?".IndexOf(formula[pos]) > -1))
                        pos++;
                    if (pos == start)
                        return (int)err.errINVALIDARG;
                    string name = formula.Substring(start, pos - start);
                    string refPart = name.Substring(name.LastIndexOf('!') + 1);
                    ExcelValue value = new ExcelValue();
                    // A name directly followed by '(' starts a function call. Both prefixes are
                    // six characters long, so _XLFN.CONCAT is looked up as CONCAT.
                    if (pos < len && formula[pos] == '(') {
                        string fnName = name.ToUpperInvariant();
                        if (fnName.StartsWith("_XLFN.") || fnName.StartsWith("_XLWS."))
                            fnName = fnName.Substring(6);
                        // A name missing from m_functionTable gets UNSPECIFIED, and its call
                        // yields #NAME? when its ')' is reached.
                        object id = m_functionTable[fnName];
                        fn = new ExcelFunction((id != null) ? (FunctionID)id : FunctionID.UNSPECIFIED);
                        stack.Add(fn);
                        // No marker segment is added for a function's own '('. The new frame's
                        // argBuilder collects its arguments, and ')' evaluates it.
                        pos++;
                        continue;
                    } else if (m_refPattern.IsMatch(refPart)) {
                        // The reference is kept unresolved, with its type left VT_Invalid. Doubled
                        // quotes in a quoted sheet name are collapsed here.
                        value.cellRef = new CellRange(name.Replace("''", "'"));
                    } else if (string.Compare(name, "TRUE", true, m_culture) == 0 || string.Compare(name, "FALSE", true, m_culture) == 0) {
                        value.type = ValueType.BOOLEAN;
                        // Only "TRUE" has four characters, so the length tells the two apart.
                        value.bVal = (name.Length == 4) ? 1 : 0;
                    } else {
                        string definition = null;
                        // Defined names are compared case-insensitively, and the last match wins.
                        // The definition is parsed recursively into value, so a name that stands
                        // for a reference stays an unresolved reference.
                        foreach (KeyValuePair<string, string> definedName in m_definedNameTable) {
                            if (string.Compare(definedName.Key, name, true, m_culture) == 0)
                                definition = definedName.Value;
                        }
                        if (definition != null) {
                            code = Parse(xlsx, definition, ref value, index, col, row);
                            if (code != (int)err.errOK)
                                return code;
                        } else {
                            value.type = ValueType.ERROR;
                            value.strVal = "#NAME?";
                        }
                    }
                    fn.argBuilder.Add(Operand(value));
                }
            }
            // More than one frame left means a function or parenthesis was never closed.
            if (stack.Count != 1)
                return (int)err.errINVALIDARG;
            return ReduceSegments(xlsx, fn.argBuilder, 0, ref result, index, col, row);
        }

        ArgSegment Operand(ExcelValue value) {
            // Both segment types count as values in ReduceSegments. UNPROCESSED only marks a
            // reference that has not been resolved yet.
            return new ArgSegment(value, (value.cellRef != null && value.type == ValueType.VT_Invalid) ? SegmentType.UNPROCESSED : SegmentType.VALUE);
        }

        // Reduces the segments from 'from' on (operands and operators, in the order read) by precedence and associativity.
        int ReduceSegments(XlsxExporter xlsx, List<ArgSegment> segments, int from, ref ExcelValue result, int index, int col, int row) {
            // Two stacks: operands in the order read, and pending operators. A smaller precedence
            // number binds tighter, because a pending operator is applied when its number is below
            // that of the arriving one.
            List<ExcelValue> values = new List<ExcelValue>();
            List<ExcelOperator> operators = new List<ExcelOperator>();
            int code;
            for (int i = from; i < segments.Count; i++) {
                if (segments[i].type != SegmentType.OPERATOR) {
                    values.Add((ExcelValue)segments[i].segment);
                    continue;
                }
                ExcelOperator op = (ExcelOperator)segments[i].segment;
                // '%' is postfix, so it is applied at once to the last value read, which must
                // exist.
                if (op.operatorId == OperatorID.PERCENTAGE) {
                    if (values.Count == 0)
                        return (int)err.errINVALIDARG;
                    code = ApplyOperator(xlsx, values, op, index, col, row);
                    if (code != (int)err.errOK)
                        return code;
                    continue;
                }
                // Negation is a prefix operator whose operand has not been read yet, so it never
                // forces pending operators to be applied.
                if (op.operatorId != OperatorID.NEGATION) {
                    // With equal precedence the arriving operator's associativity decides: for a
                    // left-associative '-', "1-2-3" applies the first '-' (giving -1) before
                    // pushing the second, which gives -4.
                    while (operators.Count > 0 && (operators[operators.Count - 1].precedence < op.precedence || (operators[operators.Count - 1].precedence == op.precedence && op.associativity == Associativity.LEFT))) {
                        code = ApplyOperator(xlsx, values, operators[operators.Count - 1], index, col, row);
                        if (code != (int)err.errOK)
                            return code;
                        operators.RemoveAt(operators.Count - 1);
                    }
                }
                operators.Add(op);
            }
            // The operators still pending are applied from the top of the stack down.
            for (int i = operators.Count - 1; i >= 0; i--) {
                code = ApplyOperator(xlsx, values, operators[i], index, col, row);
                if (code != (int)err.errOK)
                    return code;
            }
            // Exactly one value must remain. An empty span such as "()" or an operator short of
            // operands fails here or in ApplyOperator.
            if (values.Count != 1)
                return (int)err.errINVALIDARG;
            result = values[0];
            return (int)err.errOK;
        }

        /// <summary>
        /// Applies one operator to the values on top of the stack. A binary operator removes only
        /// its right operand, so arg1 stays on the stack as the slot of the result.
        /// </summary>
        int ApplyOperator(XlsxExporter xlsx, List<ExcelValue> values, ExcelOperator op, int index, int col, int row) {
            bool unary = op.operatorId == OperatorID.NEGATION || op.operatorId == OperatorID.PERCENTAGE;
            if (values.Count < (unary ? 1 : 2))
                return (int)err.errINVALIDARG;
            ExcelValue arg1 = values[values.Count - (unary ? 1 : 2)], arg2 = values[values.Count - 1];
            // Intersection takes both operands as unresolved references, so they are not resolved
            // to values first.
            if (op.operatorId == OperatorID.RANGEINTERSECTION) {
                values.RemoveAt(values.Count - 1);
                return OpRangeIntersection(xlsx, arg1, arg2, index, col, row);
            }
            // Resolves the operands first, so a reference in an arithmetic or comparison gives its
            // value through implicit intersection.
            int code = ResolveValue(xlsx, arg1, index, col, row);
            if (code == (int)err.errOK && !unary)
                code = ResolveValue(xlsx, arg2, index, col, row);
            if (code != (int)err.errOK)
                return code;
            // Clearing cellRef keeps the result from being taken for a reference later.
            arg1.cellRef = null;
            if (unary)
                return OpUnary(op.operatorId, arg1);
            values.RemoveAt(values.Count - 1);
            if (op.operatorId == OperatorID.CONCATENATION)
                return OpConcatenation(arg1, arg2);
            // Relies on the order of OperatorID: the ids from EXPONENTIATION to SUBTRACTION are
            // the arithmetic operators. Any other operator that is not concatenation goes to
            // OpLogical.
            if (op.operatorId >= OperatorID.EXPONENTIATION && op.operatorId <= OperatorID.SUBTRACTION)
                return OpArithmetic(op.operatorId, arg1, arg2);
            return OpLogical(op.operatorId, arg1, arg2);
        }

        // A reference used as a value: a cell's value; a range gives its cell in the formula's row (or column) (implicit intersection).
        int ResolveValue(XlsxExporter xlsx, ExcelValue arg, int index, int col, int row) {
            // A value that is not a reference, or a reference already resolved, is left as it is.
            if (arg.cellRef == null || arg.type != ValueType.VT_Invalid)
                return (int)err.errOK;
            if (arg.cellRef.isSingleCell != 0)
                return ResolveCellRef(xlsx, arg, index, col, row);
            string current = null;
            ExcelValue point = new ExcelValue();
            CellRef first = arg.cellRef.cellRange[0], second = arg.cellRef.cellRange[1];
            // Column: the range's own column when it has only one, else the formula's column. Row:
            // the range's own row when it has only one and is not whole-column, else the formula's
            // row. A formula in C5 using A1:A10 picks A5.
            int code = CellRef.GenCellReference((first.col == second.col) ? first.col : (uint)col, (first.row == second.row && arg.cellRef.wholeColumn == 0) ? first.row : (uint)row, ref current);
            if (code != (int)err.errOK)
                return code;
            point.cellRef = new CellRange(current, current, arg.cellRef.sheetName);
            code = OpRangeIntersection(xlsx, arg, point, index, col, row);
            // A formula in B20 using A1:A10 picks A20, which lies outside the range. The resulting
            // #NULL! is reported as #VALUE!.
            if (arg.type == ValueType.ERROR && arg.strVal == "#NULL!")
                arg.strVal = "#VALUE!";
            return code;
        }

        // Ends the argument being read: its value goes to processedArgs. A range stays one argument for the functions
        // that read ranges themselves (SUM, MAX, MIN, MEDIAN); for the others it gives one value per cell, row by row,
        // each with the range as cellRef (the same object for the cells of one range).
        int CloseArgument(XlsxExporter xlsx, ExcelFunction fn, int index, int col, int row) {
            ExcelValue value = new ExcelValue();
            int code = (int)err.errOK;
            // An argument with no segments, such as the second one of "F(1,)", becomes an EMPTY
            // value.
            if (fn.argBuilder.Count == 0)
                value.type = ValueType.EMPTY;
            else
                code = ReduceSegments(xlsx, fn.argBuilder, 0, ref value, index, col, row);
            // The builder is emptied even when the reduction fails, so the next argument starts
            // clean.
            fn.argBuilder.Clear();
            if (code != (int)err.errOK)
                return code;
            if (value.cellRef != null && value.type == ValueType.VT_Invalid && value.cellRef.isSingleCell != 0) {
                code = ResolveCellRef(xlsx, value, index, col, row);
            } else if (value.cellRef != null && value.type == ValueType.VT_Invalid && fn.functionId != FunctionID.SUM &&
                       fn.functionId != FunctionID.MAX && fn.functionId != FunctionID.MIN && fn.functionId != FunctionID.MEDIAN) {
                MyWorksheet sheet;
                // Cells of a range on a sheet that cannot be found, or of an invalid range, give
                // no arguments at all, since RangeCells then returns an empty list.
                foreach (string cellName in RangeCells(xlsx, value.cellRef, out sheet)) {
                    ExcelValue cellValue = new ExcelValue();
                    cellValue.cellRef = value.cellRef;
                    code = ResolveCell(xlsx, sheet, cellName, cellValue);
                    if (code != (int)err.errOK)
                        return code;
                    fn.processedArgs.Add(cellValue);
                }
                return code;
            }
            fn.processedArgs.Add(value);
            return code;
        }

        // The cells of a range, row by row (a whole column up to the sheet's last row).
        List<string> RangeCells(XlsxExporter xlsx, CellRange range, out MyWorksheet sheet) {
            List<string> cells = new List<string>();
            sheet = FindSheet(xlsx, range.sheetName);
            // An unknown sheet or an invalid range gives no cells; the out parameter still carries
            // the sheet found, or null.
            if (sheet == null || range.validRange == 0)
                return cells;
            CellRef first = range.cellRange[0], second = range.cellRange[range.cellRange.Length - 1];
            // Min and Max make B5:A1 list the same cells as A1:B5.
            uint firstRow = Math.Min(first.row, second.row), lastRow = Math.Max(first.row, second.row);
            // For a whole-column range, rows run from 1 to the largest row in the sheet's cell
            // table, or to the range's own last row if that is larger. A:A with data down to row
            // 40 gives A1 to A40.
            if (range.wholeColumn != 0) {
                firstRow = 1;
                foreach (CellObject2 cellObject in CellTable(sheet).Values)
                    lastRow = Math.Max(lastRow, cellObject.uRow);
            }
            for (uint r = firstRow; r <= lastRow; r++) {
                for (uint c = Math.Min(first.col, second.col); c <= Math.Max(first.col, second.col); c++) {
                    string cellName = null;
                    CellRef.GenCellReference(c, r, ref cellName);
                    cells.Add(cellName);
                }
            }
            return cells;
        }

        // A reference's value from the sheet's cells; a formula cell is evaluated through the entry.
        int ResolveCellRef(XlsxExporter xlsx, ExcelValue arg, int index, int col, int row) {
            if (xlsx == null || arg == null || arg.cellRef == null)
                return (int)err.errINVALIDARG;
            MyWorksheet sheet = FindSheet(xlsx, arg.cellRef.sheetName);
            // A missing sheet or an invalid range becomes the #REF! value with errOK, so the rest
            // of the formula is still evaluated.
            if (sheet == null || arg.cellRef.validRange == 0) {
                arg.type = ValueType.ERROR;
                arg.strVal = "#REF!";
                return (int)err.errOK;
            }
            // Only the first cell of the range is read.
            return ResolveCell(xlsx, sheet, arg.cellRef.cellRange[0].cellRef, arg);
        }

        int ResolveCell(XlsxExporter xlsx, MyWorksheet sheet, string cellName, ExcelValue arg) {
            CellObject2 cellObject;
            Cell cell = null;
            // The key drops '$' and is upper-cased to match the keys of CellTable.
            if (CellTable(sheet).TryGetValue(cellName.Replace("$", "").ToUpperInvariant(), out cellObject))
                cell = cellObject.Element as Cell;
            // A cell with non-empty formula text is evaluated recursively. Any other cell,
            // including one missing from the table, gives its stored value, or EMPTY when it has
            // none.
            if (cell != null && cell.CellFormula != null && !string.IsNullOrEmpty(FormulaText(sheet, cell)))
                return EvaluateCell(xlsx, sheet, cell, arg);
            ReadCellValue(xlsx, cell, arg);
            return (int)err.errOK;
        }

        // Evaluates a formula cell into arg (keeping its cellRef), guarded against circular references; a cell already
        // evaluated in this EvaluateSheet gives its value again (a long chain evaluated in order stays shallow).
        int EvaluateCell(XlsxExporter xlsx, MyWorksheet sheet, Cell cell, ExcelValue arg) {
            string cellName = cell.CellReference.Value.ToUpperInvariant(), key = sheet.sheetName + "!" + cellName;
            // The hash of the key stands for the cell in CheckRecursion and is passed to Evaluate
            // as its index.
            int cellIndex = key.GetHashCode(), code = (int)err.errOK;
            MyWorksheet previousSheet = m_currSheet;
            ExcelValue value = null;
            // A cached value is copied without a recursion check. Otherwise CheckRecursion runs,
            // and its failure code, such as a circular reference, is returned.
            if (!m_cellValues.TryGetValue(key, out value))
                code = CheckRecursion(cellIndex);
            if (code != (int)err.errOK || value != null)
                return (value != null) ? CopyValue(value, arg) : code;
            // Unqualified references in this cell's formula must resolve against the cell's own
            // sheet, so the caller's sheet is restored afterwards.
            m_currSheet = sheet;
            code = Evaluate(xlsx, FormulaText(sheet, cell), ref value, cellIndex, Module1.GetColumnIndex(cellName), (int)Module1.GetRowIndex(cellName));
            m_currSheet = previousSheet;
            // UncheckRecursion is reached only after CheckRecursion has succeeded.
            UncheckRecursion();
            if (code != (int)err.errOK)
                return code;
            // Only successful results are cached, so a failing cell is evaluated again each time
            // it is referenced.
            m_cellValues[key] = value;
            return CopyValue(value, arg);
        }

        /// <summary>
        /// Copies the fields into arg instead of sharing the cached object, so a later in-place
        /// operator result on arg leaves the cache unchanged; arg's cellRef is not touched.
        /// </summary>
        int CopyValue(ExcelValue value, ExcelValue arg) {
            arg.type = value.type;
            arg.bVal = value.bVal;
            arg.dVal = value.dVal;
            arg.strVal = value.strVal;
            return (int)err.errOK;
        }

        // The formula of a cell; a cell sharing another's formula gets it with its relative references moved.
        string FormulaText(MyWorksheet sheet, Cell cell) {
            CellFormula formula = cell.CellFormula;
            // A cell's own text wins. A cell without text or shared index returns its own Text,
            // which may be null.
            if (!string.IsNullOrEmpty(formula.Text) || formula.SharedIndex == null)
                return formula.Text;
            // The master is the cell of the same shared group that holds the formula text.
            foreach (CellObject2 cellObject in CellTable(sheet).Values) {
                CellFormula master = (cellObject.Element as Cell)?.CellFormula;
                if (master != null && master.SharedIndex != null && master.SharedIndex.Value == formula.SharedIndex.Value && !string.IsNullOrEmpty(master.Text)) {
                    string masterRef = ((Cell)cellObject.Element).CellReference.Value, cellRef = cell.CellReference.Value;
                    // Master B2 with "A1+$A$1" gives cell B5 the offsets dRow 3 and dCol 0, and so
                    // the text "A4+$A$1"; '$' parts keep their column or row.
                    int dRow = (int)Module1.GetRowIndex(cellRef) - (int)Module1.GetRowIndex(masterRef), dCol = Module1.GetColumnIndex(cellRef) - Module1.GetColumnIndex(masterRef);
                    // The even parts of the split lie outside string literals, so text inside
                    // quotes is never moved.
                    string[] parts = master.Text.Split('"');
                    for (int i = 0; i < parts.Length; i += 2) {     // outside the strings
                        parts[i] = m_sharedRefPattern.Replace(parts[i], m => {
                            string moved = null;
                            uint c = Module1.GetColumnIndex(m.Groups[2].Value + "1"), r = uint.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);
                            // The column is moved by generating a reference in row 1, for example
                            // column 3 plus dCol 2 gives "E1"; the trailing "1" is then cut off to
                            // keep "E".
                            CellRef.GenCellReference((uint)(c + ((m.Groups[1].Length > 0) ? 0 : dCol)), 1, ref moved);
                            return m.Groups[1].Value + moved.Substring(0, moved.Length - 1) + m.Groups[3].Value + (r + ((m.Groups[3].Length > 0) ? 0 : dRow)).ToString(CultureInfo.InvariantCulture);
                        });
                    }
                    return string.Join("\"", parts);
                }
            }
            // With no master found the result is null: ResolveCell then reads the stored value,
            // and Evaluate fails with errINVALIDARG.
            return null;
        }

        // The sheet of a reference: the formula's own sheet without a name, else the sheet of that name.
        MyWorksheet FindSheet(XlsxExporter xlsx, string sheetName) {
            if (sheetName == null)
                return m_currSheet ?? xlsx.mySheets[xlsx.nCurrWorksheet];
            foreach (MyWorksheet sheet in xlsx.mySheets) {
                if (sheet != null && string.Compare(sheet.sheetName, sheetName, true, m_culture) == 0)
                    return sheet;
            }
            // A sheet found only in the workbook gets a new MyWorksheet on each call, so its cell
            // table is built again on each lookup.
            foreach (Sheet sheet in xlsx.XlsxDoc.WorkbookPart.Workbook.Sheets.Elements<Sheet>()) {     // hidden sheets
                if (string.Compare(sheet.Name, sheetName, true, m_culture) == 0) {
                    MyWorksheet hidden = new MyWorksheet();
                    hidden.sheetName = sheet.Name;
                    hidden.worksheet = ((WorksheetPart)xlsx.XlsxDoc.WorkbookPart.GetPartById(sheet.Id)).Worksheet;
                    return hidden;
                }
            }
            return null;
        }

        // The sheet's hash of cell references to cell objects, built from its worksheet when the start has not.
        Dictionary<string, CellObject2> CellTable(MyWorksheet sheet) {
            // Built on first use and kept on the sheet. Keys are upper-cased references, and a
            // duplicate reference keeps the last cell read.
            if (sheet.cellTable == null) {
                sheet.cellTable = new Dictionary<string, CellObject2>();
                foreach (Cell cell in sheet.worksheet.Descendants<Cell>()) {
                    if (cell.CellReference == null)
                        continue;
                    CellObject2 cellObject = new CellObject2();
                    cellObject.Element = cell;
                    cellObject.ShapeType = XLSXSHAPETYPE.XLSXSHAPETYPE_CELLS;
                    cellObject.cellRef = cell.CellReference.Value.ToUpperInvariant();
                    // The row comes from the parent row's RowIndex when it has one, else from the
                    // cell reference.
                    cellObject.uRow = (cell.Parent is Row && ((Row)cell.Parent).RowIndex != null) ? ((Row)cell.Parent).RowIndex.Value : Module1.GetRowIndex(cellObject.cellRef);
                    cellObject.uCol = Module1.GetColumnIndex(cellObject.cellRef);
                    cellObject.empty = Module1.IsCellEmpty(cell);
                    sheet.cellTable[cellObject.cellRef] = cellObject;
                }
            }
            return sheet.cellTable;
        }

        // The value written in a cell (the cached value of a formula cell): number, shared or inline string, boolean, error.
        void ReadCellValue(XlsxExporter xlsx, Cell cell, ExcelValue arg) {
            string text = (cell != null && cell.CellValue != null) ? cell.CellValue.Text : null;
            // A cell without a data type is read as a number.
            CellValues type = (cell != null && cell.DataType != null) ? cell.DataType.Value : CellValues.Number;
            arg.type = ValueType.EMPTY;
            // An inline string keeps its text in InlineString and not in CellValue, so it is
            // checked before the empty-text test.
            if (type == CellValues.InlineString && cell.InlineString != null) {
                arg.type = ValueType.STRING;
                arg.strVal = cell.InlineString.InnerText;
            } else if (string.IsNullOrEmpty(text)) {
                return;
            } else if (type == CellValues.SharedString) {
                // The stored text is an index into the shared string table. A rich-text item has
                // no Text, so its runs are joined.
                SharedStringItem item = (SharedStringItem)xlsx.XlsxDoc.WorkbookPart.SharedStringTablePart.SharedStringTable.ChildElements[int.Parse(text, CultureInfo.InvariantCulture)];
                arg.type = ValueType.STRING;
                arg.strVal = (item.Text != null) ? item.Text.Text : string.Concat(item.Elements<DocumentFormat.OpenXml.Spreadsheet.Run>().Select(r => r.Text.Text));
            } else if (type == CellValues.Boolean) {
                arg.type = ValueType.BOOLEAN;
                arg.bVal = (text == "1" || string.Compare(text, "TRUE", true, m_culture) == 0) ? 1 : 0;
            } else if (type == CellValues.Error) {
                arg.type = ValueType.ERROR;
                arg.strVal = text;
            } else if (type == CellValues.String) {
                arg.type = ValueType.STRING;
                arg.strVal = text;
            } else if (type == CellValues.Date) {
                arg.type = ValueType.DOUBLE;
                // A date cell's text is parsed invariantly and turned into an OLE Automation date
                // serial.
                arg.dVal = DateTime.Parse(text, CultureInfo.InvariantCulture).ToOADate();
            } else if (Module1.TryParseDouble(text, m_culture, out arg.dVal)) {
                arg.type = ValueType.DOUBLE;
            }
        }

        string FormatValue(ExcelValue value) {
            // With G15, a sum such as 0.1 + 0.2 prints as 0.3. Any type not listed, such as an
            // unresolved reference, gives null.
            switch (value.type) {
                case ValueType.DOUBLE:
                    return value.dVal.ToString("G15", m_culture);     // as OpConcatenation and Excel
                case ValueType.BOOLEAN:
                    return (value.bVal != 0) ? "TRUE" : "FALSE";
                case ValueType.STRING: case ValueType.ERROR:
                    return value.strVal;
                case ValueType.EMPTY:
                    return "";
                default:
                    return null;
            }
        }
    }
}
