using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app store: it opens the store once per run and buys the premium roulette spin. Only a
/// paid purchase pays the spin out; a failed or cancelled one leaves the wheel as it is.
/// </summary>
public class ShopScript : MonoBehaviour
{
    const string OfferId = "special_offer";
    const string PremiumSpinId = "premium_spin";

    static IStoreController store;
    static readonly StoreListener listener = new StoreListener();

    void Awake()
    {
        if (store == null)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(OfferId, ProductType.Consumable);
            builder.AddProduct(PremiumSpinId, ProductType.Consumable);
            UnityPurchasing.Initialize(listener, builder);
        }
    }

    /// <summary>
    /// The offer's price as the store shows it in the player's currency; empty until the store has
    /// answered.
    /// </summary>
    public static string GetPrecioOferta()
    {
        return store == null ? string.Empty : store.products.WithID(OfferId).metadata.localizedPriceString;
    }

    public void BuyRoulette()
    {
        if (store == null)
        {
            Debug.Log("The store is not open yet");
            return;
        }
        store.InitiatePurchase(PremiumSpinId);
    }

    class StoreListener : IStoreListener
    {
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            store = controller;
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (e.purchasedProduct.definition.id == PremiumSpinId && RouletteScript.Instance != null)
            {
                RouletteScript.Instance.PremiumPurchaseDone();
            }
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        }
    }
}
