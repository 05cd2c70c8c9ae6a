// Stand-in for iTween's iTweenEvent: a named tween set up on an object (type and arguments), started by Play.
using System.Collections;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
	public enum TweenType { MoveTo, PunchScale, ValueTo }

	public string tweenName = "";
	public TweenType type;
	public Hashtable values = new Hashtable();

	public void Play()
	{
		iTween.Launch(gameObject, type.ToString().ToLowerInvariant(), values);
	}
}
