/*
 * Typed event that publishes an IProductInfo through the composite event base.
 */
using Devart.Shell;

namespace ProductEvents
{
	internal class ProductInfoEvent : CompositePresentationEvent<IProductInfo>
	{
	}
}
