using System;
using UnityEngine;

[Serializable]
public class changeText : MonoBehaviour
{
	public changeText() : base()
	{        
	}

	public virtual void Awake()
	{
		UnityEngine.TextMesh component = (UnityEngine.TextMesh)this.GetComponent(typeof(UnityEngine.TextMesh));
		component.text = this.transform.parent.name;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
