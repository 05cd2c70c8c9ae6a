/*
 * Base for menu rows; subclasses override make to build and return the row's GameObject.
 */
using System;
using UnityEngine;

public class Item
{
	public float state;

	public void assert(bool ok)
	{
		if (!ok)
		{
			throw new Exception("assertion error");
		}
	}

	public virtual GameObject make(Menu menu, Vector3 pos)
	{
		return null;
	}
}
