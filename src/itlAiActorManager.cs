/*
 * Keeps a registry of AI actors, indexed by unique id, by integer type and by front or back render
 * layer, with a separate list of the actors it owns and disposes. Actors enter either through
 * RegisterActor, which assigns the next id, or through Load, which restores the id counter and
 * then re-creates each saved actor through the game manager. Both paths funnel into
 * RegisterActorLoad, which fills every index, and RemoveActor undoes each of those entries. The
 * remaining methods scan the id map to look actors up by physics body, name or screen point, and
 * to broadcast update, render and shape-detach calls.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;


using Box2D.XNA;

namespace Implode
{
    // Factory
    public class itlAiActorManager
    {
        /// <summary>
        /// Last id handed out; starting at -1 makes the first RegisterActor id 0, and Load
        /// overwrites it so new ids continue after the saved ones.
        /// </summary>
        private int m_iUniqueId = -1;
        private Dictionary<int, itlAiActor> m_pActorMap;
        /// <summary>
        /// Keyed by the integer returned from the actor's own GetType(), not a System.Type.
        /// </summary>
        private Dictionary<int, List<itlAiActor>> m_pActorTypeMap;
        private Dictionary<int, List<itlAiActor>> m_pActorGroupMap;

        private List<itlAiActor> m_pActorRenderFront;
        private List<itlAiActor> m_pActorRenderBack;
        /// <summary>
        /// Actors the manager owns: RemoveActor passes these to SAFE_DELETE and leaves the rest to
        /// their creator.
        /// </summary>
        private List<itlAiActor> m_pActorToDelete;

        //Methoden

        private itlAiActorManager()
        {
        }

        public static itlAiActorManager createInstance()
        {
            itlAiActorManager pActorManager = new itlAiActorManager();
			
            if (pActorManager == null)
            {
                return null;
            }

            pActorManager.m_pActorMap = new Dictionary<int, itlAiActor>();
            pActorManager.m_pActorTypeMap = new Dictionary<int, List<itlAiActor>> ();
            pActorManager.m_pActorGroupMap = new Dictionary<int, List<itlAiActor>> ();

            pActorManager.m_pActorRenderFront = new List<itlAiActor>();
            pActorManager.m_pActorRenderBack = new List<itlAiActor>();
            pActorManager.m_pActorToDelete = new List<itlAiActor>();

            return pActorManager;
        }

        public void Load(FileIO pFile, itlPhysicsLevel pLevel)
        {
            // The counter is restored before any actor is read, so a later RegisterActor call gets
            // an id above the saved counter, e.g. a stored 5 yields 6.
            m_iUniqueId = (int)pFile.readInt();

            int iActorCount = (int)pFile.readInt();

            itlAiActor pActor = null;

			for (int iActor = 0;  iActor < iActorCount;  iActor++) 
            {
                // Each record begins with a one-byte actor type that the game manager uses to
                // construct the matching actor before its own Load reads the rest.
                int iActorType = pFile.readByte();
                pActor = EngineManager.Instance.GetGameManager().AddAiActor(iActorType, pLevel);

                if (pActor != null)
                {
                    pActor.Load(pFile, pLevel);

                    // Every loaded actor is owned by the manager, regardless of how it was
                    // registered before saving.
                    pActor.ActorManaged = true;

                    // RegisterActorLoad uses the actor's UniqueId as it stands instead of drawing
                    // a new one from the counter.
                    RegisterActorLoad(pActor);

                    pActor.RegisterInternalAiLoad(this);
                }

		    }
        }

        public void RegisterActor(itlAiActor pActor, bool bManageActor)
        {
           // Pre-increment means the id is the counter's new value; two registrations from -1
           // receive 0 and 1.
           pActor.UniqueId = ++m_iUniqueId;

           pActor.ActorManaged = bManageActor;

           RegisterActorLoad(pActor);
        }

        public void RegisterActorLoad(itlAiActor pActor)
        {
            // Dictionary.Add throws if the id is already registered, so an actor cannot be
            // registered twice under the same id.
            m_pActorMap.Add(pActor.UniqueId, pActor);

            if (pActor.ActorManaged)
            {
               m_pActorToDelete.Add(pActor);
            }

            List<itlAiActor> pActors = null;

            // The per-type list is created on first use, so GetActorsFromType returns null for a
            // type never registered, not an empty list.
            if (!m_pActorTypeMap.ContainsKey(pActor.GetType()))
            {
                m_pActorTypeMap.Add(pActor.GetType(), new List<itlAiActor>());
            } 

            pActors = null;

            if (m_pActorTypeMap.ContainsKey(pActor.GetType()))
            {
                pActors = m_pActorTypeMap[(pActor.GetType())];
                pActors.Add(pActor);
            }

            // Adds the actor to the front or back list according to its RenderOrder at
            // registration time.
            SetRenderOrder(pActor);
         }

        public itlAiActor GetActorFromID(int iActorId)
        {
		    if (m_pActorMap.ContainsKey(iActorId))
            {
                return m_pActorMap[iActorId];
            }
            return null;
	    }

        public List<itlAiActor> GetActorsFromType(int iActorType)
        {
		    if (m_pActorTypeMap.ContainsKey(iActorType))
            {
                // Returns the live internal list, so changes made by the caller alter the registry
                // itself.
                return m_pActorTypeMap[iActorType];
            }
            return null;
        }

        public void RemoveActor(itlAiActor pActor)
        {
            // Removes the actor from every index RegisterActorLoad filled: id map, type list, one
            // render list and the owned list.
            m_pActorMap.Remove(pActor.UniqueId);

            // Aus der TypeMap löschen
            List<itlAiActor> pActors = null;

            int iPosFound = -1;

            if (m_pActorTypeMap.ContainsKey(pActor.GetType()))
            {
                pActors = m_pActorTypeMap[(pActor.GetType())];

                iPosFound = -1;

                for ( int iIndex = 0, iSize = pActors.Count; iIndex < iSize; ++iIndex )
                {
                     if (pActor == pActors[iIndex])
                     {
                        iPosFound = iIndex;
                        break;
                     }
                }

                if (iPosFound != -1)
                {
                    pActors.RemoveAt(iPosFound);
                }
            }

            // Aus der RenderListe löschen
            if (pActor.RenderOrder == itlAiActor.eRenderOrder.RENDER_FRONT)
            {
                iPosFound = -1;

                for ( int iIndex = 0, iSize = m_pActorRenderFront.Count; iIndex < iSize; ++iIndex )
                {
                     if (pActor == m_pActorRenderFront[iIndex])
                     {
                        iPosFound = iIndex;
                        break;
                     }
                }

                if (iPosFound != -1)
                {
                    m_pActorRenderFront.RemoveAt(iPosFound);
                }
            }
            else
            {
                iPosFound = -1;

                for ( int iIndex = 0, iSize = m_pActorRenderBack.Count; iIndex < iSize; ++iIndex )
                {
                     if (pActor == m_pActorRenderBack[iIndex])
                     {
                        iPosFound = iIndex;
                        break;
                     }
                }

                if (iPosFound != -1)
                {
                    m_pActorRenderBack.RemoveAt(iPosFound);
                }
            }

            iPosFound = -1;

            for ( int iIndex = 0, iSize = m_pActorToDelete.Count; iIndex < iSize; ++iIndex )
            {
                    if (pActor == m_pActorToDelete[iIndex])
                    {
                        iPosFound = iIndex;
                        break;
                    }
            }

            if (iPosFound != -1)
            {
                m_pActorToDelete.RemoveAt(iPosFound);
            }

            // Only manager-owned actors are destroyed here; unowned actors are just unlinked.
            if (pActor.ActorManaged)
            {
                itlUtil.SAFE_DELETE(pActor);
                pActor = null;
            }
        }


        /// <summary>
        /// Returns the first actor, in dictionary enumeration order, whose Match accepts this body
        /// and fixture, or null if none does.
        /// </summary>
        public itlAiActor GetActor(Body pBody, Fixture pShape)
        {
            int lTest = m_pActorMap.Values.Count;

            itlAiActor pActor = null;

		    for( int iIndex = 0; iIndex < lTest; ++iIndex )
		    {
                pActor = m_pActorMap.Values.ElementAt(iIndex);

			    if (pActor.Match(pBody, pShape))
			    {
				    return pActor;
			    }
		    }
		    return null;
	    }

        public itlAiActor GetActor(uint iName)
        {
            int lTest = m_pActorMap.Values.Count;

            itlAiActor pActor = null;

		    for( int i = 0; i < lTest; ++i )
		    {
                pActor = m_pActorMap.Values.ElementAt(i);

			    // Linear scan; if several actors share a name, the first in enumeration order is
			    // returned.
			    if (pActor.GetName() == iName)
			    {
				    return pActor;
			    }
		    }
		    return null;
	    }

        /// <summary>
        /// Picks the nearest non-private actor whose own SelectionRadius contains the point. For
        /// the point (0,0), an actor at (3,4) with radius 6 qualifies at distance 5, while one at
        /// (1,0) with radius 0.5 is skipped because 1 &gt; 0.5.
        /// </summary>
        public itlAiActor GetActor(Vector2 point)
        {
		    // -1 means no candidate yet; since the comparison is strict, of two equally distant
		    // actors the one met first is kept.
		    float shortestdist = -1;

            itlAiActor pActor_a = null;

            int lTest = m_pActorMap.Values.Count;

            itlAiActor pActor = null;

		    for( int i = 0; i < lTest; ++i )
		    {
                pActor = m_pActorMap.Values.ElementAt(i);

			    Vector2 diff = pActor.GetPosition() - point;

			    if ( diff.Length() <= pActor.SelectionRadius() )
			    {
				    if (!pActor.Private())
				    {
					    if ( shortestdist == -1 || diff.Length() < shortestdist )
				    	{
						    shortestdist = diff.Length();
						    pActor_a = pActor;
					    }
				    }
			    }
		    }
		    return pActor_a;
	    }


        /// <summary>
        /// Every registered actor receives the detach command, including actors that do not use
        /// this fixture.
        /// </summary>
        public void DetachActor(Fixture pShape)
	    {
            int iCounter = m_pActorMap.Values.Count;

		    for( int iIndex = 0; iIndex < iCounter; ++iIndex )
		    {
                m_pActorMap.Values.ElementAt(iIndex).CommandDetachShape(pShape);
		    }
	    }

        public void Update()
	    {
		    // An empty registry returns at once and no actor is updated.
		    if (m_pActorMap.Count == 0)
		    {
			    return;
		    }

            // The count is re-read on each pass instead of being cached as in the other loops.
            for (int x = 0; x < m_pActorMap.Values.Count; x++)
            {
                var actor = m_pActorMap.Values.ElementAt<itlAiActor>(x);
                actor.Update();
            }

	    }

        /// <summary>
        /// Draws every registered actor in id-map order, without the visibility and null checks
        /// used by RenderFront and RenderBehind.
        /// </summary>
        public void Render()
	    {
            int iCounter = m_pActorMap.Values.Count;

		    for( int iIndex = 0; iIndex < iCounter; ++iIndex )
		    {
                m_pActorMap.Values.ElementAt(iIndex).Render();
		    }
	    }

        private Dictionary<int, itlAiActor> GetActorMap()
        {
            return m_pActorMap;
        }



        /// <summary>
        /// An actor whose order is neither of the two handled values joins no render list and is
        /// never drawn by RenderFront or RenderBehind.
        /// </summary>
        public void SetRenderOrder(itlAiActor actor)
        {
            switch(actor.RenderOrder)
            {
                case itlAiActor.eRenderOrder.RENDER_FRONT:
                    {
                        m_pActorRenderFront.Add(actor);
                        break;
                    }
                case itlAiActor.eRenderOrder.RENDER_BEHIND:
                    {
                        m_pActorRenderBack.Add(actor);
                        break;
                    }
            }
        }

        public void RenderFront()
        {
            itlAiActor pActor = null;

            for ( int iIndex = 0, iSize = m_pActorRenderFront.Count; iIndex < iSize; ++iIndex )
            {
                pActor = m_pActorRenderFront[iIndex];

                // Null and invisible actors are skipped, but they stay in the list.
                if (pActor != null && pActor.IsVisible)
                {
                    pActor.Render();
                }
            }
        }

        public void RenderBehind()
        {
            itlAiActor pActor = null;

            for ( int iIndex = 0, iSize = m_pActorRenderBack.Count; iIndex < iSize; ++iIndex )
            {
                pActor = m_pActorRenderBack[iIndex];

                if (pActor != null && pActor.IsVisible)
                {
                    pActor.Render();
                }
            }
        }

        /// <summary>
        /// Compares by reference, so an equal but distinct actor object is not reported as
        /// registered.
        /// </summary>
        public bool Exists(itlAiActor pActor)
        {
            int lTest = m_pActorMap.Values.Count;

		    for( int iIndex = 0; iIndex < lTest; ++iIndex )
		    {
                if ( m_pActorMap.Values.ElementAt(iIndex) == pActor)
                {
                    return true;
                }
		    }
            return false;
        }
    }
}
