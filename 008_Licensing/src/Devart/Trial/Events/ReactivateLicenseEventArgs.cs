/*
 * Event data pairing a product with an activation key for license reactivation; both are set once
 * in the constructor through private setters, so handlers can only read them.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.UI;

namespace Devart.Trial.Events
{
	public class ReactivateLicenseEventArgs : EventArgs
	{
		private IProductInfo product;
		private string activationKey;

		public ReactivateLicenseEventArgs(IProductInfo product, string key)
		{
			this.Product = product;
			this.ActivationKey = key;
		}

		public IProductInfo Product
		{
			get { return this.product; }
			private set { this.product = value; }
		}

		public string ActivationKey
		{
			get { return this.activationKey; }
			private set { this.activationKey = value; }
		}
	}
}
