using System;

namespace ZENVAREL.Shell
{
    public static class EventHelper
    {
        /// <summary>
        /// Raises the event when it has handlers; the arguments are made only then.
        /// </summary>
        public static void Dispatch<T>(EventHandler<T> Handler, object Sender, Func<T> fnMakeArgs)
        {
            Handler?.Invoke(Sender, fnMakeArgs());
        }
    }
}
