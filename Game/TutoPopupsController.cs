/*
 * Steps through a fixed list of tutorial popups by index, asking NotificationsManager to show each
 * under the child AnchorCenter with button arguments for TutoPopup. After every ShowPopup,
 * _currentIndex points one past the popup just shown.
 */
using UnityEngine;

public class TutoPopupsController : MonoBehaviour
{
    public GameObject[] _tutoPopups;
    private AbstractValbezoPopup _currentPopup;

    private int _currentIndex;
    private System.Action _backAction;

    [SerializeField]
    private string _name;

    public string Name
    {
        get { return _name; }
    }

    public void ShowPopup()
    {
        _currentPopup = _tutoPopups[_currentIndex].GetComponent<TutoPopup>();
        // Every popup but the last gets Next, plus Back unless it is the first; the last gets OK
        // and LastPopup, with an empty back entry when it is also the first.
        if (_tutoPopups.Length > _currentIndex + 1)
        {
            object[] listButton;
            if (_currentIndex == 0)
            {
                listButton = new object[] { "Button_Next" };
            }
            else
            {
                listButton = new object[] { "Button_Next", "Button_Back" };
            }
            NotificationsManager.AskForPopup(
                _currentPopup, 
                GetComponentInChildren<AnchorCenter>().transform,
                listButton
                );
            _currentIndex++;
        }
        else
        {
            object[] listButton;
            if (_currentIndex == 0)
            {
                listButton = new object[] { "Button_OK", "", "LastPopup" };
            }
            else
            {
                listButton = new object[] { "Button_OK", "Button_Back", "LastPopup" };
            }
            NotificationsManager.AskForPopup(
                _currentPopup,
                GetComponentInChildren<AnchorCenter>().transform,
                listButton);
            _currentIndex++;
        }
    }

    public void OnClickNextButton()
    {
        if (_tutoPopups.Length > _currentIndex)
        {
            ShowPopup();
        }
    }

    public void OnClickBackButton()
    {
        // Minus 2 because the index is one past the shown popup. Example: showing popup 1 leaves
        // index 2; Back shows popup 0 and leaves 1.
        _currentIndex -= 2;
        ShowPopup();
    }
}
