/*
 * Wraps a render object with AI behaviour: level data supplies its id, active and input flags,
 * alpha, draw order and a raycast flag, and then the base object's own data. Each Update runs the
 * base update and then the current state's Execute. setEvent moves between states through a
 * transition table, calling Exit on the old state before Enter on the new one. HandleMessage
 * applies general messages for input, activity, visibility and alpha. The sight, selection and
 * registration members return fixed defaults that subclasses can override.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
	public class itlAiActor : itlRenderObject
	{
		
		/// <summary>
		/// Load casts one raw byte to this enum, so byte 0 gives RENDER_FRONT and byte 1 gives
		/// RENDER_BEHIND.
		/// </summary>
		public enum eRenderOrder
		{
			RENDER_FRONT = 0 ,
			RENDER_BEHIND
		}
	
		/// <summary>
		/// Stays -1 until Load, the copy constructor or the UniqueId setter assigns it.
		/// </summary>
		protected int m_iUniqueId = -1;
		protected bool m_bActive = true;
		protected bool m_bInput = true;
		protected float m_fCurrentAlpha = 1.0f;
		protected eRenderOrder m_iRenderOrder = eRenderOrder.RENDER_BEHIND;
		/// <summary>
		/// Null until Load, LoadDefault or the copy constructor creates it; Add and Remove read its
		/// Count, so one of those must run first.
		/// </summary>
		protected List<AiContact>		m_pContactInfo;
		/// <summary>
		/// Nothing in this class assigns it, yet setEvent calls GetState on it for every event
		/// other than -1.
		/// </summary>
		protected itlAiStateTransitionTable m_pTransitionTable;
		/// <summary>
		/// Update calls Execute on this state each frame; null means no state logic runs.
		/// </summary>
		protected itlAiState			m_pCurState;
		/// <summary>
		/// Holds the state that was active before the last switch made by setEvent; it is null
		/// after a switch out of no state and after event -1.
		/// </summary>
		protected itlAiState			m_pPrevState;
		protected bool					m_bIgnoreRaycast;
		protected bool 					m_bActorManaged;

		public int UniqueId
		{
			get { return m_iUniqueId; }
			set { m_iUniqueId = value; }
		}
		
        public bool ActorManaged
        {
            get { return m_bActorManaged; }
            set { m_bActorManaged = value; }
        }

        public eRenderOrder RenderOrder
        {
            get { return m_iRenderOrder; }
            set { m_iRenderOrder = value; }
        }

        public itlAiActor()
        {
        }

        /// <summary>
        /// Copies the flags, id, alpha and render order, and gives the copy a new empty contact
        /// list. The ignore-raycast flag, transition table and states are not copied, so the copy
        /// starts with no current state.
        /// </summary>
        protected itlAiActor(itlAiActor copy) : base(copy)
        {
            m_pContactInfo = new List<AiContact>();
            m_bActive = copy.m_bActive;
            m_bInput = copy.m_bInput;
            m_iUniqueId = copy.m_iUniqueId;
            m_fCurrentAlpha = copy.m_fCurrentAlpha;
            m_iRenderOrder = copy.m_iRenderOrder;
        }

        /// <summary>
        /// Builds a default actor and fills it from the file, so the file must be positioned at
        /// this actor's record.
        /// </summary>
        public static itlAiActor createInstance(FileIO pFile, itlPhysicsLevel pLevel)
        {
            itlAiActor pActor = new itlAiActor();
            if (pActor == null)
            {
                return null;
            }
            pActor.Load(pFile, pLevel);
            return pActor;
        }

        public override Object Copy()
        {
            return new itlAiActor(this);
        }

        /// <summary>
        /// The actor's own fields are read before base.Load, so the file stores them ahead of the
        /// base object's data. Reordering these reads would misalign every later field.
        /// </summary>
        public override void Load(FileIO pFile, itlPhysicsLevel pLevel)
        {
            m_pContactInfo = new List<AiContact>();
            m_iUniqueId = (int)pFile.readInt();
            m_bActive = pFile.readBool();
            m_bInput = pFile.readBool();
            m_fCurrentAlpha = pFile.readFloat();
            // The byte is cast without a range check, so values above 1 give enum values that have
            // no name.
            m_iRenderOrder = (eRenderOrder)pFile.readByte();
            m_bIgnoreRaycast = pFile.readBool();
            base.Load(pFile, pLevel);
        }

        /// <summary>
        /// Used for actors that are not read from a file; it only creates the contact list that Add
        /// and Remove need.
        /// </summary>
        public void LoadDefault()
        {
            m_pContactInfo = new List<AiContact>();
        }

        public override void RenderFast()
        {
        }

        public override itlRenderObject.eRenderObjType GetRenderType()
        {
            return itlRenderObject.eRenderObjType.eRenderObjType_NONE;
        }

        public override int GetTextureName()
        {
            return 0;
        }

        /// <summary>
        /// Writes the centre directly, with no checks and no change to any other field.
        /// </summary>
        public override void CommandMove(float x, float y)
        {
            m_vCenter.X = x;
            m_vCenter.Y = y;
        }

        /// <summary>
        /// The base update runs first, so the state's Execute sees this frame's updated base
        /// values.
        /// </summary>
        public override void Update()
        {
            base.Update();
            UpdateState();
        }

        private void UpdateState()
        {
            if (m_pCurState != null)
            {
                m_pCurState.Execute(this);
            }
        }

        public virtual void RegisterInternalAi(itlAiActorManager pManager)
        {
        }

        public virtual void RegisterInternalAiLoad(itlAiActorManager pManager)
        {
        }

        public virtual void UnRegisterInternalAi(itlAiActorManager pManager)
        {
        }

        public virtual Vector2 Offset()
        {
            return new Vector2(0, 0);
        }

        public virtual float SelectionRadius()
        {
            return 2.0f;
        }

        public virtual bool Private()
        {
            return false;
        }

        public virtual bool SightOn()
        {
            return false;
        }

        public virtual float SightDistanceGet()
        {
            return 0;
        }

        public virtual void SightDistanceSet(float value)
        {
        }

        public virtual float SightRadius()
        {
            return 0;
        }

        public virtual bool SightRayCast()
        {
            return false;
        }

        public virtual int GetType()
        {
            return -1;
        }

        public virtual bool DeleteOnBoundViolation()
        {
            return true;
        }

        /// <summary>
        /// Scans the list with == and returns false on a match, so each contact is held at most
        /// once.
        /// </summary>
        public virtual bool Add(AiContact contact)
        {
            int nCount = m_pContactInfo.Count;
            for (int idx = 0; idx < nCount; ++idx)
            {
                if (m_pContactInfo[idx] == contact)
                {
                    return false;
                }
            }
            m_pContactInfo.Add(contact);
            return true;
        }

        public virtual bool Persist(AiContact contact)
        {
            return false;
        }

        /// <summary>
        /// Removes only the first match, at the index the scan found. It returns false and leaves
        /// the list unchanged when the contact is absent.
        /// </summary>
        public virtual bool Remove(AiContact contact)
        {
            bool bFound = false;
            int nIndex = -1;

            int nCount = m_pContactInfo.Count;
            for (int idx = 0; idx < nCount; ++idx)
            {
                if (m_pContactInfo[idx] == contact)
                {
                    bFound = true;
                    nIndex = idx;
                    break;
                }
            }

            if (bFound)
            {
                m_pContactInfo.RemoveAt(nIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for each General message it knows, even when a parameterised message
        /// arrives with too few parameters. Any other message value returns false.
        /// </summary>
        public virtual bool HandleMessage(itlAiMessage pMsg)
        {
            switch ((itlAiMessageTypes.General)pMsg.Message)
            {
                case itlAiMessageTypes.General.ENABLE_INPUT:
                    m_bInput = true;
                    return true;
                case itlAiMessageTypes.General.DISABLE_INPUT:
                    m_bInput = false;
                    return true;
                case itlAiMessageTypes.General.ACTIVATE:
                    m_bActive = true;
                    return true;
                case itlAiMessageTypes.General.DEACTIVATE:
                    m_bActive = false;
                    return true;
                case itlAiMessageTypes.General.VISIBLE:
                    CommandVisible();
                    return true;
                case itlAiMessageTypes.General.INVISIBLE:
                    CommandNotVisible();
                    return true;
                case itlAiMessageTypes.General.TOGGLE_VISIBLE:
                    CommandToggleVisible();
                    return true;
                case itlAiMessageTypes.General.SET_ALPHA:
                    {
                        // SET_ALPHA needs one parameter and FADE_ALPHA needs two; the second
                        // FADE_ALPHA parameter is truncated to an int, so 2.9 becomes 2.
                        if (pMsg.ParamCount >= 1)
                        {
                            SetAlpha(pMsg.Params[0]);
                        }
                        return true;
                    }
                case itlAiMessageTypes.General.FADE_ALPHA:
                    {
                        if (pMsg.ParamCount >= 2)
                        {
                            FadeAlpha(pMsg.Params[0], (int)pMsg.Params[1]);
                        }
                        return true;
                    }
            }
            return false;
        }

        public virtual bool IsDead()
        {
            return false;
        }

        /// <summary>
        /// Also clears m_bFadeAlpha, which belongs to the base class.
        /// </summary>
        public virtual void SetAlpha(float fAlpha)
        {
            m_fCurrentAlpha = fAlpha;
            m_bFadeAlpha = false;
        }

        /// <summary>
        /// Has no clamp: an alpha of 0.9 raised by 0.3 becomes 1.2.
        /// </summary>
        public virtual void IncrementAlpha(float fAlpha)
        {
            m_fCurrentAlpha += fAlpha;
        }

        /// <summary>
        /// Event -1 calls Exit on the current state and clears both state fields. Any other event
        /// is looked up in the table, and a null result or the state already current changes
        /// nothing. Otherwise the old state becomes the previous one, gets Exit, and the new state
        /// then gets Enter. When no state was current, the previous state is set to null.
        /// </summary>
        public void setEvent(int iEvent)
        {
            if (iEvent == -1)
            {
                m_pCurState.Exit(this);
                m_pCurState = null;
                m_pPrevState = null;
                return;
            }

            itlAiState pNewState = m_pTransitionTable.GetState(iEvent);

            if (pNewState != null)
            {
                if (pNewState != m_pCurState)
                {
                    if (m_pCurState != null)
                    {
                        m_pPrevState = m_pCurState;
                        m_pCurState.Exit(this);
                        m_pCurState = pNewState;
                        m_pCurState.Enter(this);
                    }
                    else
                    {
                        m_pPrevState = null;
                        m_pCurState = pNewState;
                        m_pCurState.Enter(this);
                    }
                }
            }
        }

        public virtual void Render()
        {
        }
	}
}
