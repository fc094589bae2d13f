/*
 * Fills one real-money coin pack entry from the shop's in-app data. Init looks the entry up by
 * name, shows an optional bonus amount taken from its FreeMoney tag, then sets the pack title and
 * the store price. When the tag is missing or not numeric, the bonus labels are hidden and the
 * amount label is moved to y = 0.
 */
using UnityEngine;

public class DollarPurchaseItem : MonoBehaviour {
    [SerializeField] private UILabel    _freeLabel;
    [SerializeField] private UILabel    _freeAmountLabel;
    [SerializeField] private UILabel    _amountLabel;
    [SerializeField] private UILabel    _realMoneyPrice;

    private string _inAppName       = string.Empty;

    public void Init(string inAppName) {
        _inAppName = inAppName;
        
        if(_inAppName == null || _inAppName == string.Empty) {
            Debug.LogError("[DollarPurchaseItem] No entry name : " + _inAppName);
            return;
        }

        Valbezo.ShopEntry inApp = Valbezo.Shop.Instance.GetShopInApp(_inAppName);

        if (inApp != null) {
            // A count other than one is only logged; the code below always reads item 0.
            if (inApp.ItemCount != 1) {
                Debug.LogError("[DollarPurchaseItem] Bad configuration! A dollar pack has seral items... defaulting to the first one.");
            }

            // Stays 0 unless the tag parses as an int, so only a numeric bonus changes the amount
            // computed below.
            int amountFree = 0;
            if (inApp.HasTag("FreeMoney")) {
                string amountFreeStr = inApp.GetTagValue("FreeMoney");

                if (int.TryParse(amountFreeStr, out amountFree)) {
                    _freeAmountLabel.text = inApp.GetTagValue("FreeMoney");
                    _freeAmountLabel.gameObject.SetActive(true);
                } else {
                    amountFree = 0;
                    DesactivateFreeMoney();
                }                
            } else {
                DesactivateFreeMoney();
            }

            // The title shows the base amount without the bonus: a first item quantity of 1200
            // with FreeMoney 200 puts 1000 into the @Number@ placeholder.
            _amountLabel.text = ValbezoLocManager.GetLocalisation("CoinsMenu_Pack_Title").Replace("@Number@", (inApp.GetItemAt(0).Quantity - amountFree).ToString());

            if(_realMoneyPrice != null) {
                _realMoneyPrice.text = inApp.DisplayedPrice;
            }
        }
        else {
            Debug.LogError("[DollarPurchaseItem] Unable to find the shop in-app " + _inAppName);
        }
    }

    private void DesactivateFreeMoney() {
        _freeAmountLabel.gameObject.SetActive(false);
        
        if(_freeLabel != null) {
            _freeLabel.gameObject.SetActive(false);
        }
        
        if (_amountLabel != null){ 
            // Only the local y is set to 0; x and z keep their current values.
            _amountLabel.transform.localPosition = new Vector3(_amountLabel.transform.localPosition.x, 0.0f, _amountLabel.transform.localPosition.z);
        }
    }
}
