/*
 * Button handlers for the consent prompt: the legal buttons open links from the TermsCOPPA
 * singleton, and the age buttons report true for older than 13 or false for younger through
 * OnCriteriaMetResult, which TermsCOPPADefault.ShowTerms sets.
 */
using System;
using UnityEngine;
using Valbezo;

public class COPPADefaultManager : MonoBehaviour
{
    public Action<bool> OnCriteriaMetResult;

    #region Legal buttons callback    

    void OnPrivacyPolicyClick()
    {
        Application.OpenURL(TermsCOPPA.Instance.GetUrlForPrivacyPolicy());
    }

    void OnTosClick()
    {
        Application.OpenURL(TermsCOPPA.Instance.GetUrlTOS());
    }
    #endregion

    #region Age Criteria buttons callback
    void OnOlderThan13Click()
    {
        if (OnCriteriaMetResult != null)
        {
            OnCriteriaMetResult(true);
        }

    }

    void OnYoungerThan13Click()
    {
        if (OnCriteriaMetResult != null)
        {
            OnCriteriaMetResult(false);
        }
    }
    #endregion
}
