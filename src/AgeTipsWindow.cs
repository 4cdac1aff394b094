using UnityEngine;

/// <summary>
/// The age rating tips window of the start menu, opened by its button; it is closed by its own
/// button and whenever the game switches screens.
/// </summary>
public class AgeTipsWindow : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (this != null && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
