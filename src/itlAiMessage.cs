/*
 * Holds one addressed message as plain data: integer sender, receiver, receiver type and group, a
 * message code, a dispatch time, and a float parameter array with its own separate count. A
 * message gets its own parameter array only through the copy constructor. The parameterless
 * constructor leaves the array null, and the full constructor stores the caller's array.
 * Int32SingleUnion reads the same four bytes either as an unsigned integer or as a float.
 */
using System.Runtime.InteropServices;


namespace Implode
{
    /// <summary>
    /// Explicit layout puts both fields at offset 0, so they share storage: AsSingle returns the
    /// stored uint's bits read as a float, and AsUint32 does the reverse, with no numeric
    /// conversion.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct Int32SingleUnion
    {
        [FieldOffset(0)]
        private uint i;

        [FieldOffset(0)]
        private float f;

        internal Int32SingleUnion(uint i)
        {
            // Both fields must be assigned before a struct constructor ends, so the overlapping
            // field is set first and the requested value, written last, is what both views read.
            f = 0;
            this.i = i;
        }

        internal Int32SingleUnion(float f)
        {
            i = 0;
            this.f = f;
        }

        internal uint AsUint32 { get { return i; } }

        internal float AsSingle { get { return f; } }
    }

    public class itlAiMessage
    {

        private int m_iMessage;
        private int m_iSender = -1;
        private float m_fDispatchTime;
        private float[] m_pParams;
        private int m_iParamCount;
        private int m_iReceiver = -1;
        private int m_iReceiverType = -1;
        private int m_iReceiverGroup = -1;
        private bool m_bManageMemory = true;

        public int Sender
        {
            get { return m_iSender; }
            set { m_iSender = value; }
        }
        public int Receiver
        {
            get { return m_iReceiver; }
            set { m_iReceiver = value; }
        }
        public int ReceiverType
        {
            get { return m_iReceiverType; }
            set { m_iReceiverType = value; }
        }
        public int ReceiverGroup
        {
            get { return m_iReceiverGroup; }
            set { m_iReceiverGroup = value; }
        }
        public int Message
        {
            get { return m_iMessage; }
            set { m_iMessage = value; }
        }
        public float[] Params
        {
            get { return m_pParams; }
        }
        public int ParamCount
        {
            get { return m_iParamCount; }
        }
        public float DispatchTime
        {
            get { return m_fDispatchTime; }
            set { m_fDispatchTime = value; }
        }



        public itlAiMessage()
        {
        }

        public itlAiMessage(int iSender,
                            int iReceiver,
                            int iReceiverType,
                            int iReceiverGroup,
                            int iMessage,
                            float fDispatchTime,
                            float[] pParams,
                            int iParamCount,
                            bool bManageMemory)
        {
            m_iSender = iSender;
            m_iReceiver = iReceiver;
            m_iReceiverType = iReceiverType;
            m_iReceiverGroup = iReceiverGroup;
            m_iMessage = iMessage;
            m_fDispatchTime = fDispatchTime;
            // The array reference is kept as is, so later changes to the caller's array show
            // through Params; ParamCount is not checked against the array length.
            m_pParams = pParams;
            m_iParamCount = iParamCount;
            m_bManageMemory = bManageMemory;
        }

        public itlAiMessage(itlAiMessage copy)
        {
            m_iSender = copy.m_iSender;
            m_iReceiver = copy.m_iReceiver;
            m_iReceiverType = copy.m_iReceiverType;
            m_iReceiverGroup = copy.m_iReceiverGroup;
            m_iMessage = copy.m_iMessage;
            m_fDispatchTime = copy.m_fDispatchTime;

            // The new array is sized by the source count, not the source array length: count 2
            // with a 4-element array gives a 2-element copy, while a count larger than the source
            // array throws in the loop.
            m_pParams = new float[copy.m_iParamCount];

            for (int i = 0; i < copy.m_iParamCount; i++)
            {
                m_pParams[i] = copy.m_pParams[i];
            }
            m_iParamCount = copy.m_iParamCount;
            m_bManageMemory = true;
        }
    } 
}
