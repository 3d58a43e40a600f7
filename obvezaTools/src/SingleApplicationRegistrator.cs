/*
 * Prevents a second running instance of a product by taking a named mutex. TryToRegister creates
 * the checker on first use and throws ObvezaApplicationException with a resource message when the
 * name is already taken. Unregister disposes the mutex. The product-name constants serve as mutex
 * names.
 */
using System.Threading;

namespace obveza.Tools
{
    public class SingleApplicationRegistrator
    {
        public const string SPFS_PRODUCT_NAME = "spfs";
        public const string GALVAFEN_PRODUCT_NAME  = "galvafen";

        private ISingleApplicationRegistrator _singleApplicationChecker;

        public void TryToRegister(string productName)
        {
            if (_singleApplicationChecker == null)
            {
                _singleApplicationChecker = new WindowsSingleApplicationChecker();
            }

            if (!_singleApplicationChecker.TryToRegister(productName))
            {
                throw new ObvezaApplicationException(Properties.Resource.obvezaMultipleLaunchException);
            }
        }

        public void Unregister()
        {
            _singleApplicationChecker?.Unregister();
        }

        private class WindowsSingleApplicationChecker : ISingleApplicationRegistrator
        {
            private Mutex mtxSingleton;

            public bool TryToRegister(string productName)
            {
                bool createdNew;
                
                // initiallyOwned true requests ownership. createdNew is false when a mutex with
                // this name already exists, so a second caller is refused.
                mtxSingleton = new Mutex(true, productName, out createdNew);

                return createdNew;
            }

            public void Unregister()
            {
                mtxSingleton?.Dispose();
                mtxSingleton = null;
            }
        }
    }
}
