/*
 * Each enable fades the object out over one second, and disabling restores the sprite's full
 * alpha.
 */
using UnityEngine;

public class SpriteCantOpen : MonoBehaviour
{
	public UISprite sprte;

	private void OnEnable()
	{

        TweenAlpha.Begin(gameObject, 1, 0);
		
	}
	
	void OnDisable()
	{
		sprte.color = new Color (
			sprte.color.r,
			sprte.color.g,
			sprte.color.b, 1);
	}
}
