/*
 * Retail variants of the product, including A/B test groups; values are implicit from 0 to 16, so
 * Unspecified is 0 and equals default(RetailType).
 */
namespace Telranix.SolneVo.Core.Services
{
    public enum RetailType
    {
        Unspecified,
        TryAndBuy,
        TryAndBuyAbTest,
        TryAndBuyAbTest2,
        TryAndBuyDe,
        TryAndBuyDeAbTest,
        TryAndBuyAbTest3,
        TryAndBuyAbTest4,
        TryAndBuyRegular,
        TryAndBuyAbTestWatermark1,
        TryAndBuyAbTestWatermark2,
        TryAndBuyAbTestEmailCollector1,
        TryAndBuyAbTestEmailCollector2,
        TryAndBuyAbTestAccountIcon1,
        TryAndBuyAbTestAccountIcon2,
        TryAndBuyAbTestActivatePopup1,
        TryAndBuyAbTestActivatePopup2
    }
}
