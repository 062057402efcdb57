/*
 * Sets this object's TextMesh text to its parent's name once, in Awake.
 */
using System;
using UnityEngine;

[Serializable]
public class changeText : MonoBehaviour
{
	public virtual void Awake()
	{
		GetComponent<TextMesh>().text = transform.parent.name;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
}
