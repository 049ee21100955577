namespace Implode
{
    /// <summary>
    /// Stage of a contact as the contact listeners record it, in the Box2D testbed's order.
    /// </summary>
    public enum ContactState
    {
        e_contactAdded,
        e_contactPersisted,
        e_contactRemoved,
    }
}
