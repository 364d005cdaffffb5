/*
 * Runs the given action when disposed, so a using block can undo something such as a lock.
 */
namespace AccessControl.Core.Providers
{
    public class DisposeObject : IDisposable
    {
        private Action _dispose;
        public DisposeObject(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            _dispose();
        }
    }
}
