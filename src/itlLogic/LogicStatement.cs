using System.Collections.Generic;

namespace Implode.itlLogic
{
	/// <summary>
	/// Holds blocks of conditions and their actions, read from a level file.
	/// </summary>
	public class LogicStatement
	{
		List<short> m_actionList;
		List<StatementBlock> m_blocks;

		public List<short> ActionList
		{
			get
			{
				return m_actionList;
			}
		}

		public List<StatementBlock> Blocks
		{
			get
			{
				return m_blocks;
			}
		}

		private LogicStatement()
		{
		}

		public static LogicStatement createInstance(FileIO pFile)
		{
			LogicStatement pNewStatement = new LogicStatement();

			if (pNewStatement == null)
			{
				return null;
			}

			//no action has more than 5
			pNewStatement.m_actionList = new List<short>(5);

			// The block count is a single byte, so 0 to 255 blocks.
			int iNumBlocks = (int)pFile.readByte();
			pNewStatement.m_blocks = new List<StatementBlock>(iNumBlocks);
			
			for (int iCounter=iNumBlocks; iCounter>0; iCounter--)
			{
				StatementBlock pNewBlock = new StatementBlock(pFile);
				pNewStatement.m_blocks.Add(pNewBlock);
			}

			return pNewStatement;
		}

		/// <summary>
		/// Returns the same list instance every call. The caller must use it before the next call
		/// clears it.
		/// </summary>
		public List<short> buildActionList(List<Variable> variables)
		{
			//note- because we're passing this list on
			//by the time this function is used again the hope is that
			//the actions will have been done, so it can be cleared

			m_actionList.Clear();

			int iNumBlocktoEval = m_blocks.Count;
			int iNumAction = 0;

			for (int iCounter=0; iCounter<iNumBlocktoEval; iCounter++)
			{
				// The first block whose conditions pass wins. If none pass, the list comes back
				// empty.
				if (m_blocks[iCounter].Conditions.evaluate(variables))
				{
					iNumAction = m_blocks[iCounter].Actions.Count;

					for (int actionCounter = 0; actionCounter < iNumAction; actionCounter++)
					{
						m_actionList.Add((short)m_blocks[iCounter].Actions[actionCounter]);
					}

					break; //can only actually run one block
				}
			}

			return m_actionList;
		}
	}
}
