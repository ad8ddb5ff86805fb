/*
 * Runs MetaService.PrepareType over every type in this assembly once per process, under a lock.
 */
using System.Meta;

namespace System.Common
{
    public static class MetaServiceInitialiser
    {
        static bool initialise = false;
        static object sync = new object();
        public static void Initialise()
        {
            lock (sync)
            {
                if (initialise)
                {
                    return;
                }
                // Set before scanning, so a reentrant call from the same thread returns at once,
                // and a scan that throws is logged and never retried.
                initialise = true;
                try
                {
                    var types = typeof(MetaServiceInitialiser).Assembly.GetTypes();
                    foreach (var type in types)
                    {
                        MetaService.PrepareType(type);
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                    return;
                }
            }
        }
    }
}
