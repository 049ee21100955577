using System;
using System.Collections.Generic;
namespace Implode.itlLogic
{
	/// <summary>
	/// Compound conditions take one or more Conditions and OR and AND together to create a 
	/// more advances conditional statement.  So far only one operation mode was needed so
	/// the operation mode is automatically AND/OR.
	/// </summary>
	public class CompoundCondition
	{
		/// <summary>
		/// Underlying byte values are read straight from the level file, so AND must stay 0 and OR
		/// 1.
		/// </summary>
		private enum BooleanOperator : int { AND, OR };
		
		List<Condition> m_conditions = new List<Condition>();
		List<BooleanOperator> m_operators = new List<BooleanOperator>();
		
		public CompoundCondition () {
			
		}
		
		/// <summary>
		/// File layout is a count byte, then that many conditions, then the same number of operator
		/// bytes; a count of zero reads nothing further.
		/// </summary>
		public CompoundCondition(FileIO pFile) {
			int count = pFile.readByte();
			for(int i = count; i > 0; --i) {
				Condition condition = new Condition(pFile);
				m_conditions.Add(condition);
			}
			
			for(int i = count; i > 0; --i) {
				m_operators.Add((BooleanOperator)pFile.readByte());
			}
		}
		
		/// <summary>
		/// AND binds tighter than OR: runs joined by AND are folded first, then the runs are ORed.
		/// Operators [AND, OR, AND] over conditions a, b, c, d give (a &amp;&amp; b) || (c
		/// &amp;&amp; d). The last operator is never read as a joiner.
		/// </summary>
		public bool evaluate(List<Variable> variables) {
            bool returnBool = true;
            List<bool> orBools = new List<bool>();
			bool andBool = true;
            int index = 0;

			if(m_conditions.Count == 0) {
				return true;
			}

			while(index < m_conditions.Count) 
			{
                // Once a run has gone false its remaining conditions are not evaluated.
                if(andBool) {
                	andBool &= m_conditions[index].evaluate(variables);
				}

				// An OR, or the last condition, closes the current AND run; its result is stored
				// and the next run starts from true.
				if( m_operators[index] == BooleanOperator.OR || index == m_conditions.Count - 1 ) {
                    orBools.Add(andBool);
					andBool = true;
				}
								
				++index;
			}
			
			index = 0;
			returnBool = false;
            while(index < orBools.Count) {
                returnBool |= orBools[index];
                ++index;
            }
				
			return returnBool;
		}
	}
}
