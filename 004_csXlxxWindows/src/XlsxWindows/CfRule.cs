/*
 * Reads one conditional-formatting rule element from an Open XML worksheet into plain fields. The
 * constructor sets sentinel defaults. Parse then overwrites them from the
 * ConditionalFormattingRule in a fixed order: the common attributes, the rule type, only the
 * attributes that belong to that type, and finally one or two formula children. Parse returns 1 on
 * success, err.errINVALIDARG for a null element and -284 if anything throws. After a throw, the
 * fields set before it keep their new values.
 */
using System;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace XlsxWindows
    {
    /// <summary>
    /// Flags are stored as ints rather than bools, with 1 for true and 0 for false or absent.
    /// </summary>
    internal class CfRule
        {
        public int             m_priority;
        public int             m_stopIfTrue;
        public int             m_dxfId;
        public _CfRuleType     m_type;
        public string          m_text;
        public _CfOperator     m_operator;
        public _CfTimePeriod   m_timePeriod;
        public int             m_stdDev;
        public int             m_isAboveAverage;
        public int             m_isEqualAverage;
        public UInt32          m_rank;
        public int             m_isBottom;
        public int             m_isPercent;
        public string          m_formula;
        public string          m_formula2;

        /// <summary>
        /// Each default marks a value as not given: m_priority and m_rank use their type's maximum,
        /// m_dxfId uses -1 and the enums use their UNDEFINED members. Because the default priority
        /// is Int32.MaxValue, a rule without a priority sorts after every rule that has one when
        /// CondFmt orders rules by ascending priority.
        /// </summary>
        public CfRule()
            {
            m_priority        = Int32.MaxValue;
            m_dxfId           = -1;
            m_stopIfTrue      = 0;
            m_type            = _CfRuleType.CF_RULE_TYPE_UNDEFINED;
            m_text            = null;
            m_operator        = _CfOperator.CF_OPERATOR_UNDEFINED;
            m_timePeriod      = _CfTimePeriod.CF_TIME_PERIOD_UNDEFINED;
            m_stdDev          = 0;
            m_isEqualAverage  = 0;
            m_isAboveAverage  = 0;
            m_rank            = UInt32.MaxValue;
            m_isPercent       = 0;
            m_isBottom        = 0;
            m_formula         = null;
            m_formula2        = null;
            }

        /// <summary>
        /// Expects a freshly built instance: type-specific fields are written only where the XML
        /// supplies them for the parsed type, so every other field keeps its constructor default.
        /// </summary>
        public int Parse(ConditionalFormattingRule cfRule)
            {
            int bReturn = 1;

            if (cfRule == null)
                return (int)err.errINVALIDARG;

            try
                {
                // The attribute object is checked for null before HasValue, because the SDK
                // property is null when the attribute is absent from the element.
                if (cfRule.Priority != null && cfRule.Priority.HasValue)
                    m_priority = cfRule.Priority.Value;
                else
                    m_priority = Int32.MaxValue;

                // StopIfTrue becomes 1 or 0. On the next line, FormatId, an index into the
                // stylesheet's differential formats, is cast to int, with -1 when it is absent.
                m_stopIfTrue = (cfRule.StopIfTrue != null && cfRule.StopIfTrue.HasValue) ? ((cfRule.StopIfTrue.Value) ? 1 : 0) : 0;

                //	Dxf info
                m_dxfId = (cfRule.FormatId != null && cfRule.FormatId.HasValue) ? (int)cfRule.FormatId.Value : -1;

                // Cf rule type
                if (cfRule.Type != null && cfRule.Type.HasValue && !String.IsNullOrEmpty(cfRule.Type.InnerText))
                    {
                    // Maps the attribute text to the enum by exact, case-sensitive match. A value
                    // not listed leaves m_type unchanged, which is UNDEFINED on a fresh instance,
                    // and the type switch below then reads nothing.
                    switch (cfRule.Type.InnerText)
                        {
                        case "aboveAverage": m_type = _CfRuleType.CF_RULE_TYPE_ABOVE_AVERAGE; break;
                        case "beginsWith": m_type = _CfRuleType.CF_RULE_TYPE_BEGINS_WITH; break;
                        case "cellIs": m_type = _CfRuleType.CF_RULE_TYPE_CELL_IS; break;
                        case "colorScale": m_type = _CfRuleType.CF_RULE_TYPE_COLOR_SCALE; break;
                        case "containsBlanks": m_type = _CfRuleType.CF_RULE_TYPE_CONTAINS_BLANKS; break;
                        case "containsErrors": m_type = _CfRuleType.CF_RULE_TYPE_CONTAINS_ERRORS; break;
                        case "containsText": m_type = _CfRuleType.CF_RULE_TYPE_CONTAINS_TEXT; break;
                        case "dataBar": m_type = _CfRuleType.CF_RULE_TYPE_DATA_BAR; break;
                        case "duplicateValues": m_type = _CfRuleType.CF_RULE_TYPE_DUPLICATE_VALUES; break;
                        case "endsWith": m_type = _CfRuleType.CF_RULE_TYPE_ENDS_WITH; break;
                        case "expression": m_type = _CfRuleType.CF_RULE_TYPE_EXPRESSION; break;
                        case "iconSet": m_type = _CfRuleType.CF_RULE_TYPE_ICON_SET; break;
                        case "notContainsBlanks": m_type = _CfRuleType.CF_RULE_TYPE_NOT_CONTAINS_BLANKS; break;
                        case "notContainsErrors": m_type = _CfRuleType.CF_RULE_TYPE_NOT_CONTAINS_ERRORS; break;
                        case "notContainsText": m_type = _CfRuleType.CF_RULE_TYPE_NOT_CONTAINS_TEXT; break;
                        case "timePeriod": m_type = _CfRuleType.CF_RULE_TYPE_TIME_PERIOD; break;
                        case "top10": m_type = _CfRuleType.CF_RULE_TYPE_TOP_10; break;
                        case "uniqueValues": m_type = _CfRuleType.CF_RULE_TYPE_UNIQUE_VALUES; break;
                        }
                    }

                // Reads only the attributes that matter for the parsed type; rank, for example, is
                // ignored on an aboveAverage rule. colorScale, dataBar, iconSet, beginsWith,
                // endsWith and the other types without a case here read no extra attribute.
                switch (m_type)
                    {
                    case _CfRuleType.CF_RULE_TYPE_ABOVE_AVERAGE:
                        // stdDev stays 0 when absent, and both average flags default to 0.
                        m_stdDev = (cfRule.StdDev != null && cfRule.StdDev.HasValue) ? cfRule.StdDev.Value : 0;
                        m_isAboveAverage = (cfRule.AboveAverage != null && cfRule.AboveAverage.HasValue) ? (cfRule.AboveAverage.Value ? 1 : 0) : 0;
                        m_isEqualAverage = (cfRule.EqualAverage != null && cfRule.EqualAverage.HasValue) ? (cfRule.EqualAverage.Value ? 1 : 0) : 0;
                        break;

                    case _CfRuleType.CF_RULE_TYPE_CELL_IS:
                        // The operator is read only for cellIs rules; an operator string not
                        // listed leaves m_operator UNDEFINED.
                        if (cfRule.Operator != null && cfRule.Operator.HasValue && !String.IsNullOrEmpty(cfRule.Operator.InnerText))
                            {
                            switch (cfRule.Operator.InnerText)
                                {
                                case "beginsWith": m_operator = _CfOperator.CF_OPERATOR_BEGINS_WITH; break;
                                case "between": m_operator = _CfOperator.CF_OPERATOR_BETWEEN; break;
                                case "containsText": m_operator = _CfOperator.CF_OPERATOR_CONTAINS_TEXT; break;
                                case "endsWith": m_operator = _CfOperator.CF_OPERATOR_ENDS_WITH; break;
                                case "equal": m_operator = _CfOperator.CF_OPERATOR_EQUAL; break;
                                case "greaterThan": m_operator = _CfOperator.CF_OPERATOR_GREATER_THAN; break;
                                case "greaterThanOrEqual": m_operator = _CfOperator.CF_OPERATOR_GREATER_THAN_OR_EQUAL; break;
                                case "lessThan": m_operator = _CfOperator.CF_OPERATOR_LESS_THAN; break;
                                case "lessThanOrEqual": m_operator = _CfOperator.CF_OPERATOR_LESS_THAN_OR_EQUAL; break;
                                case "notBetween": m_operator = _CfOperator.CF_OPERATOR_NOT_BETWEEN; break;
                                case "notContains": m_operator = _CfOperator.CF_OPERATOR_NOT_CONTAINS; break;
                                case "notEqual": m_operator = _CfOperator.CF_OPERATOR_NOT_EQUAL; break;
                                default: break;
                                }
                            }
                        break;

                    case _CfRuleType.CF_RULE_TYPE_CONTAINS_TEXT:
                    case _CfRuleType.CF_RULE_TYPE_NOT_CONTAINS_TEXT:
                        // Text is taken only for containsText and notContainsText, and only when
                        // it is non-empty; otherwise m_text stays null.
                        if (cfRule.Text != null && cfRule.Text.HasValue && !String.IsNullOrEmpty(cfRule.Text.Value))
                            m_text = String.Copy(cfRule.Text.Value);
                        break;

                    case _CfRuleType.CF_RULE_TYPE_TIME_PERIOD:
                        // As with the operator, an unlisted or empty time period leaves
                        // m_timePeriod UNDEFINED.
                        if (cfRule.TimePeriod != null && cfRule.TimePeriod.HasValue && !String.IsNullOrEmpty(cfRule.TimePeriod.InnerText))
                            {
                            switch (cfRule.TimePeriod.InnerText)
                                {
                                case "last7Days": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_LAST_7_DAYS; break;
                                case "lastMonth": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_LAST_MONTH; break;
                                case "lastWeek": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_LAST_WEEK; break;
                                case "nextMonth": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_NEXT_MONTH; break;
                                case "nextWeek": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_NEXT_WEEK; break;
                                case "thisMonth": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_THIS_MONTH; break;
                                case "thisWeek": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_THIS_WEEK; break;
                                case "today": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_TODAY; break;
                                case "tomorrow": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_TOMORROW; break;
                                case "yesterday": m_timePeriod = _CfTimePeriod.CF_TIME_PERIOD_YESTERDAY; break;
                                default: break;
                                }
                            }
                        break;

                    case _CfRuleType.CF_RULE_TYPE_TOP_10:
                        // A missing rank keeps the UInt32.MaxValue sentinel; bottom and percent
                        // become 1 or 0.
                        m_rank = (cfRule.Rank != null && cfRule.Rank.HasValue) ? cfRule.Rank.Value : UInt32.MaxValue;
                        m_isBottom = (cfRule.Bottom != null && cfRule.Bottom.HasValue) ? (cfRule.Bottom.Value ? 1 : 0) : 0;
                        m_isPercent = (cfRule.Percent != null && cfRule.Percent.HasValue) ? (cfRule.Percent.Value ? 1 : 0) : 0;
                        break;

                    default:break;
                    }

                // The first formula child is copied when it has text. A formula whose text is
                // exactly two double-quote characters, the formula syntax for an empty string, is
                // stored as "". So null means no formula text, while "" means the formula was an
                // empty-string literal.
                Formula formula = cfRule.GetFirstChild<Formula>();
                if (formula != null && !String.IsNullOrEmpty(formula.Text))
                    m_formula = String.Copy(formula.Text);
                if (m_formula == "\"\"")
                    m_formula = "";
                if (formula != null)
                    {
                    // A second formula is read only for cellIs with between or notBetween, taken
                    // from the Formula sibling right after the first one. For example, a between
                    // rule with formulas 1 and 10 gives m_formula "1" and m_formula2 "10".
                    if (m_type == _CfRuleType.CF_RULE_TYPE_CELL_IS &&
                        (m_operator == _CfOperator.CF_OPERATOR_BETWEEN ||
                         m_operator == _CfOperator.CF_OPERATOR_NOT_BETWEEN))
                        {
                        formula = formula.NextSibling<Formula>();
                        if (formula != null && !String.IsNullOrEmpty(formula.Text))
                            m_formula2 = String.Copy(formula.Text);
                        if (m_formula2 == "\"\"")
                            m_formula2 = "";
                        }
                    }
                }
            catch (Exception)
                {
                // Every exception is turned into this return code instead of propagating to the
                // caller.
                bReturn = -284;
                }

            return bReturn;
            }
        }
    }
