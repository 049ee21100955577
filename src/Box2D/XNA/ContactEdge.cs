using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Links a body to one contact; each body keeps its own doubly linked list of these.
    /// </summary>
    public class ContactEdge
    {
        public Body Other; // the other body
        public Contact Contact; // the contact
        public ContactEdge Prev; // the previous contact edge in the body's contact list
        public ContactEdge Next; // the next contact edge in the body's contact list
    }
}
