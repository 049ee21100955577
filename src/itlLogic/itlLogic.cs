/*
 * Holds named float variables read from a file, and conditions that compare one of them with a
 * constant. A Condition finds its variable by name in a list and applies its operator, and it
 * returns false when nothing matches.
 */
namespace Implode.itlLogic
{
    using Implode;
    using System;
    using System.Collections.Generic;

    public class Variable
    {
        private uint m_name;
        private float m_value;

        public uint Name { get { return m_name; } }
        public float Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        private Variable()
        {
        }

        ///! create instance
        public static Variable createInstance(FileIO pFile)
        {
            Variable pInstance = new Variable();

            if (pInstance == null)
                ///! return NULL
                return null;

            // In the file, the name comes first as an int and the value follows as a float.
            pInstance.m_name = pFile.readInt();
            pInstance.m_value = pFile.readFloat();

            return pInstance;
        }
    }

    public class Condition
    {
        /// Comparison operator types
        public enum OperatorType { LESS_THAN, GREATER_THAN, EQUAL_TO, NOT_EQUAL_TO, DIVISIBLE_BY }

        private uint m_variableName;
        private OperatorType m_operator;
        private float m_value;

        // Properties
        public uint VariableName { get { return m_variableName; } }
        public OperatorType Operator { get { return m_operator; } }
        public float Value { get { return m_value; } }

        public Condition(FileIO pFile)
        {
            m_variableName = pFile.readInt();
            // The operator is a single byte cast to the enum, so 0 is LESS_THAN and 4 is
            // DIVISIBLE_BY.
            m_operator = (OperatorType)pFile.readByte();
            m_value = pFile.readFloat();
        }

        public bool evaluate(List<Variable> variables)
        {
            // Scans from the end, so when two entries share a name the later one in the list
            // decides.
            for (int i = variables.Count - 1; i >= 0; --i)
            {
                if (variables[i].Name == m_variableName)
                {
                    switch (m_operator)
                    {
                        case OperatorType.EQUAL_TO:
                            return variables[i].Value == m_value;

                        case OperatorType.GREATER_THAN:
                            return variables[i].Value > m_value;

                        case OperatorType.LESS_THAN:
                            return variables[i].Value < m_value;

                        case OperatorType.NOT_EQUAL_TO:
                            return variables[i].Value != m_value;

                        case OperatorType.DIVISIBLE_BY:
                            // Both sides are truncated to int first, and a divisor that truncates
                            // to zero gives false; a value of 7.9 against 2.5 tests 7 % 2, which
                            // is 1, so the result is false.
                            return (int)m_value != 0 && ((int)variables[i].Value) % ((int)m_value) == 0;
                    }
                }
            }
            // Reached when no variable has the name or the operator byte is outside the enum.
            return false;
        }
    }
}
