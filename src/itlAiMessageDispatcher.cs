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
							
				// A delayed message's receiver may have been removed while the message waited.
				if(pReceiver != null)
				{
					pReceiver.HandleMessage(pMessage);
				}
				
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
            else
            {
				// A delayed message waits in the queue until DispatchDelayedMessages has counted
				// its delay, in seconds, down to zero.
				m_pQueue.Add(pMessage);
            }
        }

		/// <summary>
		/// Called after each update of the level's actors, once per physics step; messages whose
		/// delay has run out are delivered in the order they were queued.
		/// </summary>
		public void DispatchDelayedMessages(itlPhysicsLevel pLevel)
		{
			float fTimeStep = PhysicsView.getInstance().getTimeStepMS() / 1000.0f;
			int i = 0;
			while(i < m_pQueue.Count)
			{
				itlAiMessage pMessage = m_pQueue[i];
				pMessage.DispatchTime -= fTimeStep;
				if(pMessage.DispatchTime <= 0.0f)
				{
					m_pQueue.RemoveAt(i);
					Discharge(pMessage, pLevel);
				}
				else
				{
					i++;
				}
			}
		}
		
		private List<itlAiMessage> m_pQueue;
	}
}
