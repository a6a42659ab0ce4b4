/*
 * Pairs two GameObject references. Because this is a struct, assigning it copies both references.
 */
using UnityEngine;


public struct AudioObject
{
	public GameObject clipObject;
	public GameObject owner;
}
