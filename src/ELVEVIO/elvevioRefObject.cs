namespace ELVEVIO
{
    /// <summary>
    /// Base for objects shared by several owners. Each owner calls incRef when it takes the
    /// object and unref when it lets go; itlUtil.SAFE_RELEASE_REF reports the last release.
    /// </summary>
    public class elvevioRefObject
    {
        private int m_iRefCount;

        public void incRef()
        {
            ++m_iRefCount;
        }

        /// <summary>
        /// Returns the count left after the release, so 0 means no owner holds the object.
        /// </summary>
        public int unref()
        {
            return --m_iRefCount;
        }
    }
}
