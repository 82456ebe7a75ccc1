namespace SolneVo.OneFix
{
	/// <summary>
	/// A product value kept out of the program's files (such as the social-network app id); it is
	/// not part of this repository, so GetValue gives null.
	/// </summary>
	public sealed class ProductValue
	{
		private readonly string _value;

		internal ProductValue(string value)
		{
			_value = value;
		}

		public string GetValue()
		{
			return _value;
		}
	}

	/// <summary>
	/// Identifiers of the product.
	/// </summary>
	public sealed class ProductInfo
	{
		private static readonly ProductInfo s_instance = new ProductInfo();

		private ProductInfo()
		{
			PelrivioFbAppId = new ProductValue(null);
		}

		public static ProductInfo Instance
		{
			get { return s_instance; }
		}

		public ProductValue PelrivioFbAppId { get; }
	}
}

namespace SolneVo.OneFix.Properties
{
	/// <summary>
	/// Status texts of the share actions.
	/// </summary>
	public static class Strings
	{
		public static string OFS_STATUS_ERROR
		{
			get { return "Error"; }
		}

		public static string OFS_STATUS_CANCEL
		{
			get { return "Cancelled"; }
		}

		public static string OFS_STATUS_SUCCESS
		{
			get { return "Done"; }
		}
	}
}

namespace SolneVo.OneFix.Features
{
	using System.Globalization;

	/// <summary>
	/// The language framework of the program (Languages\lpc_*.xaml files).
	/// </summary>
	public sealed class LPCFramework
	{
		private static readonly LPCFramework s_instance = new LPCFramework();

		private LPCFramework()
		{
			LanguageHelper = new LanguageHelper();
		}

		public static LPCFramework Instance
		{
			get { return s_instance; }
		}

		public LanguageHelper LanguageHelper { get; }
	}

	public class LanguageHelper
	{
		/// <summary>
		/// Culture name of the user interface ("fr-FR"); "en-US" when the culture is the invariant
		/// one.
		/// </summary>
		public string CurrentEnLocale
		{
			get
			{
				string name = CultureInfo.CurrentUICulture.Name;
				return string.IsNullOrEmpty(name) ? "en-US" : name;
			}
		}
	}
}
