namespace Valbezo.Extensions
{
    using System;
    using System.Reflection;
    using UnityEngine;

    public static class ValbezoExtensions
    {
        /// <summary>
        /// Determines whether self is derived from T.
        /// </summary>
        /// <returns><c>true</c> if self is derived from T; otherwise, <c>false</c>.</returns>
        /// <typeparam name="T">The T type.</typeparam>
        /// <param name="self">The type being tested.</param>
        public static bool IsDerivedFromType<T>(this System.Type self)
        {
            return typeof(T).IsAssignableFrom(self);
        }

        /// <summary>
        /// Determines whether self is derived from otherType.
        /// </summary>
        /// <returns><c>true</c> if self is derived from the specified otherType; otherwise, <c>false</c>.</returns>
        /// <param name="self">The Type being tested.</param>
        /// <param name="otherType">The base Type.</param>
        public static bool IsDerivedFromType(this System.Type self, System.Type otherType)
        {
            return otherType.IsAssignableFrom(self);
        }
    }
}
