/*
 * Product-info provider that keeps every default of its base class.
 */
using ProductInfoCore;

namespace ProductInfoBinding
{
    internal class ProductInfoDefault : ProductInfoProvider
    {
        public ProductInfoDefault()
        {
        }
    }
}
