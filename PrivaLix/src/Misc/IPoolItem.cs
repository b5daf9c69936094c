using System.Linq;

namespace PrivaLix.Misc
{
    /// <summary>
    /// Lifecycle hooks a pool calls when handing an item out and taking it back.
    /// </summary>
    public interface IPoolItem
	{
        /// <summary>
        /// For any setup that needs to happen when pulled from the pool
        /// </summary>
        void OnCreateByPool();

        /// <summary>
        /// For any teardown that needs to happen when released from the pool
        /// </summary>
        void OnReleaseByPool();
	}
}
