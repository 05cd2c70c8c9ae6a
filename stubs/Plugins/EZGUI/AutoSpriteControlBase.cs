// Stand-in for the EZGUI widget kit's AutoSpriteControlBase: base of the controls, with their value-changed delegates and the method they invoke.
using System;
using System.Reflection;
using UnityEngine;

public abstract class AutoSpriteControlBase : MonoBehaviour, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	protected EZValueChangedDelegate changeDelegate;

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public virtual void OnInput(POINTER_INFO ptr)
	{
	}

	protected void ValueChanged()
	{
		if (changeDelegate != null)
			changeDelegate(this);
	}

	// Calls methodToInvoke (any access, no arguments) on scriptWithMethodToInvoke, as a click does.
	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return;
		for (Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(scriptWithMethodToInvoke, null);
				return;
			}
		}
		Debug.LogError("UIButton: no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
	}
}
