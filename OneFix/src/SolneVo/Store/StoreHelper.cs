namespace SolneVo.Store
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Windows.Services.Store;
    using System.Collections.ObjectModel;
    using SolneVo.Core;
    using SolneVo.Resources;

    /// <summary>
    /// A class wrapping the Windows Store API for supporting trial applications
    /// </summary>

    public sealed class StoreHelper : INotifyPropertyChanged
    {
        static volatile StoreHelper instance;

        private StoreContext context = null;
        private StoreProduct product;
        private int priceInCents;
        private string storeId;
        private string currencyCode;
        private string extendedJsonData;

        private ObservableCollection<StoreProduct> durables;
        private StoreProduct premiumProduct = null;
        private string premiumProductTitle;
        private string premiumPurchasePrice;
        private string purchasePrice;
        private string premiumExtendedJsonData;
        private string premiumProductId;

        public event EventHandler OfflineLicensesChanged;
        public event EventHandler PremiumPurchased;

        private StoreAppLicense license;
        private PropertyChangedEventHandler propertyChangedHandler;

        /// <summary>
        /// Constructor
        /// </summary>

        StoreHelper() { }

        /// <summary>
        /// Current StoreHelper instance
        /// </summary>
        public static StoreHelper Instance
        {
            get
            {
                // Lazy creation without a lock. Concurrent first access can build two instances,
                // and only one of them is kept.
                if (instance == null)
                {
                    instance = new StoreHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Current StoreProduct for the application
        /// </summary>
        public StoreProduct Product
        {
            get
            {
                return product;
            }
            set
            {
                product = value;
            }
        }

        /// <summary>
        /// Price in cents of the current product
        /// </summary>
        public int PriceInCents
        {
            get
            {
                return priceInCents;
            }
            set
            {
                priceInCents = value;
            }
        }

        /// <summary>
        /// Currency symbol of current price
        /// </summary>
        public string CurrencyCode
        {
            get
            {
                return currencyCode;
            }
            set
            {
                currencyCode = value;
            }
        }

        /// <summary>
        /// StoreID for the current application
        /// </summary>
        public string StoreId
        {
            get
            {
                return storeId;
            }
            set
            {
                storeId = value;
            }
        }

        public string PremiumProductId
        {
            get { return premiumProductId; }
            set { premiumProductId = value; }
        }

        /// <summary>
        /// Initialization method; required to be called on startup
        /// </summary>
        /// <param name="premiumProductId"></param>
        /// <returns></returns>
        public async Task<bool> Initialize(string premiumProductId, bool initializeLicense = false)
        {
            bool result = false;
            try
            {
                context = StoreContext.GetDefault();
                // Each call subscribes again, so calling Initialize twice attaches the callback
                // twice.
                context.OfflineLicensesChanged += OfflineLicensesChangedCb;

                // Without this, license stays null until the store raises OfflineLicensesChanged
                // or PurchaseFullLicense succeeds. IsTrial copes with null, but
                // TrialTimeRemaining, ExpirationDate, IsActive and the return of
                // PurchaseFullLicense do not.
                if (initializeLicense)
                {
                    // Obtain the active offline license for the current process.
                    license = await context.GetAppLicenseAsync();
                }

                // Asks only for Durable add-ons with this one id. An error here returns false
                // before Durables is rebuilt or OfflineLicensesChanged is raised.
                var requestResult = await context.GetStoreProductsAsync(new string[] { "Durable" }, new string[] { premiumProductId });

                if (requestResult.ExtendedError != null)
                {
                    DebugHelper.LogInfo($"ERROR: {requestResult.ExtendedError.Message}");
                    ErrorMessage = UIResources.Store_RequestError + " :" + requestResult.ExtendedError.HResult.ToString() + " : " + requestResult.ExtendedError.Message;
                    LastStatus = StorePurchaseStatus.NetworkError;
                    return false;
                }

                if (requestResult.Products.Count > 0)
                {
                    // Takes the first entry of the product dictionary by enumeration order, not by
                    // premiumProductId.
                    this.PremiumProduct = requestResult.Products.FirstOrDefault().Value;

                    PremiumProductTitle = PremiumProduct.Title;
                    PremiumPurchasePrice = PremiumProduct.Price.FormattedPrice;
                    // PurchasePrice is set from the premium add-on here, not from the app itself.
                    PurchasePrice = PremiumProduct.Price.FormattedPrice;
                    PremiumExtendedJsonData = PremiumProduct.ExtendedJsonData;


                }

                durables = new ObservableCollection<StoreProduct>();
                // The loop overwrites these fields once per product. With several results,
                // StoreId, PriceInCents, CurrencyCode and ExtendedJsonData hold whichever product
                // the dictionary yields last, which need not be the one chosen as PremiumProduct
                // above.
                foreach (StoreProduct product in requestResult.Products.Values)
                {
                    durables.Add(product);

                    StoreId = product.StoreId;
                    // Truncates toward zero rather than rounding. A raw price of 4.99 gives 499,
                    // and 4.995 also gives 499.
                    PriceInCents = (int)Decimal.Multiply(product.Price.RawPrice, 100);
                    CurrencyCode = product.Price.CurrencyCode;
                    ExtendedJsonData = product.ExtendedJsonData;
                }

                Durables = durables;

                // Raised only after a successful load, so handlers can read the premium fields and
                // Durables.
                if (OfflineLicensesChanged != null)
                {
                    this.OfflineLicensesChanged(this, null);
                }
                result = true;
            }
            finally
            {
                // Runs even when a request throws or returns early, so HasInApp and
                // PurchasePremiumProduct still see the id after a failed start. The exception
                // itself is not caught here and still reaches the caller.
                this.premiumProductId = premiumProductId;
            }
            return result;
        }

        /// <summary>
        /// This is async void, so exceptions from GetAppLicenseAsync are not observed by any
        /// caller. The license is replaced without raising PropertyChanged or the public
        /// OfflineLicensesChanged event.
        /// </summary>
        private async void OfflineLicensesChangedCb(StoreContext sender, object args)
        {
            // Obtain the active offline license for the current process.
            license = await context.GetAppLicenseAsync();
        }

        /// <summary>
        /// Durable products for the store
        /// </summary>
        public ObservableCollection<StoreProduct> Durables
        {
            get { return durables; }
            set { durables = value; }
        }

        /// <summary>
        /// StoreProduct of Premium product
        /// </summary>
        public StoreProduct PremiumProduct
        {
            get
            {
                return premiumProduct;
            }

            private set
            {
                premiumProduct = value;
            }
        }


        /// <summary>
        /// Returns premium status for the application
        /// Note: this method ignores offline/trial status.
        /// </summary>
        public bool IsPremium
        {
            get
            {
                // Reads the stored application setting, not the store licence, so it can differ
                // from IsTrial.
                bool result = ApplicationSettings.IsFullLicense;
                DebugHelper.LogInfo($"In StoreHelper.IsPremium, license=${result}, ApplicationSettings.IsFullLicense=${ApplicationSettings.IsFullLicense}");
                return result;
            }
        }

        /// <summary>
        /// Determines whether the store has in-app purchase products.
        /// </summary>
        public bool HasInApp
        {
            get
            {
                // True whenever an id was passed to Initialize, even if the store returned no
                // matching product.
                bool result = PremiumProductId != null;
                DebugHelper.LogInfo($"hasInApp={result}");
                return result;
            }
        }

        /// <summary>
        /// Current product's JSON data on store
        /// </summary>
        public string ExtendedJsonData
        {
            get
            {
                return extendedJsonData;
            }
            set
            {
                extendedJsonData = value;
            }
        }

        /// <summary>
        /// Premium product's JSON data on store
        /// </summary>
        public string PremiumExtendedJsonData
        {
            get
            {
                return premiumExtendedJsonData;
            }
            set
            {
                premiumExtendedJsonData = value;
            }
        }

        /// <summary>
        /// Current product's price, formatted for currency
        /// </summary>
        public string PurchasePrice
        {
            get
            {
                return purchasePrice;
            }
            set
            {
                purchasePrice = value;
            }
        }

        /// <summary>
        /// Premium product's price, formatted for currency
        /// </summary>
        public string PremiumPurchasePrice
        {
            get
            {
                return premiumPurchasePrice;
            }
            set
            {
                premiumPurchasePrice = value;
            }
        }

        /// <summary>
        /// Product title
        /// </summary>
        public string PremiumProductTitle
        {
            get
            {
                return premiumProductTitle;
            }

            set
            {
                premiumProductTitle = value;
            }
        }

        /// <summary>
        /// Active license of the current application
        /// </summary>
        public StoreAppLicense License
        {
            get
            {
                return license;
            }
            set
            {
                license = value;
            }
        }

        /// <summary>
        /// Time remaining of trial for the current application
        /// </summary>
        public TimeSpan TrialTimeRemaining
        {
            get
            {
                // Throws if license was never loaded, see Initialize.
                TimeSpan result = license.TrialTimeRemaining;
                DebugHelper.LogInfo($"TrialTimeRemaining: {result}");
                return result;
            }
        }

        /// <summary>
        /// Date to expire trial of the application
        /// </summary>
        public DateTimeOffset ExpirationDate
        {
            get
            {
                DateTimeOffset result = license.ExpirationDate;
                DebugHelper.LogInfo($"ExpirationDate: {result}");
                return result;
            }
        }

        /// <summary>
        /// Determines whether the application is active
        /// </summary>
        public bool IsActive
        {
           get
           {
               bool result = license.IsActive;
               DebugHelper.LogInfo($"IsActive: {result}");
               return result;
           }
        }

        /// <summary>
        /// Determines whether the application is still in trial
        /// </summary>
        public bool IsTrial
        {
            get
            {
                // Null-tolerant, unlike the other licence getters, so it is usable before any
                // licence has loaded.
                return license == null ? false : license.IsTrial;
            }
        }

        /// <summary>
        /// True if the application is in trial or the current product is free.
        /// </summary>
        public bool IsTrialOrFree => IsTrial || (extendedJsonData?.Contains("\"free\":true") ?? false);

        /// <summary>
        /// PropertyChanged event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // PropertyChanged is raised only for ErrorMessage and LastStatus. The other properties
            // do not notify bindings when they change.
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }

        void OnPropertyChanged(string property)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(property));
            }
        }

        string errorMessage;
        /// <summary>
        /// Error result, if there is one
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); }
        }

        /// <summary>
        /// Converts price in string form to equivalent numeric value
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public static double AsDouble(string price)
        {
            price = price.Remove(0, 1);
            double result = Convert.ToDouble(price);
            DebugHelper.LogInfo($"Double version of {price} is {result}");
            return result;
        }

        public async Task<StoreProduct> GetProductAsync(string ProductId)
        {
            var queryResult = await context.GetStoreProductsAsync(null, new string[] { ProductId });
            // Also overwrites the Product field, so after this call Product is the last queried
            // item, or null when the id was not returned.
            product = queryResult.Products.TryGetValue(ProductId, out var result) ? result : null;
            return result;
        }

        StorePurchaseStatus lastStatus;
        /// <summary>
        /// State of last attempted purchase or error result
        /// </summary>
        public StorePurchaseStatus LastStatus
        {
            get { return lastStatus; }
            private set { lastStatus = value; OnPropertyChanged(nameof(LastStatus)); }
        }


        /// <summary>
        /// Puts up a dialog box asking if the user wants to buy the premium product.
        /// </summary>
        /// <returns>True if the purchase was successful.</returns>
        public async Task<bool?> PurchasePremiumProduct()
        {
            // Null means no premium id is configured, which is distinct from a false for a failed
            // or declined purchase.
            if (PremiumProductId == null)
            {
                return null;
            }
            // Fetches the product on demand when Initialize failed or found no products. A
            // still-missing product returns false without changing LastStatus or ErrorMessage.
            if (PremiumProduct == null)
            {
                PremiumProduct = await GetProductAsync(PremiumProductId);
                if (PremiumProduct == null)
                {
                    return false;
                }
            }

            var result = await PremiumProduct.RequestPurchaseAsync();
            // Set before the error check so bindings see the status even when ExtendedError is
            // present.
            LastStatus = result.Status;
            if (result.ExtendedError != null)
            {
                DebugHelper.LogInfo($"PurchasePremiumProduct ERROR: {result.ExtendedError.Message}");
                ErrorMessage = UIResources.Store_PurchaseError + " :" + result.ExtendedError.HResult.ToString() + " : " + result.ExtendedError.Message;
            }
            else if (result.Status == StorePurchaseStatus.Succeeded)
            {
                // PremiumPurchased is raised only on Succeeded with no ExtendedError.
                // AlreadyPurchased and other statuses fall through to false.
                if (PremiumPurchased != null)
                {
                    PremiumPurchased(this, null);
                }
                DebugHelper.LogInfo($"PurchasePremiumProduct: Success.  Purchase OrderId: {result.OrderId}");
                return true;
            }
            else
            {
                DebugHelper.LogInfo($"PurchasePremiumProduct result: {result.Status.ToString()}");
            }

            return false;
        }

        /// <summary>
        /// Puts up a dialog box asking if the user wants to buy the premium license.
        /// </summary>
        /// <returns>True if the purchase was successful.</returns>
        public async Task<bool> PurchaseFullLicense()
        {
            // Starts as Succeeded so that every failure branch below has to overwrite it.
            // LastStatus is also the value the return line tests.
            LastStatus = StorePurchaseStatus.Succeeded;

            try
            {
                var request = await context.GetStoreProductForCurrentAppAsync();
                if (request.ExtendedError != null)
                {
                    DebugHelper.LogInfo($"PurchaseFullLicense.GetStoreProductForCurrentAppAsync ERROR: {request.ExtendedError.Message}");
                    ErrorMessage = UIResources.Store_RequestIDError + " :" + request.ExtendedError.HResult.ToString() + " : " + request.ExtendedError.Message;
                    LastStatus = StorePurchaseStatus.NetworkError;

                }
                else
                {
                    var currentProduct = request.Product;
                    if (currentProduct == null)
                    {
                        DebugHelper.LogInfo($"PurchaseFullLicense ERROR: Unable to find product to buy");
                        ErrorMessage = UIResources.Store_ProductPurchaseError;
                        LastStatus = StorePurchaseStatus.NotPurchased;
                    }
                    else
                    {
                        var storeId = currentProduct.StoreId;

                        // With the product's StoreId, RequestPurchaseAsync prompts the user to purchase the item.
                        StorePurchaseResult result = await context.RequestPurchaseAsync(storeId);


                        if (result.ExtendedError != null)
                        {
                            DebugHelper.LogInfo($"PurchaseFullLicense.PurchaseAppLicenseAsync ERROR: {result.ExtendedError.Message}");
                            ErrorMessage = UIResources.Store_PurchaseError + " :" + result.ExtendedError.HResult.ToString() + " : " + result.ExtendedError.Message;
                            LastStatus = StorePurchaseStatus.NetworkError;
                        }
                        else
                        {
                            // Obtain the active offline license for the current process again
                            this.license = await context.GetAppLicenseAsync();
                            LastStatus = result.Status;

                            DebugHelper.LogInfo($"PurchaseFullLicense result - active: {license.IsActive} IsTrial: {license.IsTrial}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugHelper.LogInfo($"PurchaseFullLicense Exception: {e.Message}");
                ErrorMessage = UIResources.Store_PurchaseException + " :" + e.Message;
                LastStatus = StorePurchaseStatus.PurchaseCanceled;
            }

            // Succeeds only when the last status is Succeeded and the refreshed licence is no
            // longer a trial. An ExtendedError from either request sets NetworkError, a missing
            // product sets NotPurchased, and an exception sets PurchaseCanceled, so each of those
            // yields false. License is read without a null check, so Initialize must have set it
            // first.
            return LastStatus == StorePurchaseStatus.Succeeded && !license.IsTrial;
        }
    }
}
