/*
 * Sets a label's text, moves it to a world position and shows it, then hides it on any frame when
 * a key or mouse button is held.
 */
using UnityEngine;

public class AnyKeyHide : MonoBehaviour
{
    public UILabel name;
    public void Show(string text,Vector3 p)
    {
        name.text = text;
        this.transform.position = p;
        this.gameObject.SetActive(true);
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
    public void Update()
    {
        if (Input.anyKey)
        {
            Hide();
        }
    }
}
