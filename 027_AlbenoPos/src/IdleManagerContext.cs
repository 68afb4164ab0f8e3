/*
 * Keeps the process-wide idle manager. It starts as a NoIdleManager, and Initialize replaces it,
 * with null mapped to NoIdleManager so Current is never null.
 */
namespace Albeno.Pos
{
    public static class IdleManagerContext
    {
        private static IIdleManager _current = new NoIdleManager();

        public static IIdleManager Current
        {
            get
            {
                return _current;
            }
        }

        public static void Initialize(IIdleManager idleManager)
        {
            _current = idleManager ?? new NoIdleManager();
        }
    }
}
