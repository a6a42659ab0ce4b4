/*
 * Destroys the whole GameObject as soon as this component is disabled.
 */
using System;
using UnityEngine;

public class AutoDestruct : MonoBehaviour
{
	public void OnDisable()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
