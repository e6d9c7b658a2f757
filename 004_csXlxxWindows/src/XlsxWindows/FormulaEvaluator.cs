/*
 * Evaluates parts of spreadsheet formulas for an XLSX workbook. Lookup tables map Excel function
 * names, operator tokens and error literals to enum values, and the operator methods apply one
 * operator to ExcelValue operands. The arithmetic, concatenation, comparison and unary methods
 * write their result into the first operand in place and return 1 for any non-null operands, so
 * Excel errors such as #VALUE! travel inside the value rather than in the return code.
 * EvaluateFunction routes a FunctionID to its Fn method. CheckRecursion and UncheckRecursion share
 * an index stack and must be called in pairs. The constructor reads the workbook's defined names,
 * then builds the three lookup tables in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ChartsWindows;
using DocumentFormat.OpenXml;
using DefinedNames = DocumentFormat.OpenXml.Spreadsheet.DefinedNames;
using DefinedName = DocumentFormat.OpenXml.Spreadsheet.DefinedName;

namespace XlsxWindows {
    partial class FormulaEvaluator {
        /// <summary>
        /// Grouping direction for operators of equal precedence. The operator table gives LEFT to
        /// every binary operator and NONE to the two unary ones, negation and percentage.
        /// </summary>
        enum Associativity {
	    NONE,
	    LEFT,
	    RIGHT
        };
        /// <summary>
        /// Excel error kinds. InitErrorValueTable pairs each member with its literal text, so a new
        /// member can only be found from its text once it has a matching entry there. The int base
        /// makes the values plain ordinals in declaration order.
        /// </summary>
        enum ErrorID : int {
	    ERRORNA,
	    ERRORVALUE,
	    ERRORREF,
	    ERRORDIVBYZERO,
	    ERRORNUM,
	    ERRORNAME,
	    ERRORNULL
        }
        /// <summary>
        /// Every Excel function name the evaluator recognises, with each dot in the Excel name
        /// written as an underscore (BETA.DIST is BETA_DIST). Members are ordinals in declaration
        /// order, so inserting one shifts the numeric value of every later member.
        /// InitFunctionTable supplies the name mapping. An id that has no case in EvaluateFunction
        /// falls to its default branch and gets errINVALIDARG.
        /// </summary>
        enum FunctionID : int {
            /// <summary>
            /// Default value of a FunctionID field. It has no name in InitFunctionTable, and
            /// EvaluateFunction rejects it with errINVALIDARG.
            /// </summary>
            UNSPECIFIED,
            /// <summary>
            /// Marks a bare parenthesised group rather than a named function. It has no table name,
            /// ExcelFunction leaves both argument lists null for it, and EvaluateFunction rejects
            /// it with errINVALIDARG.
            /// </summary>
            PARENTHESIS,
            ABS,
            ACCRINT,
            ACCRINTM,
            ACOS,
            ACOSH,
            ACOT,
            ACOTH,
            AGGREGATE,
            ADDRESS,
            AMORDEGRC,
            AMORLINC,
            AND,
            ARABIC,
            AREAS,
            ASC,
            ASIN,
            ASINH,
            ATAN,
            ATAN2,
            ATANH,
            AVEDEV,
            AVERAGE,
            AVERAGEA,
            AVERAGEIF,
            AVERAGEIFS,
            BAHTTEXT,
            BASE,
            BESSELI,
            BESSELJ,
            BESSELK,
            BESSELY,
            BETADIST,
            BETA_DIST,
            BETAINV,
            BETA_INV,
            BIN2DEC,
            BIN2HEX,
            BIN2OCT,
            BINOMDIST,
            BINOM_DIST,
            BINOM_DIST_RANGE,
            BINOM_INV,
            BITAND,
            BITLSHIFT,
            BITOR,
            BITRSHIFT,
            BITXOR,
            CALL,
            CEILING,
            CEILING_MATH,
            CEILING_PRECISE,
            CELL,
            /// <summary>
            /// Mixed-case members such as Char, Date, FalseValue, Fixed, Int, Len, Mod, Pi, Text,
            /// TrueValue and Unicode are reached only through their upper-case keys in
            /// InitFunctionTable (CHAR, DATE, FALSE and so on). Their spelling therefore never has
            /// to match the formula text.
            /// </summary>
            Char,
            CHIDIST,
            CHIINV,
            CHITEST,
            CHISQ_DIST,
            CHISQ_INV,
            CHISQ_INV_RT,
            CHISQ_TEST,
            CHOOSE,
            CLEAN,
            CODE,
            COLUMN,
            COLUMNS,
            COMBIN,
            COMBINA,
            COMPLEX,
            CONCAT,
            CONCATENATE,
            CONFIDENCE,
            CONFIDENCE_NORM,
            CONFIDENCE_T,
            CONVERT,
            CORREL,
            COS,
            COSH,
            COT,
            COTH,
            COUNT,
            COUNTA,
            COUNTBLANK,
            COUNTIF,
            COUNTIFS,
            COUPDAYBS,
            COUPDAYS,
            COUPDAYSNC,
            COUPNCD,
            COUPNUM,
            COUPPCD,
            COVAR,
            COVARIANCE_P,
            COVARIANCE_S,
            CRITBINOM,
            CSC,
            CSCH,
            CUBEKPIMEMBER,
            CUBEMEMBER,
            CUBEMEMBERPOPERTY,
            CUBERANKEDMEMBER,
            CUBESET,
            CUBESETCOUNT,
            CUBEVALUE,
            CUMIPMT,
            CUMPRINC,
            Date,
            DATEDIF,
            DATEVALUE,
            DAVERAGE,
            DAY,
            DAYS,
            DAYS360,
            DB,
            DBCS,
            DCOUNT,
            DCOUNTA,
            DDB,
            DEC2BIN,
            DEC2HEX,
            DEC2OCT,
            DECIMAL,
            DEGREES,
            DELTA,
            DEVSQ,
            DGET,
            DISC,
            DMAX,
            DMIN,
            DOLLAR,
            DOLLARDE,
            DOLLARFR,
            DPRODUCT,
            DSTDEV,
            DSTDEVP,
            DSUM,
            DURATION,
            DVAR,
            DVARP,
            EDATE,
            EFFECT,
            ENCODEURL,
            EOMONTH,
            ERF,
            ERF_PRECISE,
            ERFC,
            ERFC_PRECISE,
            ERROR_TYPE,
            EUROCONVERT,
            EVEN,
            EXACT,
            EXP,
            EXPON_DIST,
            EXPONDIST,
            FACT,
            FACTDOUBLE,
            FalseValue,
            F_DIST,
            FDIST,
            F_DIST_RT,
            FILTER,
            FILTERXML,
            FIND,
            FINDB,
            F_INV,
            F_INV_RT,
            FINV,
            FISHER,
            FISHERINV,
            Fixed,
            FLOOR,
            FLOOR_MATH,
            FLOOR_PRECISE,
            FORECAST,
            FORECAST_ETS,
            FORECAST_ETS_CONFINT,
            FORECAST_ETS_SEASONALITY,
            FORECAST_ETS_STAT,
            FORMULATEXT,
            FREQUENCY,
            F_TEST,
            FV,
            FVSCHEDULE,
            GAMMA,
            GAMMA_DIST,
            GAMMADIST,
            GAMMA_INV,
            GAMMALN,
            GAMMALN_PRECISE,
            GAUSS,
            GCD,
            GEOMEAN,
            GESTEP,
            GETPIVOTDATA,
            GROWTH,
            HARMEAN,
            HEX2BIN,
            HEX2DEC,
            HEX2OCT,
            HLOOKUP,
            HOUR,
            HYPERLINK,
            HYPGEOM_DIST,
            HYPGEOMDIST,
            IF,
            IFERROR,
            IFNA,
            IFS,
            IMABS,
            IMAGINARY,
            IMARGUMENT,
            IMCONJUGATE,
            IMCOS,
            IMCOSH,
            IMCOT,
            IMCSC,
            IMCSCH,
            IMDIV,
            IMEXP,
            IMLN,
            IMLOG10,
            IMLOG2,
            IMPOWER,
            IMPRODUCT,
            IMREAL,
            IMSEC,
            IMSECH,
            IMSIN,
            IMSINH,
            IMSQRT,
            IMSUB,
            IMSUM,
            IMTAN,
            INDEX,
            INDIRECT,
            INFO,
            Int,
            INTERCEPT,
            INTRATE,
            IPMT,
            IRR,
            ISBLANK,
            ISERR,
            ISERROR,
            ISEVEN,
            ISFORMULA,
            ISLOGICAL,
            ISNA,
            ISNONTEXT,
            ISNUMBER,
            ISODD,
            ISREF,
            ISTEXT,
            ISO_CEILING,
            ISOWEEKNUM,
            ISPMT,
            JIS,
            KURT,
            LARGE,
            LCM,
            LEFT,
            LEFTB,
            Len,
            LenB,
            LINEST,
            LN,
            LOG,
            LOG10,
            LOGEST,
            LOGINV,
            LOGNORM_DIST,
            LOGNORMDIST,
            LOGNORM_INV,
            LOOKUP,
            LOWER,
            MATCH,
            MAX,
            MAXA,
            MAXIFS,
            MDETERM,
            MDURATION,
            MEDIAN,
            MID,
            MIDB,
            MIN,
            MINIFS,
            MINA,
            MINUTE,
            MINVERSE,
            MIRR,
            MMULT,
            Mod,
            MODE,
            MODE_MULT,
            MODE_SNGL,
            MONTH,
            MROUND,
            MULTINOMIAL,
            MUNIT,
            N,
            NA,
            NEGBINOM_DIST,
            NEGBINOMDIST,
            NETWORKDAYS,
            NETWORKDAYS_INTL,
            NOMINAL,
            NORM_DIST,
            NORMDIST,
            NORMINV,
            NORM_INV,
            NORM_S_DIST,
            NORMSDIST,
            NORM_S_INV,
            NOT,
            NOW,
            NPER,
            NPV,
            NUMBERVALUE,
            OCT2BIN,
            OCT2DEC,
            OCT2HEX,
            ODD,
            ODDFPRICE,
            ODDFYIELD,
            ODDLPRICE,
            ODDLYIELD,
            OFFSET,
            OR,
            PDURATION,
            PEARSON,
            PERCENTILE_EXC,
            PERCENTILE_INC,
            PERCENTILE,
            PERCENTILERANK_EXC,
            PERCENTILERANK_INC,
            PERCENTRANK,
            PERMUT,
            PERMUTATIONA,
            PHI,
            PHONETIC,
            Pi,
            PMT,
            POISSON_DIST,
            POISSON,
            POWER,
            PPMT,
            PRICE,
            PRICEDISC,
            PRICEMAT,
            PROB,
            PRODUCT,
            PROPER,
            PV,
            QUARTILE,
            QUARTILE_EXC,
            QUARTILE_INC,
            QUOTIENT,
            RADIANS,
            RAND,
            RANDARRAY,
            RANDBETWEEN,
            RANK_AVG,
            RANK_EQ,
            RANK,
            RATE,
            RECEIVED,
            REGISTER_ID,
            REPLACE,
            REPLACEB,
            RETP,
            RIGHT,
            RIGHTB,
            ROMAN,
            ROUND,
            ROUNDDOWN,
            ROUNDUP,
            ROW,
            ROWS,
            RRI,
            RSQ,
            RTD,
            SEARCH,
            SEARCHB,
            SEC,
            SECH,
            SECOND,
            SEQUENCE,
            SERIESSUM,
            SHEET,
            SHEETS,
            SIGN,
            SIN,
            SINGLE,
            SINH,
            SKEW,
            SKEW_P,
            SLN,
            SLOPE,
            SMALL,
            SORT,
            SORTBY,
            SQRT,
            SQRTPI,
            STANDARDIZE,
            STDEV,
            STDEV_P,
            STDEV_S,
            STDEVA,
            STDEVP,
            STDEVPA,
            STEYX,
            SUBSTITUTE,
            SUBTOTAL,
            SUM,
            SUMIF,
            SUMIFS,
            SUMPRODUCT,
            SUMSQ,
            SUMX2MY2,
            SUMX2PY2,
            SUMXMY2,
            SWITCH,
            SYD,
            T,
            TAN,
            TANH,
            TBILLEQ,
            TBILLPRICE,
            TBILLYIELD,
            T_DIST,
            T_DIST_2T,
            T_DIST_RT,
            TDIST,
            Text,
            TEXTJOIN,
            TIME,
            TIMEVALUE,
            T_INV,
            T_INV_2T,
            TINV,
            TODAY,
            TRANSPOSE,
            TREND,
            TRIM,
            TRIMMEAN,
            TrueValue,
            TRUNC,
            T_TEST,
            TTEST,
            TYPE,
            UNICHAR,
            Unicode,
            UNIQUE,
            UPPER,
            VALUE,
            VAR,
            VAR_P,
            VAR_S,
            VARA,
            VARP,
            VARPA,
            VDB,
            VLOOKUP,
            WEBSERVICE,
            WEEKDAY,
            WEEKNUM,
            WEIBULL,
            WEIBULL_DIST,
            WORKDAY,
            WORKDAY_INTL,
            XIRR,
            XNPV,
            XOR,
            YEAR,
            YEARFRAC,
            YIELD,
            YIELDDISC,
            YIELDMAT,
            Z_TEST,
            ZTEST
        }
        /// <summary>
        /// Operator kinds. Only NEGATION through NOTEQUAL have token entries in InitOperatorTable.
        /// UNSPECIFIED, the two parenthesis members and RANGEINTERSECTION have no token there, and
        /// the intersection of two references is computed separately by OpRangeIntersection.
        /// </summary>
        enum OperatorID : int {
            UNSPECIFIED,
	    OPENINGPARENTHESIS,
	    CLOSINGPARENTHESIS,
	    RANGEINTERSECTION,
	    NEGATION,
	    PERCENTAGE,
	    EXPONENTIATION,
	    MULTIPLICATION,
	    DIVISION,
	    ADDITION,
	    SUBTRACTION,
	    CONCATENATION,
	    EQUAL,
	    GREATERTHAN,
	    GREATERTHANOREQUAL,
	    LESSTHAN,
	    LESSTHANOREQUAL,
	    NOTEQUAL
        };
        /// <summary>
        /// Pairs an operator kind with its precedence and associativity; InitOperatorTable stores
        /// one instance per token. In that table a smaller number goes to the operators Excel
        /// applies first: negation 1, percentage 2, ^ 3, * and / 4, + and - 5, &amp; 6, and every
        /// comparison 7.
        /// </summary>
        class ExcelOperator {
	    public OperatorID operatorId;
	    public int precedence;
	    public Associativity associativity;
	    /// <summary>
	    /// Leaves precedence at 0, below every value in the operator table, and sets no
	    /// associativity, so only the id is meaningful on objects built this way.
	    /// </summary>
	    public ExcelOperator(OperatorID id) {
		operatorId = id;
		precedence = 0;
		associativity = Associativity.NONE;
	    }
	    /// <summary>
	    /// Full form used by InitOperatorTable, taking the precedence number and grouping direction
	    /// as given.
	    /// </summary>
	    public ExcelOperator(OperatorID id, int p, Associativity a) {
		operatorId = id;
		precedence = p;
		associativity = a;
	    }
        }
        /// <summary>
        /// One piece of a function argument that is still being assembled. The segment object is
        /// untyped, so the SegmentType tag is the only record of whether it is an unprocessed
        /// piece, a value or an operator. The object and its tag must be set together.
        /// </summary>
        class ArgSegment {
            public object segment;
            public SegmentType type;
            /// <summary>
            /// Stores the object and its tag as given, without checking that they agree.
            /// </summary>
            public ArgSegment(object obj, SegmentType t) {
                segment = obj;
                type = t;
            }
        }
        /// <summary>
        /// Tag for ArgSegment.segment. UNPROCESSED is the zero value, so a zero-initialised tag
        /// reads as unprocessed.
        /// </summary>
        enum SegmentType : int {
            UNPROCESSED,
            VALUE,
            OPERATOR
        }
        /// <summary>
        /// Static and not readonly, so an assignment anywhere changes it for every evaluator
        /// instance.
        /// </summary>
        static int m_maxArgCount = 255;
        /// <summary>
        /// Length of m_indices and the nesting limit tested by CheckRecursion. The constructor
        /// sizes the array from it once. It must not be raised after an instance exists, or
        /// CheckRecursion could write past the end of that instance's array.
        /// </summary>
        static int m_indexArraySize = 20;
        /// <summary>
        /// Stack of the indices currently being evaluated, filled from slot 0. Only the first
        /// m_indexCount slots are live; stale slots above them are overwritten on the next push.
        /// </summary>
        int[] m_indices;
        /// <summary>
        /// Depth of m_indices. Each successful CheckRecursion raises it, UncheckRecursion lowers
        /// it, and it is reset to 0 whenever a circular dependence is reported.
        /// </summary>
        int m_indexCount;
        /// <summary>
        /// An interval endpoint tagged with the range it came from. OpRangeIntersection sorts four
        /// of these per axis and uses rangeId (1 for the first range, 2 for the second) to tell
        /// which range opens or closes at each endpoint.
        /// </summary>
        class ValueIdPair {
            public uint val;
            public uint rangeId;
            public ValueIdPair(uint v, uint id) {
                val = v;
                rangeId = id;
            }
        }
        /// <summary>
        /// Holds a function id plus two argument lists: processedArgs of ExcelValue and argBuilder
        /// of ArgSegment. For PARENTHESIS both lists stay null, so code must check the id before
        /// touching them.
        /// </summary>
        class ExcelFunction {
            public FunctionID functionId;
            public List<ExcelValue> processedArgs;
            public List<ArgSegment> argBuilder;
            public ExcelFunction(FunctionID id) {
                functionId = id;
                // Only a PARENTHESIS node skips the lists; every named function starts with two
                // empty lists.
                if (functionId != FunctionID.PARENTHESIS) {
                    processedArgs = new List<ExcelValue>();
                    argBuilder = new List<ArgSegment>();
                }
            }
        }
        /// <summary>
        /// Growable buffer of doubles. The values array may be longer than the data: only indices
        /// below count hold added values, and allocatedSize tracks values.Length after each growth.
        /// </summary>
        class RangeValues {
            /// <summary>
            /// Initial capacity and growth step. The buffer grows 20 slots at a time, so the 21st
            /// value resizes it to 40 and the 41st to 60.
            /// </summary>
            public const int blockSize = 20;
            public double[] values;
            public int count;
            public int allocatedSize;
            /// <summary>
            /// Reset gives a new object 20 slots and a count of 0.
            /// </summary>
            public RangeValues() {
                Reset();
            }
            /// <summary>
            /// Appends val, first enlarging the array by blockSize when count has reached the
            /// allocated size; Array.Resize copies the existing values into the larger array.
            /// Returns 1 on success. Any exception is reported as errOUTOFMEMORY, and because count
            /// is raised only after the store, a failed add leaves count and the stored values
            /// unchanged.
            /// </summary>
            public int AddValue(double val) {
                int currentAllocatedSize;
                try {
                    currentAllocatedSize = allocatedSize;
                    if (count == currentAllocatedSize) {
                        // The resize must come before the store; without it the write at index
                        // count would throw once count equals the array length.
                        Array.Resize<double>(ref this.values, currentAllocatedSize + RangeValues.blockSize);
                        allocatedSize += RangeValues.blockSize;
                    }
                    // count is raised only after the store succeeds, so it always equals the
                    // number of values written.
                    this.values[count] = val;
                    count += 1;
                } catch (Exception e) {
                    return (int)err.errOUTOFMEMORY;
                }
                return 1;
            }
            /// <summary>
            /// Replaces the array with a fresh one of blockSize slots instead of clearing it, so
            /// any reference to the old values array keeps its contents. The constructor also calls
            /// it to set the initial state.
            /// </summary>
            public void Reset() {
                values = new double[RangeValues.blockSize];
                allocatedSize = RangeValues.blockSize;
                count = 0;
            }
            /// <summary>
            /// Sorts only the first count entries in ascending order, so the unused tail of zero
            /// slots stays out of the sort and cannot appear among the values.
            /// </summary>
            public void SortValues() {
                Array.Sort<double>(values, 0, count);
            }
        }
        /// <summary>
        /// Filled once by the constructor from the workbook's defined names. It is keyed by name
        /// only, the first occurrence of a name wins, and print-area names are kept out of it.
        /// </summary>
        Dictionary<string, string> m_definedNameTable;  // Defined name -> formula.
        /// <summary>
        /// Maps a function name to a boxed FunctionID. Keys are the upper-case Excel names, and a
        /// Hashtable built with the default comparer matches strings case-sensitively. A lookup
        /// must therefore use the upper-case spelling: "SUM" is found, "sum" is not.
        /// </summary>
        Hashtable m_functionTable;
        /// <summary>
        /// Maps an operator token to an ExcelOperator. Unary minus is stored under "-x" so that it
        /// does not collide with the binary "-" key; the caller must choose the key from context.
        /// </summary>
        Hashtable m_operatorTable;
        /// <summary>
        /// Values are boxed ErrorID members, so a lookup returns object and needs a cast back to
        /// ErrorID. Keys must match the literal exactly, including case and punctuation.
        /// </summary>
        Hashtable m_errorValueTable;  // e.g. #N/A -> ErrorID enum
        /// <summary>
        /// Print-area text per sheet, keyed by the defined name's LocalSheetId. A print area
        /// without a LocalSheetId is stored under key 0, the same key as sheet id 0, and the first
        /// entry for a key is the one kept.
        /// </summary>
        Dictionary<int, string> m_printAreaTable;
        /// <summary>
        /// Fixed en-US culture, used to format numbers for concatenation and to compare text in
        /// comparisons. Results therefore do not depend on the culture of the machine running the
        /// export.
        /// </summary>
        CultureInfo m_culture;
        /// <summary>
        /// Pushes index onto the evaluation stack and returns 1, or returns errCIRCULARDEPENDENCE
        /// when the index is already on the stack or the stack is full. A repeat is looked for only
        /// once at least two entries are present, so pushing 5, 5, 5 succeeds twice and fails on
        /// the third push. On either failure the whole stack is cleared and the count reset to 0. A
        /// failed push therefore needs no matching UncheckRecursion, though calling one is harmless
        /// because UncheckRecursion stops at zero.
        /// </summary>
        int CheckRecursion(int index) {
	    if (m_indexCount >= 2) {
		int[] array;
		int counter, ctr;
		// Depth limit: with m_indexArraySize at 20, slots 0 to 19 can be filled, and the call made
		// while all 20 are in use fails.
		if (m_indexCount >= m_indexArraySize) {
		    Array.Clear(m_indices, 0, m_indices.Length);
		    m_indexCount = 0;
		    return (int)err.errCIRCULARDEPENDENCE;
		}
		// The new index is written before the scan, but m_indexCount is not yet raised. On success
		// the index becomes live at the increment below; on failure the clear wipes it.
		m_indices[m_indexCount] = index;
		counter = 0;
		ctr = m_indexCount;
		// Scans the live entries below the new slot. For a stack of 3, 7 and an incoming 7, the
		// scan hits slot 1 and reports a circular dependence.
		if (counter < ctr) {
		    array = m_indices;
		    do {
			if (index == array[counter]) {
			    // Clearing the whole array, not only the live part, also erases the entry just
			    // written at slot m_indexCount.
			    Array.Clear(array, 0, array.Length);
			    m_indexCount = 0;
			    return (int)err.errCIRCULARDEPENDENCE;
			}
			counter++;
		    } while (counter < ctr);
		}
	    } else {
		// Depth 0 or 1: the index is stored without checking for a repeat.
		m_indices[m_indexCount] = index;
	    }
	    m_indexCount++;
	    return 1;
        }
        /// <summary>
        /// Pops the top entry. The count never goes below 0, so unmatched calls after a failure
        /// reset leave the stack empty rather than negative. The popped slot is not cleared; the
        /// next push overwrites it.
        /// </summary>
        void UncheckRecursion() {
	    if (m_indexCount <= 0) {
		m_indexCount = 0;
	    } else {
		m_indexCount--;
	    }
        }
        /// <summary>
        /// Routes a function call to its implementation by fn.functionId and returns that method's
        /// status, with the result written through the ref parameter. Only MAX, MEDIAN, MIN and SUM
        /// receive the workbook together with index, column and row; COLUMN gets only col and ROW
        /// only row, and the other implemented functions see just fn. Both xlsx and fn must be
        /// non-null, otherwise errINVALIDARG is returned and result is left untouched.
        /// </summary>
        int EvaluateFunction(XlsxExporter xlsx, ExcelFunction fn, ref ExcelValue result, int index, int col, int row) {
            if (xlsx != null && fn != null) {
                try {
                    // When an id gets an implementation, its case label must be removed from the
                    // long shared list below, because C# does not allow the same case label twice
                    // in one switch.
                    switch (fn.functionId) {
                        case FunctionID.AND:
                            return FnAND(fn, ref result);
                        case FunctionID.COLUMN:
                            return FnCOLUMN(fn, ref result, col);
                        case FunctionID.CONCATENATE:
                            return FnCONCATENATE(fn, ref result);
                        case FunctionID.COUNTIF:
                            return FnCOUNTIF(fn, ref result);
                        case FunctionID.DATEDIF:
                            return FnDATEDIF(fn, ref result);
                        case FunctionID.EVEN:
                            return FnEVEN(fn, ref result);
                        case FunctionID.FalseValue:
                            return FnFALSE(fn, ref result);
                        case FunctionID.FIND:
                            return FnFIND(fn, ref result);
                        case FunctionID.IF:
                            return FnIF(fn, ref result);
                        case FunctionID.IFERROR:
                            return FnIFERROR(fn, ref result);
                        case FunctionID.INDEX:
                            return FnINDEX(fn, ref result);
                        case FunctionID.Int:
                            return FnINT(fn, ref result);
                        case FunctionID.ISERR:
                            return FnISERR(fn, ref result);
                        case FunctionID.ISERROR:
                            return FnISERROR(fn, ref result);
                        case FunctionID.LEFT:
                            return FnLEFT(fn, ref result);
                        case FunctionID.MATCH:
                            return FnMATCH(fn, ref result);
                        case FunctionID.MAX:
                            return FnMAX(xlsx, fn, ref result, index, col, row);
                        case FunctionID.MEDIAN:
                            return FnMEDIAN(xlsx, fn, ref result, index, col, row);
                        case FunctionID.MIN:
                            return FnMIN(xlsx, fn, ref result, index, col, row);
                        case FunctionID.Mod:
                            return FnMOD(fn, ref result);
                        case FunctionID.NOT:
                            return FnNOT(fn, ref result);
                        case FunctionID.NOW:
                            return FnNOW(fn, ref result);
                        case FunctionID.ODD:
                            return FnODD(fn, ref result);
                        case FunctionID.OR:
                            return FnOR(fn, ref result);
                        case FunctionID.RAND:
                            return FnRAND(fn, ref result);
                        case FunctionID.ROW:
                            return FnROW(fn, ref result, row);
                        case FunctionID.SEARCH:
                            return FnSEARCH(fn, ref result);
                        case FunctionID.SUM:
                            return FnSUM(xlsx, fn, ref result, index, col, row);
                        case FunctionID.TODAY:
                            return FnTODAY(fn, ref result);
                        case FunctionID.TrueValue:
                            return FnTRUE(fn, ref result);
                        case FunctionID.WEEKDAY:
                            return FnWEEKDAY(fn, ref result);
                        // These two ids never name a callable function, so asking to evaluate them
                        // is treated as an invalid argument.
                        case FunctionID.UNSPECIFIED:
                        case FunctionID.PARENTHESIS:
                            return (int)err.errINVALIDARG;
                        case FunctionID.ABS:
                        case FunctionID.ACCRINT:
                        case FunctionID.ACCRINTM:
                        case FunctionID.ACOS:
                        case FunctionID.ACOSH:
                        case FunctionID.ACOT:
                        case FunctionID.ACOTH:
                        case FunctionID.AGGREGATE:
                        case FunctionID.ADDRESS:
                        case FunctionID.AMORDEGRC:
                        case FunctionID.AMORLINC:
                        case FunctionID.ARABIC:
                        case FunctionID.AREAS:
                        case FunctionID.ASC:
                        case FunctionID.ASIN:
                        case FunctionID.ASINH:
                        case FunctionID.ATAN:
                        case FunctionID.ATAN2:
                        case FunctionID.ATANH:
                        case FunctionID.AVEDEV:
                        case FunctionID.AVERAGE:
                        case FunctionID.AVERAGEA:
                        case FunctionID.AVERAGEIF:
                        case FunctionID.AVERAGEIFS:
                        case FunctionID.BAHTTEXT:
                        case FunctionID.BASE:
                        case FunctionID.BESSELI:
                        case FunctionID.BESSELJ:
                        case FunctionID.BESSELK:
                        case FunctionID.BESSELY:
                        case FunctionID.BETADIST:
                        case FunctionID.BETA_DIST:
                        case FunctionID.BETAINV:
                        case FunctionID.BETA_INV:
                        case FunctionID.BIN2DEC:
                        case FunctionID.BIN2HEX:
                        case FunctionID.BIN2OCT:
                        case FunctionID.BINOMDIST:
                        case FunctionID.BINOM_DIST:
                        case FunctionID.BINOM_DIST_RANGE:
                        case FunctionID.BINOM_INV:
                        case FunctionID.BITAND:
                        case FunctionID.BITLSHIFT:
                        case FunctionID.BITOR:
                        case FunctionID.BITRSHIFT:
                        case FunctionID.BITXOR:
                        case FunctionID.CALL:
                        case FunctionID.CEILING:
                        case FunctionID.CEILING_MATH:
                        case FunctionID.CEILING_PRECISE:
                        case FunctionID.CELL:
                        case FunctionID.Char:
                        case FunctionID.CHIDIST:
                        case FunctionID.CHIINV:
                        case FunctionID.CHITEST:
                        case FunctionID.CHISQ_DIST:
                        case FunctionID.CHISQ_INV:
                        case FunctionID.CHISQ_INV_RT:
                        case FunctionID.CHISQ_TEST:
                        case FunctionID.CHOOSE:
                        case FunctionID.CLEAN:
                        case FunctionID.CODE:
                        case FunctionID.COLUMNS:
                        case FunctionID.COMBIN:
                        case FunctionID.COMBINA:
                        case FunctionID.COMPLEX:
                        case FunctionID.CONCAT:
                        case FunctionID.CONFIDENCE:
                        case FunctionID.CONFIDENCE_NORM:
                        case FunctionID.CONFIDENCE_T:
                        case FunctionID.CONVERT:
                        case FunctionID.CORREL:
                        case FunctionID.COS:
                        case FunctionID.COSH:
                        case FunctionID.COT:
                        case FunctionID.COTH:
                        case FunctionID.COUNT:
                        case FunctionID.COUNTA:
                        case FunctionID.COUNTBLANK:
                        case FunctionID.COUNTIFS:
                        case FunctionID.COUPDAYBS:
                        case FunctionID.COUPDAYS:
                        case FunctionID.COUPDAYSNC:
                        case FunctionID.COUPNCD:
                        case FunctionID.COUPNUM:
                        case FunctionID.COUPPCD:
                        case FunctionID.COVAR:
                        case FunctionID.COVARIANCE_P:
                        case FunctionID.COVARIANCE_S:
                        case FunctionID.CRITBINOM:
                        case FunctionID.CSC:
                        case FunctionID.CSCH:
                        case FunctionID.CUBEKPIMEMBER:
                        case FunctionID.CUBEMEMBER:
                        case FunctionID.CUBEMEMBERPOPERTY:
                        case FunctionID.CUBERANKEDMEMBER:
                        case FunctionID.CUBESET:
                        case FunctionID.CUBESETCOUNT:
                        case FunctionID.CUBEVALUE:
                        case FunctionID.CUMIPMT:
                        case FunctionID.CUMPRINC:
                        case FunctionID.Date:
                        case FunctionID.DATEVALUE:
                        case FunctionID.DAVERAGE:
                        case FunctionID.DAY:
                        case FunctionID.DAYS:
                        case FunctionID.DAYS360:
                        case FunctionID.DB:
                        case FunctionID.DBCS:
                        case FunctionID.DCOUNT:
                        case FunctionID.DCOUNTA:
                        case FunctionID.DDB:
                        case FunctionID.DEC2BIN:
                        case FunctionID.DEC2HEX:
                        case FunctionID.DEC2OCT:
                        case FunctionID.DECIMAL:
                        case FunctionID.DEGREES:
                        case FunctionID.DELTA:
                        case FunctionID.DEVSQ:
                        case FunctionID.DGET:
                        case FunctionID.DISC:
                        case FunctionID.DMAX:
                        case FunctionID.DMIN:
                        case FunctionID.DOLLAR:
                        case FunctionID.DOLLARDE:
                        case FunctionID.DOLLARFR:
                        case FunctionID.DPRODUCT:
                        case FunctionID.DSTDEV:
                        case FunctionID.DSTDEVP:
                        case FunctionID.DSUM:
                        case FunctionID.DURATION:
                        case FunctionID.DVAR:
                        case FunctionID.DVARP:
                        case FunctionID.EDATE:
                        case FunctionID.EFFECT:
                        case FunctionID.ENCODEURL:
                        case FunctionID.EOMONTH:
                        case FunctionID.ERF:
                        case FunctionID.ERF_PRECISE:
                        case FunctionID.ERFC:
                        case FunctionID.ERFC_PRECISE:
                        case FunctionID.ERROR_TYPE:
                        case FunctionID.EUROCONVERT:
                        case FunctionID.EXACT:
                        case FunctionID.EXP:
                        case FunctionID.EXPON_DIST:
                        case FunctionID.EXPONDIST:
                        case FunctionID.FACT:
                        case FunctionID.FACTDOUBLE:
                        case FunctionID.F_DIST:
                        case FunctionID.FDIST:
                        case FunctionID.F_DIST_RT:
                        case FunctionID.FILTER:
                        case FunctionID.FILTERXML:
                        case FunctionID.FINDB:
                        case FunctionID.F_INV:
                        case FunctionID.F_INV_RT:
                        case FunctionID.FINV:
                        case FunctionID.FISHER:
                        case FunctionID.FISHERINV:
                        case FunctionID.Fixed:
                        case FunctionID.FLOOR:
                        case FunctionID.FLOOR_MATH:
                        case FunctionID.FLOOR_PRECISE:
                        case FunctionID.FORECAST:
                        case FunctionID.FORECAST_ETS:
                        case FunctionID.FORECAST_ETS_CONFINT:
                        case FunctionID.FORECAST_ETS_SEASONALITY:
                        case FunctionID.FORECAST_ETS_STAT:
                        case FunctionID.FORMULATEXT:
                        case FunctionID.FREQUENCY:
                        case FunctionID.F_TEST:
                        case FunctionID.FV:
                        case FunctionID.FVSCHEDULE:
                        case FunctionID.GAMMA:
                        case FunctionID.GAMMA_DIST:
                        case FunctionID.GAMMADIST:
                        case FunctionID.GAMMA_INV:
                        case FunctionID.GAMMALN:
                        case FunctionID.GAMMALN_PRECISE:
                        case FunctionID.GAUSS:
                        case FunctionID.GCD:
                        case FunctionID.GEOMEAN:
                        case FunctionID.GESTEP:
                        case FunctionID.GETPIVOTDATA:
                        case FunctionID.GROWTH:
                        case FunctionID.HARMEAN:
                        case FunctionID.HEX2BIN:
                        case FunctionID.HEX2DEC:
                        case FunctionID.HEX2OCT:
                        case FunctionID.HLOOKUP:
                        case FunctionID.HOUR:
                        case FunctionID.HYPERLINK:
                        case FunctionID.HYPGEOM_DIST:
                        case FunctionID.HYPGEOMDIST:
                        case FunctionID.IFNA:
                        case FunctionID.IFS:
                        case FunctionID.IMABS:
                        case FunctionID.IMAGINARY:
                        case FunctionID.IMARGUMENT:
                        case FunctionID.IMCONJUGATE:
                        case FunctionID.IMCOS:
                        case FunctionID.IMCOSH:
                        case FunctionID.IMCOT:
                        case FunctionID.IMCSC:
                        case FunctionID.IMCSCH:
                        case FunctionID.IMDIV:
                        case FunctionID.IMEXP:
                        case FunctionID.IMLN:
                        case FunctionID.IMLOG10:
                        case FunctionID.IMLOG2:
                        case FunctionID.IMPOWER:
                        case FunctionID.IMPRODUCT:
                        case FunctionID.IMREAL:
                        case FunctionID.IMSEC:
                        case FunctionID.IMSECH:
                        case FunctionID.IMSIN:
                        case FunctionID.IMSINH:
                        case FunctionID.IMSQRT:
                        case FunctionID.IMSUB:
                        case FunctionID.IMSUM:
                        case FunctionID.IMTAN:
                        case FunctionID.INDIRECT:
                        case FunctionID.INFO:
                        case FunctionID.INTERCEPT:
                        case FunctionID.INTRATE:
                        case FunctionID.IPMT:
                        case FunctionID.IRR:
                        case FunctionID.ISBLANK:
                        case FunctionID.ISEVEN:
                        case FunctionID.ISFORMULA:
                        case FunctionID.ISLOGICAL:
                        case FunctionID.ISNA:
                        case FunctionID.ISNONTEXT:
                        case FunctionID.ISNUMBER:
                        case FunctionID.ISODD:
                        case FunctionID.ISREF:
                        case FunctionID.ISTEXT:
                        case FunctionID.ISO_CEILING:
                        case FunctionID.ISOWEEKNUM:
                        case FunctionID.ISPMT:
                        case FunctionID.JIS:
                        case FunctionID.KURT:
                        case FunctionID.LARGE:
                        case FunctionID.LCM:
                        case FunctionID.LEFTB:
                        case FunctionID.Len:
                        case FunctionID.LenB:
                        case FunctionID.LINEST:
                        case FunctionID.LN:
                        case FunctionID.LOG:
                        case FunctionID.LOG10:
                        case FunctionID.LOGEST:
                        case FunctionID.LOGINV:
                        case FunctionID.LOGNORM_DIST:
                        case FunctionID.LOGNORMDIST:
                        case FunctionID.LOGNORM_INV:
                        case FunctionID.LOOKUP:
                        case FunctionID.LOWER:
                        case FunctionID.MAXA:
                        case FunctionID.MAXIFS:
                        case FunctionID.MDETERM:
                        case FunctionID.MDURATION:
                        case FunctionID.MID:
                        case FunctionID.MIDB:
                        case FunctionID.MINIFS:
                        case FunctionID.MINA:
                        case FunctionID.MINUTE:
                        case FunctionID.MINVERSE:
                        case FunctionID.MIRR:
                        case FunctionID.MMULT:
                        case FunctionID.MODE:
                        case FunctionID.MODE_MULT:
                        case FunctionID.MODE_SNGL:
                        case FunctionID.MONTH:
                        case FunctionID.MROUND:
                        case FunctionID.MULTINOMIAL:
                        case FunctionID.MUNIT:
                        case FunctionID.N:
                        case FunctionID.NA:
                        case FunctionID.NEGBINOM_DIST:
                        case FunctionID.NEGBINOMDIST:
                        case FunctionID.NETWORKDAYS:
                        case FunctionID.NETWORKDAYS_INTL:
                        case FunctionID.NOMINAL:
                        case FunctionID.NORM_DIST:
                        case FunctionID.NORMDIST:
                        case FunctionID.NORMINV:
                        case FunctionID.NORM_INV:
                        case FunctionID.NORM_S_DIST:
                        case FunctionID.NORMSDIST:
                        case FunctionID.NORM_S_INV:
                        case FunctionID.NPER:
                        case FunctionID.NPV:
                        case FunctionID.NUMBERVALUE:
                        case FunctionID.OCT2BIN:
                        case FunctionID.OCT2DEC:
                        case FunctionID.OCT2HEX:
                        case FunctionID.ODDFPRICE:
                        case FunctionID.ODDFYIELD:
                        case FunctionID.ODDLPRICE:
                        case FunctionID.ODDLYIELD:
                        case FunctionID.OFFSET:
                        case FunctionID.PDURATION:
                        case FunctionID.PEARSON:
                        case FunctionID.PERCENTILE_EXC:
                        case FunctionID.PERCENTILE_INC:
                        case FunctionID.PERCENTILE:
                        case FunctionID.PERCENTILERANK_EXC:
                        case FunctionID.PERCENTILERANK_INC:
                        case FunctionID.PERCENTRANK:
                        case FunctionID.PERMUT:
                        case FunctionID.PERMUTATIONA:
                        case FunctionID.PHI:
                        case FunctionID.PHONETIC:
                        case FunctionID.Pi:
                        case FunctionID.PMT:
                        case FunctionID.POISSON_DIST:
                        case FunctionID.POISSON:
                        case FunctionID.POWER:
                        case FunctionID.PPMT:
                        case FunctionID.PRICE:
                        case FunctionID.PRICEDISC:
                        case FunctionID.PRICEMAT:
                        case FunctionID.PROB:
                        case FunctionID.PRODUCT:
                        case FunctionID.PROPER:
                        case FunctionID.PV:
                        case FunctionID.QUARTILE:
                        case FunctionID.QUARTILE_EXC:
                        case FunctionID.QUARTILE_INC:
                        case FunctionID.QUOTIENT:
                        case FunctionID.RADIANS:
                        case FunctionID.RANDARRAY:
                        case FunctionID.RANDBETWEEN:
                        case FunctionID.RANK_AVG:
                        case FunctionID.RANK_EQ:
                        case FunctionID.RANK:
                        case FunctionID.RATE:
                        case FunctionID.RECEIVED:
                        case FunctionID.REGISTER_ID:
                        case FunctionID.REPLACE:
                        case FunctionID.REPLACEB:
                        case FunctionID.RETP:
                        case FunctionID.RIGHT:
                        case FunctionID.RIGHTB:
                        case FunctionID.ROMAN:
                        case FunctionID.ROUND:
                        case FunctionID.ROUNDDOWN:
                        case FunctionID.ROUNDUP:
                        case FunctionID.ROWS:
                        case FunctionID.RRI:
                        case FunctionID.RSQ:
                        case FunctionID.RTD:
                        case FunctionID.SEARCHB:
                        case FunctionID.SEC:
                        case FunctionID.SECH:
                        case FunctionID.SECOND:
                        case FunctionID.SEQUENCE:
                        case FunctionID.SERIESSUM:
                        case FunctionID.SHEET:
                        case FunctionID.SHEETS:
                        case FunctionID.SIGN:
                        case FunctionID.SIN:
                        case FunctionID.SINGLE:
                        case FunctionID.SINH:
                        case FunctionID.SKEW:
                        case FunctionID.SKEW_P:
                        case FunctionID.SLN:
                        case FunctionID.SLOPE:
                        case FunctionID.SMALL:
                        case FunctionID.SORT:
                        case FunctionID.SORTBY:
                        case FunctionID.SQRT:
                        case FunctionID.SQRTPI:
                        case FunctionID.STANDARDIZE:
                        case FunctionID.STDEV:
                        case FunctionID.STDEV_P:
                        case FunctionID.STDEV_S:
                        case FunctionID.STDEVA:
                        case FunctionID.STDEVP:
                        case FunctionID.STDEVPA:
                        case FunctionID.STEYX:
                        case FunctionID.SUBSTITUTE:
                        case FunctionID.SUBTOTAL:
                        case FunctionID.SUMIF:
                        case FunctionID.SUMIFS:
                        case FunctionID.SUMPRODUCT:
                        case FunctionID.SUMSQ:
                        case FunctionID.SUMX2MY2:
                        case FunctionID.SUMX2PY2:
                        case FunctionID.SUMXMY2:
                        case FunctionID.SWITCH:
                        case FunctionID.SYD:
                        case FunctionID.T:
                        case FunctionID.TAN:
                        case FunctionID.TANH:
                        case FunctionID.TBILLEQ:
                        case FunctionID.TBILLPRICE:
                        case FunctionID.TBILLYIELD:
                        case FunctionID.T_DIST:
                        case FunctionID.T_DIST_2T:
                        case FunctionID.T_DIST_RT:
                        case FunctionID.TDIST:
                        case FunctionID.Text:
                        case FunctionID.TEXTJOIN:
                        case FunctionID.TIME:
                        case FunctionID.TIMEVALUE:
                        case FunctionID.T_INV:
                        case FunctionID.T_INV_2T:
                        case FunctionID.TINV:
                        case FunctionID.TRANSPOSE:
                        case FunctionID.TREND:
                        case FunctionID.TRIM:
                        case FunctionID.TRIMMEAN:
                        case FunctionID.TRUNC:
                        case FunctionID.T_TEST:
                        case FunctionID.TTEST:
                        case FunctionID.TYPE:
                        case FunctionID.UNICHAR:
                        case FunctionID.Unicode:
                        case FunctionID.UNIQUE:
                        case FunctionID.UPPER:
                        case FunctionID.VALUE:
                        case FunctionID.VAR:
                        case FunctionID.VAR_P:
                        case FunctionID.VAR_S:
                        case FunctionID.VARA:
                        case FunctionID.VARP:
                        case FunctionID.VARPA:
                        case FunctionID.VDB:
                        case FunctionID.VLOOKUP:
                        case FunctionID.WEBSERVICE:
                        case FunctionID.WEEKNUM:
                        case FunctionID.WEIBULL:
                        case FunctionID.WEIBULL_DIST:
                        case FunctionID.WORKDAY:
                        case FunctionID.WORKDAY_INTL:
                        case FunctionID.XIRR:
                        case FunctionID.XNPV:
                        case FunctionID.XOR:
                        case FunctionID.YEAR:
                        case FunctionID.YEARFRAC:
                        case FunctionID.YIELD:
                        case FunctionID.YIELDDISC:
                        case FunctionID.YIELDMAT:
                        case FunctionID.Z_TEST:
                        case FunctionID.ZTEST:
                            // Recognised names without an implementation: result becomes a
                            // default-constructed ExcelValue and the call returns 1.
                            result = new ExcelValue();
                            return 1;
                        // Reached by any id with no case above, such as an integer cast to
                        // FunctionID that matches no declared member.
                        default:
                            return (int)err.errINVALIDARG;
                    }
                }
                catch (Exception e) {
                    return (int)err.errOUTOFMEMORY;
                }
            }
            // A null workbook or function is rejected before any dispatch.
            return (int)err.errINVALIDARG;
       }
        /// <summary>
        /// Returns the text strictly between two delimiter positions, excluding both. For "SUM(A1)"
        /// with start 3 at '(' and end 6 at ')', length is 3 and the result is "A1". When the
        /// positions are adjacent or reversed, as for "()", or when formula is null, the result is
        /// null rather than an empty string, so callers must test for null. An end beyond
        /// formula.Length makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        string ExtractSegment(string formula, int start, int end) {
	    string subSegment = null;
	    if (formula != null) {
		int length = end - start;
		// A length of 1 means the delimiters are adjacent and nothing lies between them. The
		// substring starts one past start and stops just before end.
		if (length > 1) {
		    subSegment = formula.Substring(start + 1, length - 1);
		}
	    }
	    return subSegment;
        }
        /// <summary>
        /// Builds the error-literal table from scratch on each call. Returns 1, or errOUTOFMEMORY
        /// if an Add throws. Hashtable.Add also throws on a repeated key; that would be reported
        /// under the same code and leave the table partly filled.
        /// </summary>
        int InitErrorValueTable() {
	    m_errorValueTable = new Hashtable();
	    try {
		// Keys are the error literals exactly as written in cells, including the leading #.
		m_errorValueTable.Add(@"#N/A", ErrorID.ERRORNA);
		m_errorValueTable.Add(@"#VALUE!", ErrorID.ERRORVALUE);
		m_errorValueTable.Add(@"#REF!", ErrorID.ERRORREF);
		m_errorValueTable.Add(@"#DIV/0!", ErrorID.ERRORDIVBYZERO);
		m_errorValueTable.Add(@"#NUM!", ErrorID.ERRORNUM);
		m_errorValueTable.Add(@"#NAME?", ErrorID.ERRORNAME);
		m_errorValueTable.Add(@"#NULL!", ErrorID.ERRORNULL);
	    } catch (Exception e) {
		return (int)err.errOUTOFMEMORY;
	    }
	    return 1;
        }
        /// <summary>
        /// Builds the name-to-FunctionID table, replacing any earlier one. Keys use Excel's dotted
        /// upper-case names while enum members use underscores, so "CEILING.MATH" maps to
        /// CEILING_MATH. A name added twice makes Hashtable.Add throw ArgumentException. The catch
        /// reports that as errOUTOFMEMORY with the table left partly filled, and the constructor
        /// then skips InitOperatorTable.
        /// </summary>
        int InitFunctionTable() {
            m_functionTable = new Hashtable();
            try {
                // Hashtable lookup does not depend on the order of these Add calls, so a new name
                // can go anywhere in the list as long as its key is new.
                m_functionTable.Add(@"ABS", FunctionID.ABS);
                m_functionTable.Add(@"ACCRINT", FunctionID.ACCRINT);
                m_functionTable.Add(@"ACCRINTM", FunctionID.ACCRINTM);
                m_functionTable.Add(@"ACOS", FunctionID.ACOS);
                m_functionTable.Add(@"ACOSH", FunctionID.ACOSH);
                m_functionTable.Add(@"ACOT", FunctionID.ACOT);
                m_functionTable.Add(@"ACOTH", FunctionID.ACOTH);
                m_functionTable.Add(@"AGGREGATE", FunctionID.AGGREGATE);
                m_functionTable.Add(@"ADDRESS", FunctionID.ADDRESS);
                m_functionTable.Add(@"AMORDEGRC", FunctionID.AMORDEGRC);
                m_functionTable.Add(@"AMORLINC", FunctionID.AMORLINC);
                m_functionTable.Add(@"AND", FunctionID.AND);
                m_functionTable.Add(@"ARABIC", FunctionID.ARABIC);
                m_functionTable.Add(@"AREAS", FunctionID.AREAS);
                m_functionTable.Add(@"ASC", FunctionID.ASC);
                m_functionTable.Add(@"ASIN", FunctionID.ASIN);
                m_functionTable.Add(@"ASINH", FunctionID.ASINH);
                m_functionTable.Add(@"ATAN", FunctionID.ATAN);
                m_functionTable.Add(@"ATAN2", FunctionID.ATAN2);
                m_functionTable.Add(@"ATANH", FunctionID.ATANH);
                m_functionTable.Add(@"AVEDEV", FunctionID.AVEDEV);
                m_functionTable.Add(@"AVERAGE", FunctionID.AVERAGE);
                m_functionTable.Add(@"AVERAGEA", FunctionID.AVERAGEA);
                m_functionTable.Add(@"AVERAGEIF", FunctionID.AVERAGEIF);
                m_functionTable.Add(@"AVERAGEIFS", FunctionID.AVERAGEIFS);
                m_functionTable.Add(@"BAHTTEXT", FunctionID.BAHTTEXT);
                m_functionTable.Add(@"BASE", FunctionID.BASE);
                m_functionTable.Add(@"BESSELI", FunctionID.BESSELI);
                m_functionTable.Add(@"BESSELJ", FunctionID.BESSELJ);
                m_functionTable.Add(@"BESSELK", FunctionID.BESSELK);
                m_functionTable.Add(@"BESSELY", FunctionID.BESSELY);
                m_functionTable.Add(@"BETADIST", FunctionID.BETADIST);
                m_functionTable.Add(@"BETA.DIST", FunctionID.BETA_DIST);
                m_functionTable.Add(@"BETAINV", FunctionID.BETAINV);
                m_functionTable.Add(@"BETA.INV", FunctionID.BETA_INV);
                m_functionTable.Add(@"BIN2DEC", FunctionID.BIN2DEC);
                m_functionTable.Add(@"BIN2HEX", FunctionID.BIN2HEX);
                m_functionTable.Add(@"BIN2OCT", FunctionID.BIN2OCT);
                m_functionTable.Add(@"BINOMDIST", FunctionID.BINOMDIST);
                m_functionTable.Add(@"BINOM.DIST", FunctionID.BINOM_DIST);
                m_functionTable.Add(@"BINOM.DIST.RANGE", FunctionID.BINOM_DIST_RANGE);
                m_functionTable.Add(@"BINOM.INV", FunctionID.BINOM_INV);
                m_functionTable.Add(@"BITAND", FunctionID.BITAND);
                m_functionTable.Add(@"BITLSHIFT", FunctionID.BITLSHIFT);
                m_functionTable.Add(@"BITOR", FunctionID.BITOR);
                m_functionTable.Add(@"BITRSHIFT", FunctionID.BITRSHIFT);
                m_functionTable.Add(@"BITXOR", FunctionID.BITXOR);
                m_functionTable.Add(@"CALL", FunctionID.CALL);
                m_functionTable.Add(@"CEILING", FunctionID.CEILING);
                m_functionTable.Add(@"CEILING.MATH", FunctionID.CEILING_MATH);
                m_functionTable.Add(@"CEILING.PRECISE", FunctionID.CEILING_PRECISE);
                m_functionTable.Add(@"CELL", FunctionID.CELL);
                m_functionTable.Add(@"CHAR", FunctionID.Char); // CHAR
                m_functionTable.Add(@"CHIDIST", FunctionID.CHIDIST);
                m_functionTable.Add(@"CHIINV", FunctionID.CHIINV);
                m_functionTable.Add(@"CHITEST", FunctionID.CHITEST);
                m_functionTable.Add(@"CHISQ.DIST", FunctionID.CHISQ_DIST);
                m_functionTable.Add(@"CHISQ.INV", FunctionID.CHISQ_INV);
                m_functionTable.Add(@"CHISQ.INV.RT", FunctionID.CHISQ_INV_RT);
                m_functionTable.Add(@"CHISQ.TEST", FunctionID.CHISQ_TEST);
                m_functionTable.Add(@"CHOOSE", FunctionID.CHOOSE);
                m_functionTable.Add(@"CLEAN", FunctionID.CLEAN);
                m_functionTable.Add(@"CODE", FunctionID.CODE);
                m_functionTable.Add(@"COLUMN", FunctionID.COLUMN);
                m_functionTable.Add(@"COLUMNS", FunctionID.COLUMNS);
                m_functionTable.Add(@"COMBIN", FunctionID.COMBIN);
                m_functionTable.Add(@"COMBINA", FunctionID.COMBINA);
                m_functionTable.Add(@"COMPLEX", FunctionID.COMPLEX);
                m_functionTable.Add(@"CONCAT", FunctionID.CONCAT);
                m_functionTable.Add(@"CONCATENATE", FunctionID.CONCATENATE);
                m_functionTable.Add(@"CONFIDENCE", FunctionID.CONFIDENCE);
                m_functionTable.Add(@"CONFIDENCE.NORM", FunctionID.CONFIDENCE_NORM);
                m_functionTable.Add(@"CONFIDENCE.T", FunctionID.CONFIDENCE_T);
                m_functionTable.Add(@"CONVERT", FunctionID.CONVERT);
                m_functionTable.Add(@"CORREL", FunctionID.CORREL);
                m_functionTable.Add(@"COS", FunctionID.COS);
                m_functionTable.Add(@"COSH", FunctionID.COSH);
                m_functionTable.Add(@"COT", FunctionID.COT);
                m_functionTable.Add(@"COTH", FunctionID.COTH);
                m_functionTable.Add(@"COUNT", FunctionID.COUNT);
                m_functionTable.Add(@"COUNTA", FunctionID.COUNTA);
                m_functionTable.Add(@"COUNTBLANK", FunctionID.COUNTBLANK);
                m_functionTable.Add(@"COUNTIF", FunctionID.COUNTIF);
                m_functionTable.Add(@"COUNTIFS", FunctionID.COUNTIFS);
                m_functionTable.Add(@"COUPDAYBS", FunctionID.COUPDAYBS);
                m_functionTable.Add(@"COUPDAYS", FunctionID.COUPDAYS);
                m_functionTable.Add(@"COUPDAYSNC", FunctionID.COUPDAYSNC);
                m_functionTable.Add(@"COUPNCD", FunctionID.COUPNCD);
                m_functionTable.Add(@"COUPNUM", FunctionID.COUPNUM);
                m_functionTable.Add(@"COUPPCD", FunctionID.COUPPCD);
                m_functionTable.Add(@"COVAR", FunctionID.COVAR);
                m_functionTable.Add(@"COVARIANCE.P", FunctionID.COVARIANCE_P);
                m_functionTable.Add(@"COVARIANCE.S", FunctionID.COVARIANCE_S);
                m_functionTable.Add(@"CRITBINOM", FunctionID.CRITBINOM);
                m_functionTable.Add(@"CSC", FunctionID.CSC);
                m_functionTable.Add(@"CSCH", FunctionID.CSCH);
                m_functionTable.Add(@"CUBEKPIMEMBER", FunctionID.CUBEKPIMEMBER);
                m_functionTable.Add(@"CUBEMEMBER", FunctionID.CUBEMEMBER);
                m_functionTable.Add(@"CUBEMEMBERPOPERTY", FunctionID.CUBEMEMBERPOPERTY);
                m_functionTable.Add(@"CUBERANKEDMEMBER", FunctionID.CUBERANKEDMEMBER);
                m_functionTable.Add(@"CUBESET", FunctionID.CUBESET);
                m_functionTable.Add(@"CUBESETCOUNT", FunctionID.CUBESETCOUNT);
                m_functionTable.Add(@"CUBEVALUE", FunctionID.CUBEVALUE);
                m_functionTable.Add(@"CUMIPMT", FunctionID.CUMIPMT);
                m_functionTable.Add(@"CUMPRINC", FunctionID.CUMPRINC);
                m_functionTable.Add(@"DATE", FunctionID.Date);
                m_functionTable.Add(@"DATEDIF", FunctionID.DATEDIF);
                m_functionTable.Add(@"DATEVALUE", FunctionID.DATEVALUE);
                m_functionTable.Add(@"DAVERAGE", FunctionID.DAVERAGE);
                m_functionTable.Add(@"DAY", FunctionID.DAY);
                m_functionTable.Add(@"DAYS", FunctionID.DAYS);
                m_functionTable.Add(@"DAYS360", FunctionID.DAYS360);
                m_functionTable.Add(@"DB", FunctionID.DB);
                m_functionTable.Add(@"DBCS", FunctionID.DBCS);
                m_functionTable.Add(@"DCOUNT", FunctionID.DCOUNT);
                m_functionTable.Add(@"DCOUNTA", FunctionID.DCOUNTA);
                m_functionTable.Add(@"DDB", FunctionID.DDB);
                m_functionTable.Add(@"DEC2BIN", FunctionID.DEC2BIN);
                m_functionTable.Add(@"DEC2HEX", FunctionID.DEC2HEX);
                m_functionTable.Add(@"DEC2OCT", FunctionID.DEC2OCT);
                m_functionTable.Add(@"DECIMAL", FunctionID.DECIMAL);
                m_functionTable.Add(@"DEGREES", FunctionID.DEGREES);
                m_functionTable.Add(@"DELTA", FunctionID.DELTA);
                m_functionTable.Add(@"DEVSQ", FunctionID.DEVSQ);
                m_functionTable.Add(@"DGET", FunctionID.DGET);
                m_functionTable.Add(@"DISC", FunctionID.DISC);
                m_functionTable.Add(@"DMAX", FunctionID.DMAX);
                m_functionTable.Add(@"DMIN", FunctionID.DMIN);
                m_functionTable.Add(@"DOLLAR", FunctionID.DOLLAR);
                m_functionTable.Add(@"DOLLARDE", FunctionID.DOLLARDE);
                m_functionTable.Add(@"DOLLARFR", FunctionID.DOLLARFR);
                m_functionTable.Add(@"DPRODUCT", FunctionID.DPRODUCT);
                m_functionTable.Add(@"DSTDEV", FunctionID.DSTDEV);
                m_functionTable.Add(@"DSTDEVP", FunctionID.DSTDEVP);
                m_functionTable.Add(@"DSUM", FunctionID.DSUM);
                m_functionTable.Add(@"DURATION", FunctionID.DURATION);
                m_functionTable.Add(@"DVAR", FunctionID.DVAR);
                m_functionTable.Add(@"DVARP", FunctionID.DVARP);
                m_functionTable.Add(@"EDATE", FunctionID.EDATE);
                m_functionTable.Add(@"EFFECT", FunctionID.EFFECT);
                m_functionTable.Add(@"ENCODEURL", FunctionID.ENCODEURL);
                m_functionTable.Add(@"EOMONTH", FunctionID.EOMONTH);
                m_functionTable.Add(@"ERF", FunctionID.ERF);
                m_functionTable.Add(@"ERF.PRECISE", FunctionID.ERF_PRECISE);
                m_functionTable.Add(@"ERFC", FunctionID.ERFC);
                m_functionTable.Add(@"ERFC.PRECISE", FunctionID.ERFC_PRECISE);
                m_functionTable.Add(@"ERROR.TYPE", FunctionID.ERROR_TYPE);
                m_functionTable.Add(@"EUROCONVERT", FunctionID.EUROCONVERT);
                m_functionTable.Add(@"EVEN", FunctionID.EVEN);
                m_functionTable.Add(@"EXACT", FunctionID.EXACT);
                m_functionTable.Add(@"EXP", FunctionID.EXP);
                m_functionTable.Add(@"EXPON.DIST", FunctionID.EXPON_DIST);
                m_functionTable.Add(@"EXPONDIST", FunctionID.EXPONDIST);
                m_functionTable.Add(@"FACT", FunctionID.FACT);
                m_functionTable.Add(@"FACTDOUBLE", FunctionID.FACTDOUBLE);
                m_functionTable.Add(@"FALSE", FunctionID.FalseValue); // FALSE
                m_functionTable.Add(@"F.DIST", FunctionID.F_DIST);
                m_functionTable.Add(@"FDIST", FunctionID.FDIST);
                m_functionTable.Add(@"F.DIST.RT", FunctionID.F_DIST_RT);
                m_functionTable.Add(@"FILTER", FunctionID.FILTER);
                m_functionTable.Add(@"FILTERXML", FunctionID.FILTERXML);
                m_functionTable.Add(@"FIND", FunctionID.FIND);
                m_functionTable.Add(@"FINDB", FunctionID.FINDB);
                m_functionTable.Add(@"F.INV", FunctionID.F_INV);
                m_functionTable.Add(@"F.INV.RT", FunctionID.F_INV_RT);
                m_functionTable.Add(@"FINV", FunctionID.FINV);
                m_functionTable.Add(@"FISHER", FunctionID.FISHER);
                m_functionTable.Add(@"FISHERINV", FunctionID.FISHERINV);
                m_functionTable.Add(@"FIXED", FunctionID.Fixed); // FIXED
                m_functionTable.Add(@"FLOOR", FunctionID.FLOOR);
                m_functionTable.Add(@"FLOOR.MATH", FunctionID.FLOOR_MATH);
                m_functionTable.Add(@"FLOOR.PRECISE", FunctionID.FLOOR_PRECISE);
                m_functionTable.Add(@"FORECAST", FunctionID.FORECAST);
                m_functionTable.Add(@"FORECAST.ETS", FunctionID.FORECAST_ETS);
                m_functionTable.Add(@"FORECAST.ETS.CONFINT", FunctionID.FORECAST_ETS_CONFINT);
                m_functionTable.Add(@"FORECAST.ETS.SEASONALITY", FunctionID.FORECAST_ETS_SEASONALITY);
                m_functionTable.Add(@"FORECAST.ETS.STAT", FunctionID.FORECAST_ETS_STAT);
                m_functionTable.Add(@"FORMULATEXT", FunctionID.FORMULATEXT);
                m_functionTable.Add(@"FREQUENCY", FunctionID.FREQUENCY);
                m_functionTable.Add(@"F.TEST", FunctionID.F_TEST);
                m_functionTable.Add(@"FV", FunctionID.FV);
                m_functionTable.Add(@"FVSCHEDULE", FunctionID.FVSCHEDULE);
                m_functionTable.Add(@"GAMMA", FunctionID.GAMMA);
                m_functionTable.Add(@"GAMMA.DIST", FunctionID.GAMMA_DIST);
                m_functionTable.Add(@"GAMMADIST", FunctionID.GAMMADIST);
                m_functionTable.Add(@"GAMMA.INV", FunctionID.GAMMA_INV);
                m_functionTable.Add(@"GAMMALN", FunctionID.GAMMALN);
                m_functionTable.Add(@"GAMMALN.PRECISE", FunctionID.GAMMALN_PRECISE);
                m_functionTable.Add(@"GAUSS", FunctionID.GAUSS);
                m_functionTable.Add(@"GCD", FunctionID.GCD);
                m_functionTable.Add(@"GEOMEAN", FunctionID.GEOMEAN);
                m_functionTable.Add(@"GESTEP", FunctionID.GESTEP);
                m_functionTable.Add(@"GETPIVOTDATA", FunctionID.GETPIVOTDATA);
                m_functionTable.Add(@"GROWTH", FunctionID.GROWTH);
                m_functionTable.Add(@"HARMEAN", FunctionID.HARMEAN);
                m_functionTable.Add(@"HEX2BIN", FunctionID.HEX2BIN);
                m_functionTable.Add(@"HEX2DEC", FunctionID.HEX2DEC);
                m_functionTable.Add(@"HEX2OCT", FunctionID.HEX2OCT);
                m_functionTable.Add(@"HLOOKUP", FunctionID.HLOOKUP);
                m_functionTable.Add(@"HOUR", FunctionID.HOUR);
                m_functionTable.Add(@"HYPERLINK", FunctionID.HYPERLINK);
                m_functionTable.Add(@"HYPGEOM.DIST", FunctionID.HYPGEOM_DIST);
                m_functionTable.Add(@"HYPGEOMDIST", FunctionID.HYPGEOMDIST);
                m_functionTable.Add(@"IF", FunctionID.IF);
                m_functionTable.Add(@"IFERROR", FunctionID.IFERROR);
                m_functionTable.Add(@"IFNA", FunctionID.IFNA);
                m_functionTable.Add(@"IFS", FunctionID.IFS);
                m_functionTable.Add(@"IMABS", FunctionID.IMABS);
                m_functionTable.Add(@"IMAGINARY", FunctionID.IMAGINARY);
                m_functionTable.Add(@"IMARGUMENT", FunctionID.IMARGUMENT);
                m_functionTable.Add(@"IMCONJUGATE", FunctionID.IMCONJUGATE);
                m_functionTable.Add(@"IMCOS", FunctionID.IMCOS);
                m_functionTable.Add(@"IMCOSH", FunctionID.IMCOSH);
                m_functionTable.Add(@"IMCOT", FunctionID.IMCOT);
                m_functionTable.Add(@"IMCSC", FunctionID.IMCSC);
                m_functionTable.Add(@"IMCSCH", FunctionID.IMCSCH);
                m_functionTable.Add(@"IMDIV", FunctionID.IMDIV);
                m_functionTable.Add(@"IMEXP", FunctionID.IMEXP);
                m_functionTable.Add(@"IMLN", FunctionID.IMLN);
                m_functionTable.Add(@"IMLOG10", FunctionID.IMLOG10);
                m_functionTable.Add(@"IMLOG2", FunctionID.IMLOG2);
                m_functionTable.Add(@"IMPOWER", FunctionID.IMPOWER);
                m_functionTable.Add(@"IMPRODUCT", FunctionID.IMPRODUCT);
                m_functionTable.Add(@"IMREAL", FunctionID.IMREAL);
                m_functionTable.Add(@"IMSEC", FunctionID.IMSEC);
                m_functionTable.Add(@"IMSECH", FunctionID.IMSECH);
                m_functionTable.Add(@"IMSIN", FunctionID.IMSIN);
                m_functionTable.Add(@"IMSINH", FunctionID.IMSINH);
                m_functionTable.Add(@"IMSQRT", FunctionID.IMSQRT);
                m_functionTable.Add(@"IMSUB", FunctionID.IMSUB);
                m_functionTable.Add(@"IMSUM", FunctionID.IMSUM);
                m_functionTable.Add(@"IMTAN", FunctionID.IMTAN);
                m_functionTable.Add(@"INDEX", FunctionID.INDEX);
                m_functionTable.Add(@"INDIRECT", FunctionID.INDIRECT);
                m_functionTable.Add(@"INFO", FunctionID.INFO);
                m_functionTable.Add(@"INT", FunctionID.Int); // INT
                m_functionTable.Add(@"INTERCEPT", FunctionID.INTERCEPT);
                m_functionTable.Add(@"INTRATE", FunctionID.INTRATE);
                m_functionTable.Add(@"IPMT", FunctionID.IPMT);
                m_functionTable.Add(@"IRR", FunctionID.IRR);
                m_functionTable.Add(@"ISBLANK", FunctionID.ISBLANK);
                m_functionTable.Add(@"ISERR", FunctionID.ISERR);
                m_functionTable.Add(@"ISERROR", FunctionID.ISERROR);
                m_functionTable.Add(@"ISEVEN", FunctionID.ISEVEN);
                m_functionTable.Add(@"ISFORMULA", FunctionID.ISFORMULA);
                m_functionTable.Add(@"ISLOGICAL", FunctionID.ISLOGICAL);
                m_functionTable.Add(@"ISNA", FunctionID.ISNA);
                m_functionTable.Add(@"ISNONTEXT", FunctionID.ISNONTEXT);
                m_functionTable.Add(@"ISNUMBER", FunctionID.ISNUMBER);
                m_functionTable.Add(@"ISODD", FunctionID.ISODD);
                m_functionTable.Add(@"ISREF", FunctionID.ISREF);
                m_functionTable.Add(@"ISTEXT", FunctionID.ISTEXT);
                m_functionTable.Add(@"ISO.CEILING", FunctionID.ISO_CEILING);
                m_functionTable.Add(@"ISOWEEKNUM", FunctionID.ISOWEEKNUM);
                m_functionTable.Add(@"ISPMT", FunctionID.ISPMT);
                m_functionTable.Add(@"JIS", FunctionID.JIS);
                m_functionTable.Add(@"KURT", FunctionID.KURT);
                m_functionTable.Add(@"LARGE", FunctionID.LARGE);
                m_functionTable.Add(@"LCM", FunctionID.LCM);
                m_functionTable.Add(@"LEFT", FunctionID.LEFT);
                m_functionTable.Add(@"LEFTB", FunctionID.LEFTB);
                m_functionTable.Add(@"LEN", FunctionID.Len);
                m_functionTable.Add(@"LENB", FunctionID.LenB);
                m_functionTable.Add(@"LINEST", FunctionID.LINEST);
                m_functionTable.Add(@"LN", FunctionID.LN);
                m_functionTable.Add(@"LOG", FunctionID.LOG);
                m_functionTable.Add(@"LOG10", FunctionID.LOG10);
                m_functionTable.Add(@"LOGEST", FunctionID.LOGEST);
                m_functionTable.Add(@"LOGINV", FunctionID.LOGINV);
                m_functionTable.Add(@"LOGNORM.DIST", FunctionID.LOGNORM_DIST);
                m_functionTable.Add(@"LOGNORMDIST", FunctionID.LOGNORMDIST);
                m_functionTable.Add(@"LOGNORM.INV", FunctionID.LOGNORM_INV);
                m_functionTable.Add(@"LOOKUP", FunctionID.LOOKUP);
                m_functionTable.Add(@"LOWER", FunctionID.LOWER);
                m_functionTable.Add(@"MATCH", FunctionID.MATCH);
                m_functionTable.Add(@"MAX", FunctionID.MAX);
                m_functionTable.Add(@"MAXA", FunctionID.MAXA);
                m_functionTable.Add(@"MAXIFS", FunctionID.MAXIFS);
                m_functionTable.Add(@"MDETERM", FunctionID.MDETERM);
                m_functionTable.Add(@"MDURATION", FunctionID.MDURATION);
                m_functionTable.Add(@"MEDIAN", FunctionID.MEDIAN);
                m_functionTable.Add(@"MID", FunctionID.MID);
                m_functionTable.Add(@"MIDB", FunctionID.MIDB);
                m_functionTable.Add(@"MIN", FunctionID.MIN);
                m_functionTable.Add(@"MINIFS", FunctionID.MINIFS);
                m_functionTable.Add(@"MINA", FunctionID.MINA);
                m_functionTable.Add(@"MINUTE", FunctionID.MINUTE);
                m_functionTable.Add(@"MINVERSE", FunctionID.MINVERSE);
                m_functionTable.Add(@"MIRR", FunctionID.MIRR);
                m_functionTable.Add(@"MMULT", FunctionID.MMULT);
                m_functionTable.Add(@"MOD", FunctionID.Mod); // MOD
                m_functionTable.Add(@"MODE", FunctionID.MODE);
                m_functionTable.Add(@"MODE.MULT", FunctionID.MODE_MULT);
                m_functionTable.Add(@"MODE.SNGL", FunctionID.MODE_SNGL);
                m_functionTable.Add(@"MONTH", FunctionID.MONTH);
                m_functionTable.Add(@"MROUND", FunctionID.MROUND);
                m_functionTable.Add(@"MULTINOMIAL", FunctionID.MULTINOMIAL);
                m_functionTable.Add(@"MUNIT", FunctionID.MUNIT);
                m_functionTable.Add(@"N", FunctionID.N);
                m_functionTable.Add(@"NA", FunctionID.NA);
                m_functionTable.Add(@"NEGBINOM.DIST", FunctionID.NEGBINOM_DIST);
                m_functionTable.Add(@"NEGBINOMDIST", FunctionID.NEGBINOMDIST);
                m_functionTable.Add(@"NETWORKDAYS", FunctionID.NETWORKDAYS);
                m_functionTable.Add(@"NETWORKDAYS.INTL", FunctionID.NETWORKDAYS_INTL);
                m_functionTable.Add(@"NOMINAL", FunctionID.NOMINAL);
                m_functionTable.Add(@"NORM.DIST", FunctionID.NORM_DIST);
                m_functionTable.Add(@"NORMDIST", FunctionID.NORMDIST);
                m_functionTable.Add(@"NORMINV", FunctionID.NORMINV);
                m_functionTable.Add(@"NORM.INV", FunctionID.NORM_INV);
                m_functionTable.Add(@"NORM.S.DIST", FunctionID.NORM_S_DIST);
                m_functionTable.Add(@"NORMSDIST", FunctionID.NORMSDIST);
                m_functionTable.Add(@"NORM.S.INV", FunctionID.NORM_S_INV);
                m_functionTable.Add(@"NOT", FunctionID.NOT);
                m_functionTable.Add(@"NOW", FunctionID.NOW);
                m_functionTable.Add(@"NPER", FunctionID.NPER);
                m_functionTable.Add(@"NPV", FunctionID.NPV);
                m_functionTable.Add(@"NUMBERVALUE", FunctionID.NUMBERVALUE);
                m_functionTable.Add(@"OCT2BIN", FunctionID.OCT2BIN);
                m_functionTable.Add(@"OCT2DEC", FunctionID.OCT2DEC);
                m_functionTable.Add(@"OCT2HEX", FunctionID.OCT2HEX);
                m_functionTable.Add(@"ODD", FunctionID.ODD);
                m_functionTable.Add(@"ODDFPRICE", FunctionID.ODDFPRICE);
                m_functionTable.Add(@"ODDFYIELD", FunctionID.ODDFYIELD);
                m_functionTable.Add(@"ODDLPRICE", FunctionID.ODDLPRICE);
                m_functionTable.Add(@"ODDLYIELD", FunctionID.ODDLYIELD);
                m_functionTable.Add(@"OFFSET", FunctionID.OFFSET);
                m_functionTable.Add(@"OR", FunctionID.OR);
                m_functionTable.Add(@"PDURATION", FunctionID.PDURATION);
                m_functionTable.Add(@"PEARSON", FunctionID.PEARSON);
                m_functionTable.Add(@"PERCENTILE.EXC", FunctionID.PERCENTILE_EXC);
                m_functionTable.Add(@"PERCENTILE.INC", FunctionID.PERCENTILE_INC);
                m_functionTable.Add(@"PERCENTILE", FunctionID.PERCENTILE);
                m_functionTable.Add(@"PERCENTILERANK.EXC", FunctionID.PERCENTILERANK_EXC);
                m_functionTable.Add(@"PERCENTILERANK.INC", FunctionID.PERCENTILERANK_INC);
                m_functionTable.Add(@"PERCENTRANK", FunctionID.PERCENTRANK);
                m_functionTable.Add(@"PERMUT", FunctionID.PERMUT);
                m_functionTable.Add(@"PERMUTATIONA", FunctionID.PERMUTATIONA);
                m_functionTable.Add(@"PHI", FunctionID.PHI);
                m_functionTable.Add(@"PHONETIC", FunctionID.PHONETIC);
                m_functionTable.Add(@"PI", FunctionID.Pi); // PI
                m_functionTable.Add(@"PMT", FunctionID.PMT);
                m_functionTable.Add(@"POISSON.DIST", FunctionID.POISSON_DIST);
                m_functionTable.Add(@"POISSON", FunctionID.POISSON);
                m_functionTable.Add(@"POWER", FunctionID.POWER);
                m_functionTable.Add(@"PPMT", FunctionID.PPMT);
                m_functionTable.Add(@"PRICE", FunctionID.PRICE);
                m_functionTable.Add(@"PRICEDISC", FunctionID.PRICEDISC);
                m_functionTable.Add(@"PRICEMAT", FunctionID.PRICEMAT);
                m_functionTable.Add(@"PROB", FunctionID.PROB);
                m_functionTable.Add(@"PRODUCT", FunctionID.PRODUCT);
                m_functionTable.Add(@"PROPER", FunctionID.PROPER);
                m_functionTable.Add(@"PV", FunctionID.PV);
                m_functionTable.Add(@"QUARTILE", FunctionID.QUARTILE);
                m_functionTable.Add(@"QUARTILE.EXC", FunctionID.QUARTILE_EXC);
                m_functionTable.Add(@"QUARTILE.INC", FunctionID.QUARTILE_INC);
                m_functionTable.Add(@"QUOTIENT", FunctionID.QUOTIENT);
                m_functionTable.Add(@"RADIANS", FunctionID.RADIANS);
                m_functionTable.Add(@"RAND", FunctionID.RAND);
                m_functionTable.Add(@"RANDARRAY", FunctionID.RANDARRAY);
                m_functionTable.Add(@"RANDBETWEEN", FunctionID.RANDBETWEEN);
                m_functionTable.Add(@"RANK.AVG", FunctionID.RANK_AVG);
                m_functionTable.Add(@"RANK.EQ", FunctionID.RANK_EQ);
                m_functionTable.Add(@"RANK", FunctionID.RANK);
                m_functionTable.Add(@"RATE", FunctionID.RATE);
                m_functionTable.Add(@"RECEIVED", FunctionID.RECEIVED);
                m_functionTable.Add(@"REGISTER.ID", FunctionID.REGISTER_ID);
                m_functionTable.Add(@"REPLACE", FunctionID.REPLACE);
                m_functionTable.Add(@"REPLACEB", FunctionID.REPLACEB);
                m_functionTable.Add(@"RETP", FunctionID.RETP);
                m_functionTable.Add(@"RIGHT", FunctionID.RIGHT);
                m_functionTable.Add(@"RIGHTB", FunctionID.RIGHTB);
                m_functionTable.Add(@"ROMAN", FunctionID.ROMAN);
                m_functionTable.Add(@"ROUND", FunctionID.ROUND);
                m_functionTable.Add(@"ROUNDDOWN", FunctionID.ROUNDDOWN);
                m_functionTable.Add(@"ROUNDUP", FunctionID.ROUNDUP);
                m_functionTable.Add(@"ROW", FunctionID.ROW);
                m_functionTable.Add(@"ROWS", FunctionID.ROWS);
                m_functionTable.Add(@"RRI", FunctionID.RRI);
                m_functionTable.Add(@"RSQ", FunctionID.RSQ);
                m_functionTable.Add(@"RTD", FunctionID.RTD);
                m_functionTable.Add(@"SEARCH", FunctionID.SEARCH);
                m_functionTable.Add(@"SEARCHB", FunctionID.SEARCHB);
                m_functionTable.Add(@"SEC", FunctionID.SEC);
                m_functionTable.Add(@"SECH", FunctionID.SECH);
                m_functionTable.Add(@"SECOND", FunctionID.SECOND);
                m_functionTable.Add(@"SEQUENCE", FunctionID.SEQUENCE);
                m_functionTable.Add(@"SERIESSUM", FunctionID.SERIESSUM);
                m_functionTable.Add(@"SHEET", FunctionID.SHEET);
                m_functionTable.Add(@"SHEETS", FunctionID.SHEETS);
                m_functionTable.Add(@"SIGN", FunctionID.SIGN);
                m_functionTable.Add(@"SIN", FunctionID.SIN);
                m_functionTable.Add(@"SINGLE", FunctionID.SINGLE);
                m_functionTable.Add(@"SINH", FunctionID.SINH);
                m_functionTable.Add(@"SKEW", FunctionID.SKEW);
                m_functionTable.Add(@"SKEW.P", FunctionID.SKEW_P);
                m_functionTable.Add(@"SLN", FunctionID.SLN);
                m_functionTable.Add(@"SLOPE", FunctionID.SLOPE);
                m_functionTable.Add(@"SMALL", FunctionID.SMALL);
                m_functionTable.Add(@"SORT", FunctionID.SORT);
                m_functionTable.Add(@"SORTBY", FunctionID.SORTBY);
                m_functionTable.Add(@"SQRT", FunctionID.SQRT);
                m_functionTable.Add(@"SQRTPI", FunctionID.SQRTPI);
                m_functionTable.Add(@"STANDARDIZE", FunctionID.STANDARDIZE);
                m_functionTable.Add(@"STDEV", FunctionID.STDEV);
                m_functionTable.Add(@"STDEV.P", FunctionID.STDEV_P);
                m_functionTable.Add(@"STDEV.S", FunctionID.STDEV_S);
                m_functionTable.Add(@"STDEVA", FunctionID.STDEVA);
                m_functionTable.Add(@"STDEVP", FunctionID.STDEVP);
                m_functionTable.Add(@"STDEVPA", FunctionID.STDEVPA);
                m_functionTable.Add(@"STEYX", FunctionID.STEYX);
                m_functionTable.Add(@"SUBSTITUTE", FunctionID.SUBSTITUTE);
                m_functionTable.Add(@"SUBTOTAL", FunctionID.SUBTOTAL);
                m_functionTable.Add(@"SUM", FunctionID.SUM);
                m_functionTable.Add(@"SUMIF", FunctionID.SUMIF);
                m_functionTable.Add(@"SUMIFS", FunctionID.SUMIFS);
                m_functionTable.Add(@"SUMPRODUCT", FunctionID.SUMPRODUCT);
                m_functionTable.Add(@"SUMSQ", FunctionID.SUMSQ);
                m_functionTable.Add(@"SUMX2MY2", FunctionID.SUMX2MY2);
                m_functionTable.Add(@"SUMX2PY2", FunctionID.SUMX2PY2);
                m_functionTable.Add(@"SUMXMY2", FunctionID.SUMXMY2);
                m_functionTable.Add(@"SWITCH", FunctionID.SWITCH);
                m_functionTable.Add(@"SYD", FunctionID.SYD);
                m_functionTable.Add(@"T", FunctionID.T);
                m_functionTable.Add(@"TAN", FunctionID.TAN);
                m_functionTable.Add(@"TANH", FunctionID.TANH);
                m_functionTable.Add(@"TBILLEQ", FunctionID.TBILLEQ);
                m_functionTable.Add(@"TBILLPRICE", FunctionID.TBILLPRICE);
                m_functionTable.Add(@"TBILLYIELD", FunctionID.TBILLYIELD);
                m_functionTable.Add(@"T.DIST", FunctionID.T_DIST);
                m_functionTable.Add(@"T.DIST.2T", FunctionID.T_DIST_2T);
                m_functionTable.Add(@"T.DIST.RT", FunctionID.T_DIST_RT);
                m_functionTable.Add(@"TDIST", FunctionID.TDIST);
                m_functionTable.Add(@"TEXT", FunctionID.Text); // TEXT
                m_functionTable.Add(@"TEXTJOIN", FunctionID.TEXTJOIN);
                m_functionTable.Add(@"TIME", FunctionID.TIME);
                m_functionTable.Add(@"TIMEVALUE", FunctionID.TIMEVALUE);
                m_functionTable.Add(@"T.INV", FunctionID.T_INV);
                m_functionTable.Add(@"T.INV.2T", FunctionID.T_INV_2T);
                m_functionTable.Add(@"TINV", FunctionID.TINV);
                m_functionTable.Add(@"TODAY", FunctionID.TODAY);
                m_functionTable.Add(@"TRANSPOSE", FunctionID.TRANSPOSE);
                m_functionTable.Add(@"TREND", FunctionID.TREND);
                m_functionTable.Add(@"TRIM", FunctionID.TRIM);
                m_functionTable.Add(@"TRIMMEAN", FunctionID.TRIMMEAN);
                m_functionTable.Add(@"TRUE", FunctionID.TrueValue); // TRUE
                m_functionTable.Add(@"TRUNC", FunctionID.TRUNC);
                m_functionTable.Add(@"T.TEST", FunctionID.T_TEST);
                m_functionTable.Add(@"TTEST", FunctionID.TTEST);
                m_functionTable.Add(@"TYPE", FunctionID.TYPE);
                m_functionTable.Add(@"UNICHAR", FunctionID.UNICHAR);
                m_functionTable.Add(@"UNICODE", FunctionID.Unicode); // UNICODE
                m_functionTable.Add(@"UNIQUE", FunctionID.UNIQUE);
                m_functionTable.Add(@"UPPER", FunctionID.UPPER);
                m_functionTable.Add(@"VALUE", FunctionID.VALUE);
                m_functionTable.Add(@"VAR", FunctionID.VAR);
                m_functionTable.Add(@"VAR.P", FunctionID.VAR_P);
                m_functionTable.Add(@"VAR.S", FunctionID.VAR_S);
                m_functionTable.Add(@"VARA", FunctionID.VARA);
                m_functionTable.Add(@"VARP", FunctionID.VARP);
                m_functionTable.Add(@"VARPA", FunctionID.VARPA);
                m_functionTable.Add(@"VDB", FunctionID.VDB);
                m_functionTable.Add(@"VLOOKUP", FunctionID.VLOOKUP);
                m_functionTable.Add(@"WEBSERVICE", FunctionID.WEBSERVICE);
                m_functionTable.Add(@"WEEKDAY", FunctionID.WEEKDAY);
                m_functionTable.Add(@"WEEKNUM", FunctionID.WEEKNUM);
                m_functionTable.Add(@"WEIBULL", FunctionID.WEIBULL);
                m_functionTable.Add(@"WEIBULL.DIST", FunctionID.WEIBULL_DIST);
                m_functionTable.Add(@"WORKDAY", FunctionID.WORKDAY);
                m_functionTable.Add(@"WORKDAY.INTL", FunctionID.WORKDAY_INTL);
                m_functionTable.Add(@"XIRR", FunctionID.XIRR);
                m_functionTable.Add(@"XNPV", FunctionID.XNPV);
                m_functionTable.Add(@"XOR", FunctionID.XOR);
                m_functionTable.Add(@"YEAR", FunctionID.YEAR);
                m_functionTable.Add(@"YEARFRAC", FunctionID.YEARFRAC);
                m_functionTable.Add(@"YIELD", FunctionID.YIELD);
                m_functionTable.Add(@"YIELDDISC", FunctionID.YIELDDISC);
                m_functionTable.Add(@"YIELDMAT", FunctionID.YIELDMAT);
                m_functionTable.Add(@"Z.TEST", FunctionID.Z_TEST);
                m_functionTable.Add(@"ZTEST", FunctionID.ZTEST);
            } catch (Exception e) {
                return (int)err.errOUTOFMEMORY;
            }
            return 1;
        }
        /// <summary>
        /// Builds the token-to-ExcelOperator table with one shared ExcelOperator instance per
        /// token, so changing a looked-up operator's fields changes it for every later lookup. The
        /// two-character tokens "&gt;=", "&lt;=" and "&lt;&gt;" are keys separate from their
        /// one-character prefixes; a lookup of "&gt;" alone returns GREATERTHAN, never
        /// GREATERTHANOREQUAL. Returns 1, or errOUTOFMEMORY if any Add throws.
        /// </summary>
        int InitOperatorTable() {
	    m_operatorTable = new Hashtable();
	    try {
		// "-x" is not formula text but the key reserved for unary minus. Its precedence of 1 is
		// smaller than the 3 given to ^, so in this table negation ranks ahead of exponentiation.
		m_operatorTable.Add(@"-x", new ExcelOperator(OperatorID.NEGATION, 1, Associativity.NONE));
		// Percent is unary as well, so it carries no associativity; OpUnary divides its operand by
		// 100.
		m_operatorTable.Add(@"%", new ExcelOperator(OperatorID.PERCENTAGE, 2, Associativity.NONE));
		// ^ is marked LEFT, like the binary operators below it.
		m_operatorTable.Add(@"^", new ExcelOperator(OperatorID.EXPONENTIATION, 3, Associativity.LEFT));
		m_operatorTable.Add(@"*", new ExcelOperator(OperatorID.MULTIPLICATION, 4, Associativity.LEFT));
		m_operatorTable.Add(@"/", new ExcelOperator(OperatorID.DIVISION, 4, Associativity.LEFT));
		m_operatorTable.Add(@"+", new ExcelOperator(OperatorID.ADDITION, 5, Associativity.LEFT));
		m_operatorTable.Add(@"-", new ExcelOperator(OperatorID.SUBTRACTION, 5, Associativity.LEFT));
		m_operatorTable.Add(@"&", new ExcelOperator(OperatorID.CONCATENATION, 6, Associativity.LEFT));
		// All six comparisons share precedence 7, the largest number in the table.
		m_operatorTable.Add(@"=", new ExcelOperator(OperatorID.EQUAL, 7, Associativity.LEFT));
		m_operatorTable.Add(@">", new ExcelOperator(OperatorID.GREATERTHAN, 7, Associativity.LEFT));
		m_operatorTable.Add(@">=", new ExcelOperator(OperatorID.GREATERTHANOREQUAL, 7, Associativity.LEFT));
		m_operatorTable.Add(@"<", new ExcelOperator(OperatorID.LESSTHAN, 7, Associativity.LEFT));
		m_operatorTable.Add(@"<=", new ExcelOperator(OperatorID.LESSTHANOREQUAL, 7, Associativity.LEFT));
		m_operatorTable.Add(@"<>", new ExcelOperator(OperatorID.NOTEQUAL, 7, Associativity.LEFT));
	    } catch (Exception e) {
		return (int)err.errOUTOFMEMORY;
	    }
	    return 1;
        }
        /// <summary>
        /// Applies ^, *, /, + or - to arg1 and arg2 and leaves the result in arg1. DOUBLE, BOOLEAN
        /// and EMPTY count as numbers, and a boolean's bVal becomes its number, so TRUE (bVal 1)
        /// plus 1 yields 2. Text is never parsed: "3"+1 becomes #VALUE!. Returns 1 for any non-null
        /// pair, whatever the value outcome, and errINVALIDARG otherwise.
        /// </summary>
        int OpArithmetic(OperatorID opId, ExcelValue arg1, ExcelValue arg2) {
            if (arg1 != null && arg2 != null) {
		switch (arg1.type) {
                    case ValueType.DOUBLE: case ValueType.BOOLEAN: case ValueType.EMPTY:
			switch (arg2.type) {
                            case ValueType.DOUBLE: case ValueType.BOOLEAN: case ValueType.EMPTY:
				// Booleans become DOUBLE using their bVal before the operator is applied.
				if (arg1.type == ValueType.BOOLEAN) {
				    arg1.type = ValueType.DOUBLE;
				    arg1.dVal = arg1.bVal;
				}
				// The right operand is converted too, so the caller's arg2 object also changes
				// type.
				if (arg2.type == ValueType.BOOLEAN) {
				    arg2.type = ValueType.DOUBLE;
				    arg2.dVal = arg2.bVal;
				}
				// An empty left operand becomes 0 so that it can take part; an empty cell minus 4
				// gives -4.
				if (arg1.type == ValueType.EMPTY) {
				    arg1.type = ValueType.DOUBLE;
				    arg1.dVal = 0;
				}
				switch (opId) {
                                    case OperatorID.EXPONENTIATION:
					// Math.Pow follows IEEE rules: 0^-1 gives positive infinity and (-8)^0.5 gives
					// NaN, and either is stored as an ordinary DOUBLE result.
					arg1.dVal = Math.Pow(arg1.dVal, arg2.dVal);
					break;
                                    case OperatorID.MULTIPLICATION:
					arg1.dVal *= arg2.dVal;
					break;
                                    case OperatorID.DIVISION:
					// A zero divisor turns arg1 into the #DIV/0! error instead of dividing: 7/0
					// yields #DIV/0!, while 0/7 yields 0.
					double denominator = arg2.dVal;
					if (denominator != 0) {
					    arg1.dVal /= denominator;
					} else {
					    // The dividend is discarded. strVal carries the error text that later
					    // operators copy when they meet this value.
					    arg1.type = ValueType.ERROR;
					    arg1.strVal = "#DIV/0!";
					}
					break;
                                    case OperatorID.ADDITION:
					arg1.dVal += arg2.dVal;
					break;
                                    case OperatorID.SUBTRACTION:
					arg1.dVal -= arg2.dVal;
					break;
                                    default:
					break;
				}
				break;
			    // The left operand is numeric but the right one is not. If the right side is an
			    // error its text is carried over; otherwise the result is #VALUE!, as in 1+"a".
			    default:
				if (arg1.type != ValueType.ERROR) {
				    arg1.type = ValueType.ERROR;
				    arg1.strVal = (arg2.type == ValueType.ERROR) ? arg2.strVal : "#VALUE!";
				}
				break;
			}
			break;
		    // The left operand is not numeric. An error already in arg1 is kept, so the left error
		    // wins when both sides are errors: #N/A+#REF! stays #N/A. Text on the left becomes
		    // #VALUE!, unless the right side is an error, in which case that error's text is
		    // copied.
		    default:
			if (arg1.type != ValueType.ERROR) {
			    arg1.type = ValueType.ERROR;
			    arg1.strVal = (arg2.type == ValueType.ERROR) ? arg2.strVal : "#VALUE!";
			}
                        break;
		}
		return 1;
            }
            return (int)err.errINVALIDARG;
        }
        /// <summary>
        /// Joins two values as text for the &amp; operator and leaves the string in arg1. Numbers,
        /// booleans and empty values are converted first, and a non-string right operand has its
        /// strVal overwritten with that text. Numbers use the G15 format in en-US, giving at most
        /// 15 significant digits: 0.1+0.2 joins as "0.3", 1/3 as "0.333333333333333", and 1E20 as
        /// "1E+20". Errors propagate as in OpArithmetic, with an error in arg1 kept. Returns 1 for
        /// any non-null pair.
        /// </summary>
        int OpConcatenation(ExcelValue arg1, ExcelValue arg2) {
	    if (arg1 != null && arg2 != null) {
		switch (arg1.type) {
		    case ValueType.DOUBLE: case ValueType.BOOLEAN: case ValueType.EMPTY: case ValueType.STRING:
			switch (arg2.type) {
			    case ValueType.DOUBLE: case ValueType.BOOLEAN: case ValueType.EMPTY: case ValueType.STRING:
				switch (arg1.type) {
				    case ValueType.EMPTY:
					arg1.strVal = "";
					break;
				    case ValueType.DOUBLE:
					// Formatting with m_culture always uses '.' as the decimal separator, whatever
					// the machine culture.
					arg1.strVal = arg1.dVal.ToString("G15", m_culture);
					break;
				    case ValueType.BOOLEAN:
					// Any nonzero bVal counts as TRUE, so TRUE & 5 gives "TRUE5".
					arg1.strVal = (arg1.bVal != 0) ? "TRUE" : "FALSE";
					break;
				    default:
					break;
				}
				switch (arg2.type) {
				    case ValueType.EMPTY:
					arg2.strVal = "";
					break;
				    case ValueType.DOUBLE:
					arg2.strVal = arg2.dVal.ToString("G15", m_culture);
					break;
				    case ValueType.BOOLEAN:
					arg2.strVal = (arg2.bVal != 0) ? "TRUE" : "FALSE";
					break;
				    default:
					break;
				}
				// A string left operand already carries its text in strVal, so only the type needs
				// setting before the append; with an empty left side the result is just the right
				// text.
				arg1.type = ValueType.STRING;
				arg1.strVal += arg2.strVal;
				break;
			    // The right operand is an error or another type that cannot become text. Its error
			    // text, or #VALUE!, replaces the result.
			    default:
				if (arg1.type != ValueType.ERROR) {
				    arg1.type = ValueType.ERROR;
				    arg1.strVal = (arg2.type == ValueType.ERROR) ? arg2.strVal : "#VALUE!";
				}
				break;
			}
			break;
		    default:
			if (arg1.type != ValueType.ERROR) {
			    arg1.type = ValueType.ERROR;
			    arg1.strVal = (arg2.type == ValueType.ERROR) ? arg2.strVal : "#VALUE!";
			}
			break;

		}
		return 1;
	    }
	    return (int)err.errINVALIDARG;
        }
        /// <summary>
        /// Evaluates the six comparison operators and leaves a BOOLEAN in arg1, with bVal 1 for
        /// TRUE and 0 for FALSE. An error on either side outranks an empty value and is carried as
        /// in OpArithmetic. Text compared with text ignores case under en-US, text compared with a
        /// number or boolean uses a fixed ranking, and numbers and booleans compare as numbers.
        /// Returns 1 for any non-null pair.
        /// </summary>
        int OpLogical(OperatorID opId, ExcelValue arg1, ExcelValue arg2) {
	    if (arg1 != null && arg2 != null) {
		// Any comparison of an empty value with a value that is no error is FALSE.
		if ((arg1.type == ValueType.EMPTY || arg2.type == ValueType.EMPTY) && arg1.type != ValueType.ERROR && arg2.type != ValueType.ERROR) {
		    // This makes empty<>0 and empty="" FALSE as well, since the operator is never
		    // consulted here.
		    arg1.type = ValueType.BOOLEAN;
		    arg1.bVal = 0;
		    return 1;
		}
		// An error on either side, or any type other than number, boolean or text: arg1 keeps its
		// own error, otherwise takes arg2's error text, otherwise becomes #VALUE!.
		if ((arg1.type != ValueType.DOUBLE && arg1.type != ValueType.BOOLEAN && arg1.type != ValueType.STRING) ||
		    (arg2.type != ValueType.DOUBLE && arg2.type != ValueType.BOOLEAN && arg2.type != ValueType.STRING)) {
		    if (arg1.type != ValueType.ERROR) {
			arg1.type = ValueType.ERROR;
			arg1.strVal = (arg2.type == ValueType.ERROR) ? arg2.strVal : "#VALUE!";
		    }
		    return 1;
		}
		// Both sides are text: a culture-aware, case-insensitive compare, so "abc"="ABC" is TRUE
		// and "apple"<"Banana" is TRUE.
		if (arg1.type == ValueType.STRING && arg2.type == ValueType.STRING) {
		    switch (opId) {
			case OperatorID.EQUAL:
			    arg1.bVal = (string.Compare(arg1.strVal, arg2.strVal, true, m_culture) == 0) ? 1 : 0;
			    break;
			case OperatorID.GREATERTHAN:
			    arg1.bVal = (string.Compare(arg1.strVal, arg2.strVal, true, m_culture) > 0) ? 1 : 0;
			    break;
			case OperatorID.GREATERTHANOREQUAL:
			    arg1.bVal = (string.Compare(arg1.strVal, arg2.strVal, true, m_culture) >= 0) ? 1 : 0;
			    break;
			case OperatorID.LESSTHAN:
			    arg1.bVal = (string.Compare(arg1.strVal, arg2.strVal, true, m_culture) < 0) ? 1 : 0;
			    break;
			case OperatorID.LESSTHANOREQUAL:
			    arg1.bVal = (string.Compare(arg1.strVal, arg2.strVal, true, m_culture) <= 0) ? 1 : 0;
			    break;
			case OperatorID.NOTEQUAL:
			    arg1.bVal = (string.Compare(arg1.strVal, arg2.strVal, true, m_culture) != 0) ? 1 : 0;
			    break;
			default:
			    break;
		    } // switch (opId)
		} else if (arg1.type == ValueType.STRING || arg2.type == ValueType.STRING) {
		    // Text ranks above numbers and below logical values.
		    int arg1Greater;
		    // arg1Greater is 1 when arg1 ranks higher: text over a number ("a">5 is TRUE) or a
		    // boolean over text (TRUE>"z" is TRUE). From the other side, 5<"a" is TRUE because
		    // arg1 is a number.
		    if (arg1.type == ValueType.STRING)
			arg1Greater = (arg2.type == ValueType.DOUBLE) ? 1 : 0;
		    else
			arg1Greater = (arg1.type == ValueType.BOOLEAN) ? 1 : 0;
		    // The two sides are never equal here, so = is FALSE, <> is TRUE, >= gives the same
		    // answer as >, and <= the same as <; "1"=1 is FALSE.
		    switch (opId) {
			case OperatorID.EQUAL:
			    arg1.bVal = 0;
			    break;
			case OperatorID.GREATERTHAN:
			case OperatorID.GREATERTHANOREQUAL:
			    arg1.bVal = arg1Greater;
			    break;
			case OperatorID.LESSTHAN:
			case OperatorID.LESSTHANOREQUAL:
			    arg1.bVal = (arg1Greater == 0) ? 1 : 0;
			    break;
			case OperatorID.NOTEQUAL:
			    arg1.bVal = 1;
			    break;
			default:
			    break;
		    } // switch (opId)
		} else {
		    // Booleans compare as their bVal number here, so TRUE=1 is TRUE and FALSE<0.5 is TRUE.
		    if (arg1.type == ValueType.BOOLEAN) {
			arg1.type = ValueType.DOUBLE;
			arg1.dVal = arg1.bVal;
		    }
		    if (arg2.type == ValueType.BOOLEAN) {
			arg2.type = ValueType.DOUBLE;
			arg2.dVal = arg2.bVal;
		    }
		    // Comparisons are exact on doubles, so 0.1+0.2=0.3 is FALSE. A NaN operand makes every
		    // comparison FALSE except <>.
		    switch (opId) {
			case OperatorID.EQUAL:
			    arg1.bVal = (arg1.dVal == arg2.dVal) ? 1 : 0;
			    break;
			case OperatorID.GREATERTHAN:
			    arg1.bVal = (arg1.dVal > arg2.dVal) ? 1 : 0;
			    break;
			case OperatorID.GREATERTHANOREQUAL:
			    arg1.bVal = (arg1.dVal >= arg2.dVal) ? 1 : 0;
			    break;
			case OperatorID.LESSTHAN:
			    arg1.bVal = (arg1.dVal < arg2.dVal) ? 1 : 0;
			    break;
			case OperatorID.LESSTHANOREQUAL:
			    arg1.bVal = (arg1.dVal <= arg2.dVal) ? 1 : 0;
			    break;
			case OperatorID.NOTEQUAL:
			    arg1.bVal = (arg1.dVal != arg2.dVal) ? 1 : 0;
			    break;
			default:
			    break;
		    } // switch (opId)
		}
		// Only the type changes here. bVal was set by the branch above, while any strVal or dVal
		// the operand carried is left as it was.
		arg1.type = ValueType.BOOLEAN;
		return 1;
	    }
	    return (int)err.errINVALIDARG;
        }
        /// <summary>
        /// Computes the intersection of two cell references (Excel's space operator) and stores it
        /// in arg1. Two single cells intersect only when their reference strings are equal. A
        /// single cell inside a range resolves to that cell's value. Two ranges reduce to the
        /// overlapping rectangle, which is resolved to a value when it is one cell. No overlap
        /// gives #NULL!, and a missing reference gives #VALUE!. Returns 1, errINVALIDARG on null
        /// input, or the first failing code from GenCellReference or ResolveCellRef, in which case
        /// arg1 may already be partly changed.
        /// </summary>
        int OpRangeIntersection(XlsxExporter xlsx, ExcelValue arg1, ExcelValue arg2, int index, int col, int row) {
            if (xlsx != null && arg1 != null && arg2 != null) {
                // Operands that are plain values rather than references, such as a literal number,
                // cannot be intersected.
                if (arg1.cellRef == null || arg2.cellRef == null) {
                    arg1.type = ValueType.ERROR;
                    arg1.strVal = "#VALUE!";
                    return 1;
                }
                // isSingleCell is an int flag; any nonzero value means the reference is a single
                // cell.
                if (arg1.cellRef.isSingleCell != 0 && arg2.cellRef.isSingleCell != 0) {
                    // Two single cells intersect only when they are the same cell.
                    if (arg1.cellRef.cellRange[0].cellRef != arg2.cellRef.cellRange[0].cellRef) {
                        // The reference strings are compared by value, so both cells must be
                        // written identically. When they match, arg1 is left unchanged.
                        arg1.type = ValueType.ERROR;
                        arg1.strVal = "#NULL!";
                    }
                    return 1;
                }

                // Each axis gets four endpoints, two per range, tagged with rangeId 1 for
                // simpleCell and 2 for complexCell. Only slots 0 and 1 are used when one side is a
                // single cell.
                ValueIdPair[] rowPair = new ValueIdPair[4], colPair = new ValueIdPair[4];
                CellRange pointRange = null, simpleCell, complexCell = null;
                CellRef pointRef;
                // pointRange is the single-cell side if there is one. Otherwise arg1's range
                // becomes simpleCell (tag 1) and arg2's becomes complexCell (tag 2).
                if (arg1.cellRef.isSingleCell != 0) {
                    pointRange = arg1.cellRef;
                    simpleCell = arg2.cellRef;
                } else if (arg2.cellRef.isSingleCell != 0) {
                    pointRange = arg2.cellRef;
                    simpleCell = arg1.cellRef;
                } else {
                    simpleCell = arg1.cellRef;
                    complexCell = arg2.cellRef;
                }

                // The endpoints are the uint column and row numbers of simpleCell's two corners.
                colPair[0] = new ValueIdPair(simpleCell.cellRange[0].col, 1);
                colPair[1] = new ValueIdPair(simpleCell.cellRange[1].col, 1);
                rowPair[0] = new ValueIdPair(simpleCell.cellRange[0].row, 1);
                rowPair[1] = new ValueIdPair(simpleCell.cellRange[1].row, 1);
                // The swap puts the smaller column and row in slot 0, so a reversed range such as
                // C3:A1 is tested the same way as A1:C3.
                if (colPair[0].val > colPair[1].val) {
                    ValueIdPair temp = colPair[0];
                    colPair[0] = colPair[1];
                    colPair[1] = temp;
                }
                if (rowPair[0].val > rowPair[1].val) {
                    ValueIdPair temp = rowPair[0];
                    rowPair[0] = rowPair[1];
                    rowPair[1] = temp;
                }

                if (pointRange != null) {    // Calculate intersection if a point is given
                    pointRef = pointRange.cellRange[0];
                    // Coordinates of the single cell, compared inclusively against the normalised
                    // bounds.
                    uint pointCol = pointRef.col, pointRow = pointRef.row;
                    // The point must lie within the range on both axes, bounds included: B2 with
                    // A1:C3 resolves to B2, while D5 with A1:C3 gives #NULL!.
                    if (pointCol < colPair[0].val || pointCol > colPair[1].val || pointRow < rowPair[0].val || pointRow > rowPair[1].val) {
                        arg1.type = ValueType.ERROR;
                        arg1.strVal = "#NULL!";
                        return 1;
                    }
                    // arg1's CellRange object is changed in place rather than replaced, even when
                    // it was the range side, so any other holder of that object sees the switch to
                    // a single cell. Only cellRange[0] is rewritten, with the point's coordinates.
                    arg1.cellRef.isSingleCell = 1;
                    // Writes a fresh reference string for the point into cellRange[0]. Any code
                    // other than errOK is returned at once.
                    int flag = CellRef.GenCellReference(pointCol, pointRow, ref arg1.cellRef.cellRange[0].cellRef);
                    if (flag != (int)err.errOK)
                        return flag;
                    // Loads the cell's value into arg1, passing on the caller's index, col and
                    // row.
                    int rflag = ResolveCellRef(xlsx, arg1, index, col, row);
                    if (rflag != (int)err.errOK)
                        return rflag;
                    return 1;
                }

                int x;
                // firstOpen and secondOpen toggle as a sweep passes each endpoint of range 1 or
                // range 2; intersection becomes 1 once both ranges are open at the same time.
                int firstOpen = 0, secondOpen = 0, intersection = 0;
                // The second range's endpoints are not pre-ordered, because the full sort below
                // places them.
                colPair[2] = new ValueIdPair(complexCell.cellRange[0].col, 2);
                colPair[3] = new ValueIdPair(complexCell.cellRange[1].col, 2);
                rowPair[2] = new ValueIdPair(complexCell.cellRange[0].row, 2);
                rowPair[3] = new ValueIdPair(complexCell.cellRange[1].row, 2);
                // Three passes of bubble sort over four items fully order each axis. Swaps happen
                // only on strictly smaller values, so equal endpoints keep their starting order,
                // with range 1's ahead of range 2's. At a shared value range 1 therefore closes
                // before range 2 opens, and the sweep alone misses ranges that only touch; the
                // boundary test below covers that case.
                for (int i = 1; i < 4; i++) {
                    for (int k = 0; k < 4 - i; k++) {   // sort Column values
                        ValueIdPair crhs = colPair[k], clhs = colPair[k + 1];
                        if (clhs.val < crhs.val) {
                            colPair[k] = clhs;
                            colPair[k + 1] = crhs;
                        }
                    }
                    for (int l = 0; l < 4 - i; l++) { // sort Row values
                        ValueIdPair rrhs = rowPair[l], rlhs = rowPair[l + 1];
                        if (rlhs.val < rrhs.val) {
                            rowPair[l] = rlhs;
                            rowPair[l + 1] = rrhs;
                        }
                    }
                }
                // After sorting, any overlap on an axis runs from the second endpoint to the
                // third. Equal middle endpoints mean the ranges share that column: A:C and C:E
                // sort as A, C, C, E and meet in column C.
                if (colPair[1].val == colPair[2].val) {   // Check if intersection exists
                    intersection = 1;
                } else {
                    // Each endpoint toggles its range between open and closed. For A:C and B:D the
                    // order is A(1), B(2), C(1), D(2), so both are open after B. For A:B and D:E,
                    // range 1 closes before range 2 opens and no overlap is found.
                    for (int i = 0; i < 4; i++) {
                        uint id = colPair[i].rangeId;
                        if (id == 1) {
                            firstOpen = (firstOpen == 0) ? 1 : 0;
                        } else if (id == 2) {
                            secondOpen = (secondOpen == 0) ? 1 : 0;
                        }
                        if (firstOpen != 0 && secondOpen != 0) {
                            intersection = 1;
                            break;  // both ranges are open at this column.
                        }
                    }
                }
                // Rows get the same sweep, but only when the middle row endpoints differ; when
                // they match, the ranges share that row and the column result stands. A missing
                // row overlap cancels any column overlap.
                if (rowPair[1].val != rowPair[2].val) {
                    int rowIntersection = 0;
                    firstOpen = 0;
                    secondOpen = 0;
                    for (int i = 0; i < 4; i++) {
                        uint id = rowPair[i].rangeId;
                        if (id == 1) {
                            firstOpen = (firstOpen == 0) ? 1 : 0;
                        } else if (id == 2) {
                            secondOpen = (secondOpen == 0) ? 1 : 0;
                        }
                        if (firstOpen != 0 && secondOpen != 0) {
                            rowIntersection = 1;
                            break;
                        }
                    }
                    if (rowIntersection == 0)
                        intersection = 0;
                }
                // The overlap is the rectangle from the second-smallest column and row to the
                // third-smallest. A1:C3 with B2:D4 gives B2:C3, while A1:B2 with B2:C3 gives the
                // single cell B2.
                if (intersection != 0) {
                    string endCell = null, startCell = null;
                    // endCell receives the smaller corner and startCell the larger, and they are
                    // passed to CellRange in that order.
                    x = CellRef.GenCellReference(colPair[1].val, rowPair[1].val, ref endCell);
                    if (x != (int)err.errOK)
                        return x;
                    x = CellRef.GenCellReference(colPair[2].val, rowPair[2].val, ref startCell);
                    if (x != (int)err.errOK)
                        return x;
                    // Unlike the point case, arg1 gets a new CellRange object here. If the overlap
                    // covers several cells, arg1 keeps its former type and value alongside the new
                    // reference.
                    CellRange newRange = new CellRange(endCell, startCell, null);
                    arg1.cellRef = newRange;
                    // A one-cell overlap is resolved to that cell's value, as in the point case.
                    if (newRange.isSingleCell != 0) {
                        int rflag = ResolveCellRef(xlsx, arg1, index, col, row);
                        if (rflag != (int)err.errOK)
                            return rflag;
                    }
                } else {
                    // No shared column or no shared row gives #NULL!, as for A1:B2 with D4:E5.
                    arg1.type = ValueType.ERROR;
                    arg1.strVal = "#NULL!";
                }
		return 1;
            }
            return (int)err.errINVALIDARG;
        }
        /// <summary>
        /// Applies unary minus or percent to arg in place. EMPTY and ERROR operands pass through
        /// unchanged, so negating an empty cell leaves it empty and an error stays the same error.
        /// Booleans become numbers first, so -TRUE gives -1, and 50% gives 0.5. Returns 1, or
        /// errINVALIDARG when arg is null.
        /// </summary>
        int OpUnary(OperatorID opId, ExcelValue arg) {
	    if (arg == null)
		return (int)err.errINVALIDARG;
	    switch (arg.type) {
                // An error keeps its text and an empty value stays empty, whichever operator is
                // applied.
                case ValueType.EMPTY: case ValueType.ERROR:
                    break;
                case ValueType.BOOLEAN: case ValueType.DOUBLE:
                    if (arg.type == ValueType.BOOLEAN) {
                        arg.type = ValueType.DOUBLE;
                        arg.dVal = arg.bVal;
                    }
		    // Any other opId leaves a boolean converted to DOUBLE but otherwise unchanged.
		    switch (opId) {
                        case OperatorID.NEGATION:
			    arg.dVal *= -1;
			    break;
                        case OperatorID.PERCENTAGE:
			    // Percent applied to a boolean works on its number: TRUE% gives 0.01.
			    arg.dVal /= 100;
			    break;
                        default:
			    break;
		    }
		    break;
                default:
		    // Text is not parsed as a number, so -"5" is #VALUE!, and any other type fails the
		    // same way.
		    arg.type = ValueType.ERROR;
		    arg.strVal = "#VALUE!";
		    break;
	    }
	    return 1;
        }
        /// <summary>
        /// Sets up an evaluator for one workbook and reports its status through ret, which must
        /// point to writable memory for the whole call. The culture is set in every case. Only when
        /// xlsx is non-null are the recursion stack and both name tables created and filled,
        /// walking the workbook's defined names in document order. The error, function and operator
        /// tables follow, each built only when the step before returned errOK, and ret ends with
        /// the last status produced. Any exception ends with errOUTOFMEMORY.
        /// </summary>
        public unsafe FormulaEvaluator(XlsxExporter xlsx, int* ret) {
	    try {
                *ret = (int)err.errINVALIDARG;
		m_culture = new CultureInfo("en-US");
		if (xlsx != null) {
		    // m_indices is sized from the current m_indexArraySize; later changes to that static
		    // do not resize it.
		    m_indices = new int[m_indexArraySize];
		    m_indexCount = 0;
		    // Both tables are created empty here and filled only from the workbook's defined
		    // names.
		    m_definedNameTable = new Dictionary<string, string>();
		    m_printAreaTable = new Dictionary<int, string>();

		    // The workbook's DefinedNames property is checked before the first DefinedNames child
		    // is fetched. Names are then read one sibling at a time.
		    if (xlsx.XlsxDoc.WorkbookPart.Workbook.DefinedNames != null) {
			DefinedNames definedNames = xlsx.XlsxDoc.WorkbookPart.Workbook.GetFirstChild<DefinedNames>();
			DefinedName definedName = null;
			if (definedNames != null) {
			    definedName = definedNames.GetFirstChild<DefinedName>();
			}
                        // Defined names whose text is exactly this value are print areas and go to
                        // m_printAreaTable; every other name goes to m_definedNameTable. The ==
                        // comparison below is ordinal and case-sensitive.
                        string printArea = "_xlnm.Print_Area";
			while (definedName != null) {
			    // LocalSheetId is an unsigned value in the file and is cast to int for the key. A
			    // print area without a LocalSheetId takes key 0, so if sheet 0 also has one,
			    // whichever comes first in the file is kept and the other is dropped.
			    if (definedName.Name.InnerText == printArea) {
				if (definedName.LocalSheetId != null && definedName.LocalSheetId.HasValue == true && !m_printAreaTable.ContainsKey((int)definedName.LocalSheetId.Value)) 
				    m_printAreaTable.Add((int)definedName.LocalSheetId.Value, definedName.Text);
				else if ((definedName.LocalSheetId == null || definedName.LocalSheetId.HasValue == false) && !m_printAreaTable.ContainsKey(0))
                                    m_printAreaTable.Add(0, definedName.Text);
			    } else if (!m_definedNameTable.ContainsKey((string)definedName.Name)) {
				// Keyed by name alone, so a sheet-scoped name and a workbook-scoped name with the
				// same text collapse to whichever appears first. The stored value is the element's
				// text.
				m_definedNameTable.Add((string)definedName.Name, definedName.Text);
			    }
			    // NextSibling<DefinedName> skips siblings that are not DefinedName elements and
			    // returns null after the last one, which ends the loop.
			    definedName = definedName.NextSibling<DefinedName>();
			}
		    }
		}			
		*ret = InitErrorValueTable();
		// Each later table is built only if the previous step reported errOK, so ret returns the
		// first failure.
		if (*ret == (int)err.errOK)
		    *ret = InitFunctionTable();
		if (*ret == (int)err.errOK)
		    *ret = InitOperatorTable();
		// Seeding runs whether or not the tables were built, using the value from
		// Module1.GetTime64(null) converted to uint.
		Module1.srand((uint)Module1.GetTime64(null));
	    } catch (Exception e) {
		*ret = (int)err.errOUTOFMEMORY;
	    }
	    // GC.KeepAlive(this) keeps the instance reachable at least until the constructor returns.
	    GC.KeepAlive(this);
            return;
        }
    }
}
