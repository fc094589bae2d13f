/*
 * Test commands for the shop: each method takes an object array of arguments, calls one operation
 * on Shop or PrivateShopInternalFacade, and logs what it returned. Purchase outcomes are logged
 * separately whenever the facade raises PurchaseCompleted, which this component listens to from
 * Awake until OnDestroy.
 */
using Valbezo.Utils;
using UnityEngine;

public class DebugConsoleShop : UnityEngine.MonoBehaviour
{
    public void Awake()
    {
        Valbezo.PrivateShopInternalFacade.Instance.PurchaseCompleted += OnPurchaseCompleted;
    }

    public void OnDestroy()
    {
        // Unsubscribing matches the subscription made in Awake, so the facade singleton no longer
        // holds or calls this component after it is destroyed.
        Valbezo.PrivateShopInternalFacade.Instance.PurchaseCompleted -= OnPurchaseCompleted;
    }

    public void OnPurchaseCompleted( string sItemId, Valbezo.PrivateShopInternalFacade.EPurchaseResult eResult )
    {
        ValbezoDebug.Log( "[DebugConsoleShop] Item " + sItemId + " purchase has completed with result: " + eResult );
    }

    public void ShopInit( object[] args )
    {
        bool bResult = Valbezo.Shop.Instance.Init();
        ValbezoDebug.Log( "Shop.Init() returned: " + bResult );
    }

    public void ShopBuy( object[] args )
    {
        if(args.Length <= 0)
        {
            ValbezoDebug.LogError("Not enough args");
            return;
        }
        
        // A first argument that is not a string becomes null through as, and that null is passed
        // to BuyItem unchanged.
        string sItemId = args[0] as string;

        bool bResult = Valbezo.PrivateShopInternalFacade.Instance.BuyItem( sItemId );
        ValbezoDebug.Log( "Shop.BuyItem() returned: " + bResult );
    }

    public void FreeMoneyShop( object[] args )
    {
        if( args.Length <= 0 )
        {
            ValbezoDebug.LogError( "Not enough args" );
            return;
        }

        string          sMoney      = Valbezo.Shop.Instance.MoneyName;
        Valbezo.Shop      instance    = Valbezo.Shop.Instance;
        Valbezo.GameItem  kMoneyItem  = instance.GetGameItem( sMoney );
        // The amount must arrive as a boxed long; any other type leaves nMoney null, and Value
        // then throws. In an unchecked context the cast to int keeps only the low 32 bits, so
        // 4294967297 gives 1.
        long?           nMoney      = args[0] as long?;
        int             nGive       = (int)nMoney.Value;
        bool            bResult     = kMoneyItem.Give( nGive );

        ValbezoDebug.Log( "Shop.FreeMoney() returned: " + bResult + " for " + nMoney.Value );
    }

    public void ShopGetItemPrice( object[] args )
    {
        if( args.Length <= 0 )
        {
            ValbezoDebug.LogError( "Not enough args" );
            return;
        }

        string sItemId      = args[0] as string;
        string sItemPrice   = Valbezo.PrivateShopInternalFacade.Instance.GetItemPriceAsString( sItemId );

        ValbezoDebug.Log( "Shop.GetItemPriceAsString() returned: " + sItemPrice );
    }

    public void ShopIsEnabled( object[] args )
    {
        bool bEnabled = Valbezo.PrivateShopInternalFacade.Instance.Enabled;

        ValbezoDebug.Log( "Shop.IsEnabled() returned: " + bEnabled );
    }

    public void RestoreItems( object[] args )
    {
        Valbezo.PrivateShopInternalFacade.Instance.RestoreItems();
    }
}
