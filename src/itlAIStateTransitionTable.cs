using System;
using System.Collections.Generic;

namespace Implode
{
	// The transition table holds state child domains called upon an event.
	public class itlAiStateTransitionTable
	{
		// Transition table container.
		protected List<itlAiState> m_pTable;
		
		public static itlAiStateTransitionTable createInstance()
		{
			itlAiStateTransitionTable pStateTable = new itlAiStateTransitionTable();
			if(pStateTable == null)
				return null;
			
			pStateTable.init();
			
			return pStateTable;
		}

		// Return the state given an event.
		public itlAiState GetState(int evt)
		{
			itlAiState pState = null;
			if((evt >= 0) && (evt < m_pTable.Count))
			{
				pState = m_pTable[evt];
			}

			return pState;
		}

		// Returns true if the state is equal to pAiState.
		public bool IsState (int evt, itlAiState pAiState)
		{
			// Out-of-range events always compare false, even against a null state.
			return ((evt >= 0) && (evt < m_pTable.Count) && (pAiState == m_pTable [evt]));
		}
		
		protected virtual void init()
		{
			m_pTable = new List<itlAiState>();
		}
	}
}
