namespace SolneVo.Resources
{
	/// <summary>
	/// Texts of the store purchase messages.
	/// </summary>
	public static class UIResources
	{
		public static string Store_RequestError
		{
			get { return "The store could not be reached"; }
		}

		public static string Store_RequestIDError
		{
			get { return "The product of this program could not be found in the store"; }
		}

		public static string Store_ProductPurchaseError
		{
			get { return "There is no product to buy"; }
		}

		public static string Store_PurchaseError
		{
			get { return "The purchase failed"; }
		}

		public static string Store_PurchaseException
		{
			get { return "The purchase stopped"; }
		}
	}
}
