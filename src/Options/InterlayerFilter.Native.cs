using System.Text;

namespace Interlayer.Options
{
    public partial class InterlayerFilter
    {
        public InterlayerFilter()
        {
            m_Preview = new InterlayerFilterPreview();
        }

        /// <summary>
        /// The condition's operator; with a null value, equal reads IS NULL and not equal IS NOT
        /// NULL.
        /// </summary>
        public string Condition2String(FilterCondition condition, bool valueIsNull)
        {
            switch (condition)
            {
                case FilterCondition.fdEqualTo:
                    return valueIsNull ? "IS NULL" : "=";
                case FilterCondition.fdNotEqualTo:
                    return valueIsNull ? "IS NOT NULL" : "<>";
                case FilterCondition.fdLessThan:
                    return "<";
                case FilterCondition.fdLessOrEqualTo:
                    return "<=";
                case FilterCondition.fdGreaterThan:
                    return ">";
                default:
                    return ">=";
            }
        }

        public string ConditionAdded2String(FilterConditionAdd conditionAdd, bool valueIsNull)
        {
            return conditionAdd == FilterConditionAdd.fdOR ? "OR" : "AND";
        }

        /// <summary>
        /// The SELECT of the table with every condition of the filter, each joined to the one
        /// before by its added condition; values are the parameters @p0, @p1, ... in the order of
        /// the conditions that have one. Hands the table name and the filter to the preview.
        /// </summary>
        /// <param name="bCountOnly">Select the count of the rows instead of the rows.</param>
        public unsafe string Preview_BuildQuery(bool bCountOnly)
        {
            string tableName = m_pTableInfo->m_Object.m_strName.ToString();
            StringBuilder query = new StringBuilder(bCountOnly ? "SELECT COUNT(*) FROM " : "SELECT * FROM ").Append(NativeMethods.QuoteName(m_nSrcDBType, tableName));
            int parameter = 0;
            for (__POSITION* position = m_pFilterInfo->m_Items.m_pNextPosition; position != null; position = position->m_pNextPosition)
            {
                CFDFilterItemInfo* item = position->m_pData;
                bool valueIsNull = Module1.VariantIsNull(Module1.FilterItemGetValue(item)) != 0;
                query.Append(position == m_pFilterInfo->m_Items.m_pNextPosition ? " WHERE " : " " + ConditionAdded2String(Module1.FilterItemGetConditionAdd(item), valueIsNull) + " ");
                query.Append(NativeMethods.QuoteName(m_nSrcDBType, Module1.FilterItemGetFieldName(item)->ToString())).Append(' ').Append(Condition2String(Module1.FilterItemGetCondition(item), valueIsNull));
                if (!valueIsNull)
                {
                    query.Append(" @p").Append(parameter++);
                }
                else if (Module1.FilterItemGetCondition(item) != FilterCondition.fdEqualTo && Module1.FilterItemGetCondition(item) != FilterCondition.fdNotEqualTo)
                {
                    query.Append(" NULL");
                }
            }

            m_Preview.m_strTableName = tableName;
            m_Preview.m_pFilterInfo = m_pFilterInfo;
            return query.ToString();
        }
    }
}
