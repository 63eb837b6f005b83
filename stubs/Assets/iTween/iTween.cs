// Stand-in for the iTween animation asset: MoveTo/ScaleTo/RotateTo add an iTween component to the
// target that, after `delay`, takes it to the given values over `time` seconds on the frame loop,
// then removes itself and sends `oncomplete` to `oncompletetarget` (the target when unset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInBack, easeOutBack, easeOutBounce }

	private enum Kind { Move, Scale, Rotate }

	// The tweens started on each object, so that a new tween of one kind replaces the running one.
	private static readonly ConditionalWeakTable<GameObject, List<iTween>> running =
		new ConditionalWeakTable<GameObject, List<iTween>>();

	private Kind kind;
	private Hashtable args;
	private float time = 1f;
	private float delay;
	private float elapsed;
	private bool isLocal;
	private bool started;
	private bool done;
	private EaseType easeType = EaseType.linear;
	private Vector3 from;
	private Vector3 to;

	/// <summary>Pairs of key and value, as a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Moves to "position" and/or "x", "y", "z" (local with "islocal" true, else world).</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

	/// <summary>Scales (locally) to "scale" and/or "x", "y", "z".</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

	/// <summary>Rotates to the Euler angles "rotation" and/or "x", "y", "z", the short way round.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }

	private static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		List<iTween> list = running.GetOrCreateValue(target);
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i] == null || list[i].done) { list.RemoveAt(i); continue; }
			if (list[i].kind != kind) continue;
			list[i].done = true;
			Destroy(list[i]);
			list.RemoveAt(i);
		}

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("islocal")) tween.isLocal = (bool)args["islocal"];
		if (args.Contains("easetype")) tween.easeType = (EaseType)args["easetype"];
		list.Add(tween);
	}

	private Vector3 Current
	{
		get
		{
			switch (kind)
			{
			case Kind.Move: return isLocal ? transform.localPosition : transform.position;
			case Kind.Scale: return transform.localScale;
			default: return isLocal ? transform.localEulerAngles : transform.eulerAngles;
			}
		}
		set
		{
			switch (kind)
			{
			case Kind.Move: if (isLocal) transform.localPosition = value; else transform.position = value; break;
			case Kind.Scale: transform.localScale = value; break;
			default: if (isLocal) transform.localEulerAngles = value; else transform.eulerAngles = value; break;
			}
		}
	}

	/// <summary>Takes the start values when the delay has passed.</summary>
	private void Begin()
	{
		started = true;
		from = Current;
		string whole = kind == Kind.Move ? "position" : (kind == Kind.Scale ? "scale" : "rotation");
		to = args.Contains(whole) ? (Vector3)args[whole] : from;
		if (args.Contains("x")) to.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) to.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) to.z = Convert.ToSingle(args["z"]);
		if (kind == Kind.Rotate)
		{
			to = new Vector3(from.x + Turn(from.x, to.x), from.y + Turn(from.y, to.y), from.z + Turn(from.z, to.z));
		}
	}

	// The shortest turn from angle a to angle b, in -180..180.
	private static float Turn(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	private void Update()
	{
		if (done) return;
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return;
		}
		if (!started) Begin();

		elapsed += Time.deltaTime;
		float t = time > 0f && elapsed < time ? elapsed / time : 1f;
		float e = Ease(easeType, t);
		Current = new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e);
		if (t < 1f) return;

		done = true;
		Destroy(this);
		if (args.Contains("oncomplete"))
		{
			GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			object param = args.Contains("oncompleteparams") ? args["oncompleteparams"] : null;
			if (receiver != null)
				receiver.SendMessage((string)args["oncomplete"], param, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
		case EaseType.easeInBack:
			return t * t * ((s + 1f) * t - s);
		case EaseType.easeOutBack:
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		case EaseType.easeOutBounce:
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		default:
			return t;
		}
	}
}
