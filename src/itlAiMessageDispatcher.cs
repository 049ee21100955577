using System.Collections.Generic;

namespace Implode
{
	/// <summary>
	/// Routes AI messages to actors in the current physics level, either to one actor by ID or to
	/// every actor of a type.
	/// </summary>
	public class itlAiMessageDispatcher
	{
		private itlAiMessageDispatcher() {}
		
		public static itlAiMessageDispatcher createInstance()
		{
			itlAiMessageDispatcher messageDispatcher = new itlAiMessageDispatcher();
			
			if(null == messageDispatcher)
			{
				return null;
			}
			
			// Create Queue
			messageDispatcher.m_pQueue = new List<itlAiMessage>();
			
			return messageDispatcher;
		}

		/// <summary>
		/// A receiver ID takes priority over a receiver type, and -1 means unset. The receiverGroup
		/// value is not used here.
		/// </summary>
		private void Discharge(itlAiMessage pMessage, itlPhysicsLevel pLevel)
        { 
			if(-1 != pMessage.Receiver)
			{
				itlAiActor pReceiver = pLevel.GetActorManager().GetActorFromID(pMessage.Receiver);
							
				pReceiver.HandleMessage(pMessage);
				
			}
			else if(-1 != pMessage.ReceiverType)
			{
				List<itlAiActor> receiverList = pLevel.GetActorManager().GetActorsFromType(pMessage.ReceiverType);
								
				if(receiverList != null)
				{
					int iCount = receiverList.Count;
					
					for(int i = 0; i < iCount; i++)
					{
						receiverList[i].HandleMessage(pMessage);
					}					
				}
			}
        }		
		
        public void DispatchMessage(float delay, int sender, int receiver, int receiverType, int receiverGroup, int msg, float[] pParams, int iParamCount)
        {
			DispatchMessage(delay, sender, receiver, receiverType, receiverGroup, msg, pParams, iParamCount, true);
        }		
		
        public void DispatchMessage(float delay, int sender, int receiver, int receiverType, int receiverGroup, int msg, float[] pParams, int iParamCount, bool bManageMemory)
        {
            // create the message
			itlAiMessage pMessage = new itlAiMessage(sender, receiver, receiverType, receiverGroup, msg, delay, pParams, iParamCount, bManageMemory);

            // if there is no delay, route message immediately                           
            if (delay <= 0.0f)
            {
				// Delivery is synchronous, so the handlers run before DispatchMessage returns.
				Discharge(pMessage, PhysicsView.getInstance().m_pCurrentLevel);
            }
        }
		
		private List<itlAiMessage> m_pQueue;
	}
}
