using System;

namespace Shark.Common
{
    /// <summary>
    /// Locker that can work on any object inheriting from <see cref="object"/>
    /// </summary>
    /// <typeparam name="T">Type that should be used for the LockObject</typeparam>
    public static class Locker<T>
    {
        /// <summary>
        /// Lock object used for T
        /// </summary>
        public static object Key { get { return dummy; } }

        /// <summary>
        /// One instance per closed type, so Locker&lt;A&gt;.Key and Locker&lt;B&gt;.Key are
        /// different objects and never block each other.
        /// </summary>
        private static object dummy = new object();
    }
}
