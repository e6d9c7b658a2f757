/*
 * Reads one conditionalFormatting element: its pivot flag, its list of cell references and all of
 * its rules. Parse turns each reference into a ChartsWindows.CellRange and hands every
 * ConditionalFormattingRule child to CfRule.Parse. It then sorts the rules by ascending priority,
 * so m_topPriority holds the smallest priority number. CompareCondFmts orders whole CondFmt
 * objects by that value, using the same rule that CompareRules applies to single rules.
 */
using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;


namespace XlsxWindows
    {
    /// <summary>
    /// m_refCount and m_cfRuleCount track the lengths of m_refRanges and m_cfRules.
    /// </summary>
    internal class CondFmt
        {
        public int           m_pivotTable;
        public int           m_refCount;
        public int           m_cfRuleCount;
        public int           m_topPriority;
        public ChartsWindows.CellRange[] m_refRanges;
        public CfRule[]      m_cfRules;

        public CondFmt()
            {
            m_pivotTable  = 0;
            m_refCount    = 0;
            m_cfRuleCount = 0;
            m_cfRules     = null;
            m_refRanges   = null;
            m_topPriority = int.MaxValue;
            }

        /// <summary>
        /// Counts rules by adding to m_cfRuleCount, so it expects a fresh instance; a second call
        /// would add to the earlier count. It returns 1, err.errINVALIDARG for null input, a
        /// failing rule's own code, or -284 when an exception is caught.
        /// </summary>
        public int Parse(ConditionalFormatting condFmt)
            {
            int i = 0;
            int bReturn = 1;

            if (condFmt == null)
                return (int)err.errINVALIDARG;

            try
                {
                if (condFmt.Pivot != null && condFmt.Pivot.HasValue)
                    m_pivotTable = condFmt.Pivot.Value ? 1 : 0 ;

                if (condFmt.SequenceOfReferences != null && condFmt.SequenceOfReferences.Items != null)
                    {
                    int nItems = condFmt.SequenceOfReferences.Items.Count;
                    m_refCount = nItems;
                    // An empty reference list ends parsing early. No rule is read, m_cfRules gets
                    // a single slot holding null, and m_topPriority stays int.MaxValue.
                    if (nItems <= 0)
                        {
                        m_refCount    = 0;
                        m_cfRuleCount = 1;
                        m_cfRules     = new CfRule[1];
                        return 1;
                        }
                    m_refRanges = new ChartsWindows.CellRange[nItems];
                    // Each reference fills one slot in order. An empty reference leaves its slot
                    // null but still advances i, so m_refRanges[i] stays aligned with the i-th
                    // item.
                    foreach (StringValue item in condFmt.SequenceOfReferences.Items)
                        {
                        if (i >= m_refCount)
                            break;
                        string ref_ = item.ToString();
                        if (String.IsNullOrEmpty(ref_))
                            ++i;
                        else
                            m_refRanges[i++] = new ChartsWindows.CellRange(ref_);
                        }
                    }
                ConditionalFormattingRule cfRule = condFmt.GetFirstChild<ConditionalFormattingRule>();
                // This first pass only counts the rules so the array can be sized; the second pass
                // below parses them.
                while (cfRule != null)
                    {
                    ++m_cfRuleCount;
                    cfRule = cfRule.NextSibling<ConditionalFormattingRule>();
                    }
                int nRules = m_cfRuleCount;
                // With no rules, the result matches the empty-reference case: one null slot, a
                // count of 1 and return value 1.
                if (nRules <= 0)
                    {
                    m_cfRuleCount = 1;
                    m_cfRules = new CfRule[1];
                    return 1;
                    }
                m_cfRules = new CfRule[nRules];
                cfRule = condFmt.GetFirstChild<ConditionalFormattingRule>();
                // Stops at the first rule whose Parse does not return 1 and returns that code,
                // leaving the later slots null and the array unsorted.
                for (i = 0; i < m_cfRuleCount && cfRule != null; ++i)
                    {
                    m_cfRules[i] = new CfRule();
                    bReturn = m_cfRules[i].Parse(cfRule);
                    if (bReturn != 1)
                        return bReturn;
                    cfRule = cfRule.NextSibling<ConditionalFormattingRule>();
                    }
                // Sort rules by priority
                Array.Sort<CfRule>(m_cfRules, CompareRules);
                // After sorting, index 0 holds the rule with the smallest priority number.
                m_topPriority = m_cfRules[0].m_priority;
                }
            catch (Exception)
                {
                bReturn = -284;
                }

            return bReturn;
            }

        /// <summary>
        /// Orders by m_topPriority ascending and places null after any non-null instance; two
        /// nulls, or equal priorities, compare as 0. For example, top priorities 2 and 5 give -1,
        /// so the object with 2 comes first.
        /// </summary>
        public static int CompareCondFmts(CondFmt c1, CondFmt c2)
            {
            if (c1 != null)
                {
                if (c2 != null)
                    {
                    int priority1 = c1.m_topPriority;
                    int priority2 = c2.m_topPriority;
                    if (priority1 == priority2)
                        return 0;
                    int ret = -1;
                    if (priority1 >= priority2)
                        ret = -ret;
                    return ret;
                    }
                return -1;
                }
            if (c2 != null)
                return 1;
            return 0;
            }

        /// <summary>
        /// Same ordering for rules, used by Array.Sort: priorities 3 and 1 give 1, which places the
        /// rule with priority 1 first. Rules with the same priority compare equal, and Array.Sort
        /// does not keep their original order.
        /// </summary>
        private static int CompareRules(CfRule r1, CfRule r2)
            {
            if (r1 != null)
                {
                if (r2 != null)
                    {
                    int priority1 = r1.m_priority;
                    int priority2 = r2.m_priority;
                    if (priority1 == priority2)
                        return 0;
                    int ret = -1;
                    if (priority1 >= priority2)
                        ret = -ret;
                    return ret;
                    }
                return -1;
                }
            if (r2 != null)
                return 1;
            return 0;
            }

        }
    }
