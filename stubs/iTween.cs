// Stands in for iTween (Bob Berkebile's tween library): a tween is an iTween component added to
// the target GameObject that moves, scales, rotates, punches or shakes its transform over
// engine time (Time.deltaTime), with the ease types the scripts name. Only the calls the
// scripts make: MoveTo, ScaleTo, RotateTo, RotateBy, PunchScale, PunchPosition, PunchRotation,
// ShakePosition, Stop and Hash, with the keys x, y, z, position, islocal, time and easetype
// (any case; numbers as int, double or float; the ease as the enum or its name).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// easeOutExpo is iTween's ease when a call names none
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInQuart, easeOutSine, easeInOutSine, easeOutExpo, easeOutCirc, easeOutBounce, easeInBack, easeOutBack, easeOutElastic }

	string method; // "moveto", "punchscale", ...: what Stop(go, type) matches and what replaces a running tween
	Hashtable args;
	int state; // 0 waiting for Start, 1 running, 2 stopped
	float time, elapsed;
	EaseType ease;
	bool local;
	Vector3 from, to, applied;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "moveto", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scaleto", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotateto", args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotateby", args); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, "punchscale", args); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, "punchposition", args); }
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, "punchrotation", args); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shakeposition", args); }

	public static void Stop(GameObject target) { Stop(target, ""); }

	// type is a prefix of the tween's kind: "MoveTo", "move", "punch" ...
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			if (tween.method.StartsWith(type.ToLower()))
				tween.Kill();
	}

	static void Launch(GameObject target, string method, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.method = method;
		tween.args = new Hashtable();
		foreach (DictionaryEntry entry in args)
			tween.args[((string)entry.Key).ToLower()] = entry.Value;
	}

	float Arg(string key, float otherwise)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise;
	}

	// The start values are read when the tween starts, before its first frame.
	void Start()
	{
		if (state == 2)
			return;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.state == 1 && other.method == method)
				other.Kill();
		time = Arg("time", 1f);
		object easeArg = args["easetype"];
		ease = easeArg == null ? EaseType.easeOutExpo : easeArg is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)easeArg, true) : (EaseType)easeArg;
		local = args.Contains("islocal") && (bool)args["islocal"];
		to = new Vector3(Arg("x", 0), Arg("y", 0), Arg("z", 0));
		switch (method) {
		case "moveto":
			from = local ? transform.localPosition : transform.position;
			Vector3 goal = args.Contains("position") ? (Vector3)args["position"] : from;
			to = new Vector3(Arg("x", goal.x), Arg("y", goal.y), Arg("z", goal.z));
			break;
		case "scaleto":
			from = transform.localScale;
			to = new Vector3(Arg("x", from.x), Arg("y", from.y), Arg("z", from.z));
			break;
		case "rotateto":
			// each angle turns the short way round
			from = local ? transform.localEulerAngles : transform.eulerAngles;
			to = new Vector3(from.x + Turn(from.x, Arg("x", from.x)), from.y + Turn(from.y, Arg("y", from.y)), from.z + Turn(from.z, Arg("z", from.z)));
			break;
		case "rotateby":
			to = to * 360f; // RotateBy counts whole turns
			break;
		case "punchscale":
			from = transform.localScale;
			break;
		case "shakeposition":
			from = local ? transform.localPosition : transform.position;
			break;
		}
		state = 1;
	}

	void Update()
	{
		if (state != 1)
			return;
		elapsed += Time.deltaTime;
		float p = elapsed >= time ? 1 : elapsed / time;
		float e = p >= 1 ? 1 : Ease(ease, p);
		Vector3 now;
		switch (method) {
		case "moveto":
			if (local)
				transform.localPosition = Vector3.LerpUnclamped(from, to, e);
			else
				transform.position = Vector3.LerpUnclamped(from, to, e);
			break;
		case "scaleto":
			transform.localScale = Vector3.LerpUnclamped(from, to, e);
			break;
		case "rotateto":
			if (local)
				transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, e));
			else
				transform.rotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, e));
			break;
		case "rotateby":
			now = to * e;
			transform.Rotate(now - applied);
			applied = now;
			break;
		case "punchscale":
			transform.localScale = from + to * Punch(p);
			break;
		case "punchposition":
			now = to * Punch(p);
			transform.Translate(now - applied);
			applied = now;
			break;
		case "punchrotation":
			now = to * Punch(p);
			transform.Rotate(now - applied);
			applied = now;
			break;
		case "shakeposition":
			// a random offset within the amount, fading to none at the end
			now = from + new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * (1 - p);
			if (local)
				transform.localPosition = now;
			else
				transform.position = now;
			break;
		}
		if (p >= 1)
			Kill();
	}

	void Kill()
	{
		state = 2;
		Destroy(this);
	}

	// the signed shortest turn from one angle to another, in degrees
	static float Turn(float from, float to)
	{
		float d = (to - from) % 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	// a punch: a swing to the amount and back, dying out to rest at the end
	static float Punch(float p)
	{
		return p <= 0 || p >= 1 ? 0 : Mathf.Pow(2, -10 * p) * Mathf.Sin(p * 2 * Mathf.PI / 0.3f);
	}

	static float Ease(EaseType type, float t)
	{
		const float back = 1.70158f;
		switch (type) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2 - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
		case EaseType.easeInQuart: return t * t * t * t;
		case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
		case EaseType.easeInOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
		case EaseType.easeOutExpo: return 1 - Mathf.Pow(2, -10 * t);
		case EaseType.easeOutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
		case EaseType.easeInBack: return t * t * ((back + 1) * t - back);
		case EaseType.easeOutBack: t -= 1; return t * t * ((back + 1) * t + back) + 1;
		case EaseType.easeOutElastic: return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * 2 * Mathf.PI / 0.3f) + 1;
		case EaseType.easeOutBounce:
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		default: return t;
		}
	}
}
