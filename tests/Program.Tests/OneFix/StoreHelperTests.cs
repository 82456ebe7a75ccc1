/*
 * Drives the StoreHelper singleton against a scripted StoreContext, changing the licence, products
 * and purchase status it returns before or after Initialize. With initializeLicense, Initialize
 * reads the licence flags; in every case it looks up the premium add-on by id. PurchaseFullLicense
 * reports success only when the licence read after the purchase is no longer a trial, while
 * LastStatus keeps the store's own status.
 */
using System.Threading.Tasks;
using SolneVo.Store;
using Windows.Services.Store;
using Xunit;

namespace Program.Tests.OneFix
{
    // StoreHelper over the Windows Store stand-in, which answers unpaid unless the test says
    // otherwise. StoreHelper and the store context are single instances: the tests run one at a
    // time and reset the answers first.
    [Collection("OneFix store")]
    public class StoreHelperTests
    {
        private readonly StoreContext _store = StoreContext.GetDefault();

        public StoreHelperTests()
        {
            _store.AppLicense = StoreAppLicense.Unpaid();
            _store.Products.Clear();
            _store.AppProduct = null;
            _store.PurchaseStatus = StorePurchaseStatus.NotPurchased;
        }

        [Fact]
        public async Task UnpaidStoreSellsNothing()
        {
            // Initialize succeeds on an unpaid store; the licence state shows in IsTrial and
            // IsActive, not in the return value.
            Assert.True(await StoreHelper.Instance.Initialize("premium", initializeLicense: true));

            Assert.True(StoreHelper.Instance.IsTrial);
            Assert.False(StoreHelper.Instance.IsActive);
            Assert.False(StoreHelper.Instance.IsPremium);
            // With no app product set, the full-licence purchase fails and LastStatus keeps
            // NotPurchased.
            Assert.False(await StoreHelper.Instance.PurchaseFullLicense());
            Assert.Equal(StorePurchaseStatus.NotPurchased, StoreHelper.Instance.LastStatus);
            Assert.False(await StoreHelper.Instance.PurchasePremiumProduct());
        }

        [Fact]
        public async Task SucceededPurchaseThatLeavesATrialIsNoPurchase()
        {
            await StoreHelper.Instance.Initialize("premium", initializeLicense: true);
            _store.AppProduct = new StoreProduct(_store, "app");
            _store.PurchaseStatus = StorePurchaseStatus.Succeeded;

            // The store reports Succeeded, yet the licence is still the unpaid trial, so the
            // helper returns false while LastStatus still holds Succeeded.
            Assert.False(await StoreHelper.Instance.PurchaseFullLicense());
            Assert.Equal(StorePurchaseStatus.Succeeded, StoreHelper.Instance.LastStatus);
        }

        [Fact]
        public async Task PurchaseCountsOnlyWhenTheLicenceIsNoLongerATrial()
        {
            await StoreHelper.Instance.Initialize("premium", initializeLicense: true);
            _store.AppProduct = new StoreProduct(_store, "app");
            _store.PurchaseStatus = StorePurchaseStatus.Succeeded;
            // The licence is replaced after Initialize, so PurchaseFullLicense has to read it
            // again after buying to see the paid licence.
            _store.AppLicense = new StoreAppLicense { IsActive = true, IsTrial = false };

            Assert.True(await StoreHelper.Instance.PurchaseFullLicense());
        }

        [Fact]
        public async Task PremiumPurchaseNeedsAPremiumId()
        {
            StoreHelper.Instance.PremiumProductId = null;
            // The result is null, not false, when there is no premium id; PremiumProductId lives
            // on the shared instance, and the constructor above does not reset it.
            Assert.Null(await StoreHelper.Instance.PurchasePremiumProduct());
        }

        [Fact]
        public async Task ListedAddOnSetsThePremiumPriceAndCents()
        {
            var addOn = new StoreProduct(_store, "premium")
            {
                Title = "Premium",
                Price = new StorePrice { FormattedPrice = "$4.99", RawPrice = 4.995m, CurrencyCode = "USD" },
                ExtendedJsonData = "{\"free\":true}"
            };
            _store.Products.Add("premium", addOn);

            // Without initializeLicense, Initialize still finds the add-on under the given id in
            // Products.
            Assert.True(await StoreHelper.Instance.Initialize("premium"));

            Assert.Same(addOn, StoreHelper.Instance.PremiumProduct);
            Assert.Equal("$4.99", StoreHelper.Instance.PremiumPurchasePrice);
            // Cents are truncated, not rounded.
            Assert.Equal(499, StoreHelper.Instance.PriceInCents);
            Assert.True(StoreHelper.Instance.IsTrialOrFree);
        }
    }
}
