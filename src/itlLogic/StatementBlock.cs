/*
 * Pairs a compound condition with a list of action codes, both read from a FileIO stream; evaluate
 * hands the variables to the condition and returns its result.
 */
using System.Collections.Generic;


namespace Implode.itlLogic
{
  public class StatementBlock
  {
    private List<int> m_actions;

    private CompoundCondition m_conditions;

    public List<int> Actions
    {
      get { return m_actions; }
    }

    public CompoundCondition Conditions
	  {
      get { return m_conditions; }
	  }

    public StatementBlock()
    {
    }

    public StatementBlock(FileIO pFile)
    {
      m_conditions = new CompoundCondition(pFile);
      m_actions = new List<int>();

      // The action count comes first, followed by that many shorts; a count of zero or less reads
      // no actions.
      int actionsSize = (int)pFile.readInt();
      while(actionsSize > 0)
      {
        m_actions.Add(pFile.readShort());
        --actionsSize;
      }
    }

    public bool evaluate(ref List<Variable> variables)
    {
      return m_conditions.evaluate(variables);
    }
	}
}
