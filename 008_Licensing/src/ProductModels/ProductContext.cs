/*
 * Holds a product id string together with its IProductInfo; both are set once in the constructor
 * and then exposed read-only, because their setters are private.
 */
using Devart.Shell;

namespace ProductModels
{
    internal class ProductContext
    {
        private string _productId;
        private IProductInfo _product;

        public ProductContext(string productId, IProductInfo product)
        {
            SetProductId(productId);
            Product = product;
        }

        public string GetProductId()
        {
            return _productId;
        }

        private void SetProductId(string value)
        {
            _productId = value;
        }

        public IProductInfo Product
        {
            get
            {
                return _product;
            }
            private set
            {
                _product = value;
            }
        }
    }
}
