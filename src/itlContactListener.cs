/*
 * Routes Box2D world callbacks to the game's Level. Destroyed joints either free one of the
 * level's mouse-joint slots or are passed to Level.JointDestroyed. Contacts are added to and
 * removed from Level's static sensor and sound listeners as they begin and end, and post-solve
 * impulses go to both. itlContactPoint holds the fixtures, geometry and state of one contact.
 */
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Implode
{
    public class itlDestructionListener : IDestructionListener
    {
        /// <summary>
        /// Must be assigned before Box2D destroys any joint, since SayGoodbye dereferences it.
        /// </summary>
        public Level m_pLevel;

        public void SayGoodbye(Fixture shape)
        {
        }

        public void SayGoodbye(Joint joint)
        {
            // Only four mouse-joint slots are checked; a joint found there is cleared and returns
            // early, so Level.JointDestroyed never sees it.
            for (int i = 0; i < 4; i++) if (m_pLevel.MouseJoint[i] == joint)
            {
                m_pLevel.MouseJoint[i] = null;
                return;
            }
            m_pLevel.JointDestroyed(joint);
        }
    }

    public class itlContactListener : IContactListener
    {
        public Level m_pLevel;
        public void BeginContact(Contact contact)
        {
            Level.SensorContactListener.Add(contact);
            Level.SoundContactListener.Add(contact);
        }

        public void EndContact(Contact contact)
        {
            Level.SensorContactListener.Remove(contact);
            Level.SoundContactListener.Remove(contact);
        }

        public void PreSolve(Contact contact, ref Manifold oldManifold) //Note: In XNA, Manifold is a structure!
        {
        }

        public void PostSolve(Contact contact, ref ContactImpulse impulse)
        {
            Level.SoundContactListener.Result(contact, ref impulse);
            Level.SensorContactListener.Result(contact, ref impulse);
        }
    }

    public class itlContactPoint
    {
        public Box2D.XNA.Fixture shape1;
        public Box2D.XNA.Fixture shape2;
        public Vector2 normal;
        public Vector2 position;
        public Vector2 velocity;
        public Box2D.XNA.ContactID id;
        public ContactState state;
    }
}
