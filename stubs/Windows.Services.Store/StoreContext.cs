// Stands in for the Windows Store API (Windows.Services.Store) that OneFix's StoreHelper calls.
// StoreHelper uses members the Windows SDK projection does not have (StorePrice.RawPrice,
// StorePurchaseResult.OrderId, StorePurchaseStatus.PurchaseCanceled), so it is built against this
// stand-in with only the members it calls. It answers unpaid: no product, an expired trial licence
// and NotPurchased for every purchase. Nothing in the program changes that; only a test's own call
// may set what the store answers (AppLicense, Products, AppProduct, PurchaseStatus).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Services.Store
{
    public enum StorePurchaseStatus
    {
        Succeeded,
        AlreadyPurchased,
        NotPurchased,
        NetworkError,
        ServerError,
        PurchaseCanceled
    }

    public sealed class StorePrice
    {
        public string FormattedPrice { get; set; }
        public decimal RawPrice { get; set; }
        public string CurrencyCode { get; set; }
    }

    public sealed class StoreAppLicense
    {
        public bool IsActive { get; set; }
        public bool IsTrial { get; set; }
        public TimeSpan TrialTimeRemaining { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }

        /// <summary>
        /// What the store says for a program that was not bought: an inactive trial with no time
        /// left.
        /// </summary>
        public static StoreAppLicense Unpaid()
        {
            return new StoreAppLicense
            {
                IsActive = false,
                IsTrial = true,
                TrialTimeRemaining = TimeSpan.Zero,
                ExpirationDate = DateTimeOffset.MinValue
            };
        }
    }

    public sealed class StorePurchaseResult
    {
        public StorePurchaseStatus Status { get; set; }
        public Exception ExtendedError { get; set; }
        public string OrderId { get; set; }
    }

    public sealed class StoreProduct
    {
        private readonly StoreContext _context;

        public StoreProduct(StoreContext context, string storeId)
        {
            _context = context;
            StoreId = storeId;
            Price = new StorePrice();
        }

        public string StoreId { get; }
        public string Title { get; set; }
        public StorePrice Price { get; set; }
        public string ExtendedJsonData { get; set; }

        public Task<StorePurchaseResult> RequestPurchaseAsync()
        {
            return _context.RequestPurchaseAsync(StoreId);
        }
    }

    public sealed class StoreProductQueryResult
    {
        public IReadOnlyDictionary<string, StoreProduct> Products { get; set; } = new Dictionary<string, StoreProduct>();
        public Exception ExtendedError { get; set; }
    }

    public sealed class StoreProductResult
    {
        public StoreProduct Product { get; set; }
        public Exception ExtendedError { get; set; }
    }

    public sealed class StoreContext
    {
        private static readonly StoreContext s_default = new StoreContext();

        public static StoreContext GetDefault()
        {
            return s_default;
        }

        /// <summary>
        /// The licence the store reports; unpaid unless a test sets another.
        /// </summary>
        public StoreAppLicense AppLicense { get; set; } = StoreAppLicense.Unpaid();

        /// <summary>
        /// Add-ons the store lists, by store id; none unless a test adds some.
        /// </summary>
        public Dictionary<string, StoreProduct> Products { get; } = new Dictionary<string, StoreProduct>();

        /// <summary>
        /// The program's own product; none unless a test sets one.
        /// </summary>
        public StoreProduct AppProduct { get; set; }

        /// <summary>
        /// The answer to every purchase request; NotPurchased unless a test sets another.
        /// </summary>
        public StorePurchaseStatus PurchaseStatus { get; set; } = StorePurchaseStatus.NotPurchased;

        public event TypedEventHandler<StoreContext, object> OfflineLicensesChanged;

        public Task<StoreAppLicense> GetAppLicenseAsync()
        {
            return Task.FromResult(AppLicense);
        }

        /// <summary>
        /// The listed add-ons of the given kinds whose id is in storeIds (all of them when storeIds
        /// is null).
        /// </summary>
        public Task<StoreProductQueryResult> GetStoreProductsAsync(IEnumerable<string> productKinds, IEnumerable<string> storeIds)
        {
            var found = new Dictionary<string, StoreProduct>();
            if (storeIds == null)
            {
                foreach (var pair in Products)
                    found.Add(pair.Key, pair.Value);
            }
            else
            {
                foreach (string id in storeIds)
                {
                    if (id != null && Products.TryGetValue(id, out StoreProduct product))
                        found[id] = product;
                }
            }
            return Task.FromResult(new StoreProductQueryResult { Products = found });
        }

        public Task<StoreProductResult> GetStoreProductForCurrentAppAsync()
        {
            return Task.FromResult(new StoreProductResult { Product = AppProduct });
        }

        public Task<StorePurchaseResult> RequestPurchaseAsync(string storeId)
        {
            var result = new StorePurchaseResult { Status = PurchaseStatus };
            if (PurchaseStatus == StorePurchaseStatus.Succeeded)
            {
                result.OrderId = Guid.NewGuid().ToString();
                OfflineLicensesChanged?.Invoke(this, null);
            }
            return Task.FromResult(result);
        }
    }
}
