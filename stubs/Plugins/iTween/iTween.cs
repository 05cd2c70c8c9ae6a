// Stand-in for the iTween tweening plug-in: each tween is an iTween component on its target that moves its value over frames and sends its named callbacks.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo }

	string kind;
	Hashtable args;
	EaseType ease;
	float time, delay, elapsed;
	bool isLocal, started, stopped;
	Vector3 from, to;

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2)
			h[pairs[i]] = pairs[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "moveto", args);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, "punchscale", Hash("amount", amount, "time", time));
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, "valueto", args);
	}

	public static void Stop()
	{
		foreach (iTween t in FindObjectsOfType(typeof(iTween)))
			t.Kill();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			t.Kill();
	}

	// Starts a tween of the given kind ("moveto", "punchscale", "valueto"); keys are read case-blind.
	internal static void Launch(GameObject target, string kind, Hashtable userArgs)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in userArgs)
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind)
				old.Kill();
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = a;
		t.time = a.Contains("time") ? Convert.ToSingle(a["time"]) : 1f;
		t.delay = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		t.isLocal = a.Contains("islocal") && (bool)a["islocal"];
		object easeArg = a["easetype"];
		t.ease = easeArg == null ? EaseType.easeOutExpo : easeArg is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)easeArg, true) : (EaseType)easeArg;
	}

	void Kill()
	{
		if (stopped)
			return;
		stopped = true;
		Destroy(this);
	}

	void Begin()
	{
		if (kind == "moveto")
		{
			from = isLocal ? transform.localPosition : transform.position;
			to = args.Contains("position") ? (Vector3)args["position"] : from;
			if (args.Contains("x")) to.x = Convert.ToSingle(args["x"]);
			if (args.Contains("y")) to.y = Convert.ToSingle(args["y"]);
			if (args.Contains("z")) to.z = Convert.ToSingle(args["z"]);
		}
		else if (kind == "punchscale")
		{
			from = transform.localScale;
			to = (Vector3)args["amount"];
		}
		else
		{
			from.x = Convert.ToSingle(args["from"]);
			to.x = Convert.ToSingle(args["to"]);
		}
	}

	/// <summary>
	/// Only valueto sends onupdate here and no tween sends onstart, whereas iTween sends both
	/// callbacks for every kind of tween.
	/// </summary>
	void Apply(float t)
	{
		float e = ease == EaseType.linear || t >= 1f ? t : 1f - (float)Math.Pow(2.0, -10f * t);
		if (kind == "moveto")
		{
			Vector3 p = from + (to - from) * e;
			if (isLocal)
				transform.localPosition = p;
			else
				transform.position = p;
		}
		else if (kind == "punchscale")
			transform.localScale = from + to * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
		else
			Callback("onupdate", from.x + (to.x - from.x) * e);
	}

	void Callback(string key, object value)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method))
			return;
		GameObject target = args[key + "target"] as GameObject;
		if (target == null)
			target = gameObject;
		if (value == null)
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (stopped)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		if (!started)
		{
			started = true;
			Begin();
		}
		float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(t);
		if (t >= 1f)
		{
			Kill();
			Callback("oncomplete", args["oncompleteparams"]);
		}
	}
}
