/*
 * Reads one saved user value, found under the serialized key, and writes it into the UILabel on
 * the same GameObject in the chosen format. Nothing here runs on its own, so other code must call
 * Init to refresh the label. When the key has no stored value, each format falls back to a
 * zero-like text.
 */
using UnityEngine;
using Valbezo;

public class StatsFormater : MonoBehaviour
{
    [SerializeField]
    string _saveEntry;
    /// <summary>
    /// E_PLUSONE shows the stored integer plus one: a stored 4 shows "5", and a missing key shows
    /// "1". E_TIME reads a float as seconds.
    /// </summary>
    private enum EFormat
    {
        E_MONEY,
        E_INT,
        E_TIME,
        E_TEXT,
        E_PLUSONE
    }

    [SerializeField]
    EFormat _format = EFormat.E_TEXT;

    public void Init()
    {
        int localInt = 0;
        string localString = string.Empty;
        float localFloat = 0;
        switch (_format)
        {
            case EFormat.E_MONEY:
                localInt = 0;
                if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, _saveEntry, out localInt))
                    GetComponent<UILabel>().text = localInt + "$";
                else
                    GetComponent<UILabel>().text = "0$";
                break;

            case EFormat.E_INT:
                localInt = 0;
                if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, _saveEntry, out localInt))
                    GetComponent<UILabel>().text = localInt.ToString();
                else
                    GetComponent<UILabel>().text = "0";
                break;

            case EFormat.E_PLUSONE:
                localInt = 0;
                if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, _saveEntry, out localInt))
                    GetComponent<UILabel>().text = (localInt + 1).ToString();
                else
                    GetComponent<UILabel>().text = "1";
                break;

            case EFormat.E_TEXT:
                localString = string.Empty;
                if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, _saveEntry, out localString))
                    GetComponent<UILabel>().text = localString;
                else
                    GetComponent<UILabel>().text = string.Empty;
                break;

            case EFormat.E_TIME:
                localFloat = 0;
                // Minutes and whole seconds are split: 125.7 gives Floor(2.095) = 2 and
                // Floor(125.7) % 60 = 5, which shows as "02:05".
                if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, _saveEntry, out localFloat))
                    GetComponent<UILabel>().text = string.Format("{0:00}:{1:00}", Mathf.Floor(localFloat / 60), Mathf.Floor(localFloat) % 60);
                else
                    GetComponent<UILabel>().text = "0:00";
                break;
        }
    }
}
