// Stand-in for XNA's Gamer Services (Xbox LIVE): the named columns of a leaderboard entry.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A fixed set of columns. Setting or reading a column the entry does not have throws
    /// KeyNotFoundException.
    /// </summary>
    public class PropertyDictionary
    {
        private Dictionary<string, object> m_pValues = new Dictionary<string, object>();

        internal PropertyDictionary()
        {
        }

        /// <summary>
        /// Adds a column with its starting value; used only when an entry is made.
        /// </summary>
        internal void addColumn(string sKey, object pValue)
        {
            m_pValues.Add(sKey, pValue);
        }

        public object this[string key]
        {
            get { return m_pValues[key]; }
        }

        public void SetValue(string key, int value)
        {
            setColumn(key, value);
        }

        public void SetValue(string key, DateTime value)
        {
            setColumn(key, value);
        }

        private void setColumn(string sKey, object pValue)
        {
            if (!m_pValues.ContainsKey(sKey))
            {
                throw new KeyNotFoundException(sKey);
            }
            m_pValues[sKey] = pValue;
        }
    }
}
