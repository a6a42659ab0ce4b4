using UnityEngine;

public class AnyKeyHide : MonoBehaviour
{
    public UILabel name;
    public void Show(string id,Vector3 p)
    {
        name.text = id;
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
