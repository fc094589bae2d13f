/*
 * Holds a skull cost label and totem sprites, and deactivates its own GameObject the first time
 * Update runs.
 */
using UnityEngine;

public class HUDTotemController : MonoBehaviour
{
    public UILabel _skullsCost;
    public UISprite _imgTotem;
    public UISprite _backgroundTotem;

    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        gameObject.transform.gameObject.SetActive(false);
    }
}
