// Stand-in for the EZGUI widget kit's IUIObject and EZValueChangedDelegate: what every control offers.
using UnityEngine;

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
	GameObject gameObject { get; }
	void OnInput(POINTER_INFO ptr);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
}
