using System;

namespace Privaro.Core.Helpers
{
    public static class NullHelper
    {
        /// <summary>
        /// Throws ArgumentNullException when value is null.
        /// </summary>
        public static void CheckNull(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
        }
    }
}
