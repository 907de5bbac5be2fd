// Stand-in for the iTween tweening plug-in: a tween moves the object over the frames of its time, linearly.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each tween is an iTween component on the object: after its delay it goes from the value at that
/// moment to the end value over its time (1 second when none is given) as frames pass, linearly (ease
/// and loop settings are read past), then removes itself. MoveFrom starts at the given point and ends
/// where the object was; ShakePosition, which ends where the object already is, changes nothing.
/// Stop removes the object's tweens.
/// </summary>
public class iTween : MonoBehaviour
{
	float mTime, mDelay, mElapsed, mDone = -1f;
	Action mBegin;
	Action<float, float> mStep;   // (fraction before, fraction now) of the whole tween

	void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed < mDelay) return;
		if (mDone < 0f)
		{
			mDone = 0f;
			if (mBegin != null) mBegin();
		}
		float now = mTime <= 0f ? 1f : Mathf.Clamp01((mElapsed - mDelay) / mTime);
		mStep(mDone, now);
		mDone = now;
		if (now >= 1f) Destroy(this);
	}

	/// <summary>Adds the tween to the object; begin reads the start values when the delay is over.</summary>
	static void Run(GameObject target, float time, float delay, Action begin, Action<float, float> step)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.mTime = time;
		tween.mDelay = delay;
		tween.mBegin = begin;
		tween.mStep = step;
	}

	static float TimeOf(Hashtable a) { return a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f; }

	static float DelayOf(Hashtable a) { return a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f; }

	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	public enum LoopType { none, loop, pingPong }

	/// <summary>A Hashtable of name/value pairs: Hash("x", 2, "time", 1f).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		if (args == null) return table;
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, position, time, 0f);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time, float delay)
	{
		if (target == null) return;
		Transform t = target.transform;
		Vector3 start = Vector3.zero;
		Run(target, time, delay, () => start = t.position, (before, now) => t.position = Vector3.Lerp(start, position, now));
	}

	/// <summary>Reads "position" (a Vector3 or a Transform) or "x"/"y"/"z", and "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = Clean(args);
		bool local = GetBool(a, "islocal");
		Transform t = target.transform;
		Vector3 end = local ? t.localPosition : t.position;
		object position = a["position"];
		if (position is Transform) end = local ? ((Transform)position).localPosition : ((Transform)position).position;
		else if (position is Vector3) end = (Vector3)position;
		else if (position is Vector2) end = (Vector2)position;
		end = ReadXYZ(a, end);
		Vector3 start = Vector3.zero;
		Run(target, TimeOf(a), DelayOf(a), () => start = local ? t.localPosition : t.position, (before, now) =>
		{
			if (local) t.localPosition = Vector3.Lerp(start, end, now);
			else t.position = Vector3.Lerp(start, end, now);
		});
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		MoveFrom(target, position, time, 0f);
	}

	/// <summary>The object tweens from the given point back to where it is: it ends where it started.</summary>
	public static void MoveFrom(GameObject target, Vector3 position, float time, float delay)
	{
		if (target == null) return;
		Transform t = target.transform;
		Vector3 end = Vector3.zero;
		Run(target, time, delay, () => end = t.position, (before, now) => t.position = Vector3.Lerp(position, end, now));
	}

	/// <summary>Moves by "amount" or "x"/"y"/"z" along the object's own axes.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = Clean(args);
		Vector3 amount = a["amount"] is Vector3 ? (Vector3)a["amount"] : Vector3.zero;
		amount = ReadXYZ(a, amount);
		Transform t = target.transform;
		Run(target, TimeOf(a), DelayOf(a), null, (before, now) => t.Translate(amount * (now - before)));
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		if (target == null) return;
		Transform t = target.transform;
		Vector3 start = Vector3.zero;
		Run(target, time, 0f, () => start = t.localScale, (before, now) => t.localScale = Vector3.Lerp(start, scale, now));
	}

	/// <summary>Reads "scale" (a Vector3 or a Transform) or "x"/"y"/"z".</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = Clean(args);
		Transform t = target.transform;
		Vector3 end = t.localScale;
		object scale = a["scale"];
		if (scale is Transform) end = ((Transform)scale).localScale;
		else if (scale is Vector3) end = (Vector3)scale;
		end = ReadXYZ(a, end);
		Vector3 start = Vector3.zero;
		Run(target, TimeOf(a), DelayOf(a), () => start = t.localScale, (before, now) => t.localScale = Vector3.Lerp(start, end, now));
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time)
	{
		if (target == null) return;
		Transform t = target.transform;
		Vector3 start = Vector3.zero;
		Run(target, time, 0f, () => start = t.eulerAngles, (before, now) => t.eulerAngles = Vector3.Lerp(start, rotation, now));
	}

	/// <summary>Turns by "amount" or "x"/"y"/"z", counted in whole turns (1 = 360 degrees), about the object's own axes.</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = Clean(args);
		Vector3 amount = a["amount"] is Vector3 ? (Vector3)a["amount"] : Vector3.zero;
		amount = ReadXYZ(a, amount);
		Transform t = target.transform;
		Run(target, TimeOf(a), DelayOf(a), null, (before, now) => t.Rotate(amount * 360f * (now - before)));
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		// A shake ends where it started.
	}

	/// <summary>Fades the alpha of the sprite renderers and renderer materials on the object and its children.</summary>
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		if (target == null) return;
		Renderer[] renderers = null;
		float[] start = null;
		Run(target, time, 0f, () =>
		{
			renderers = target.GetComponentsInChildren<Renderer>(true);
			start = new float[renderers.Length];
			for (int i = 0; i < renderers.Length; i++) start[i] = Alpha(renderers[i], -1f);
		}, (before, now) =>
		{
			for (int i = 0; i < renderers.Length; i++)
				if (renderers[i] != null) Alpha(renderers[i], Mathf.Lerp(start[i], alpha, now));
		});
	}

	/// <summary>Sets the renderer's alpha (when not negative) and returns it.</summary>
	static float Alpha(Renderer renderer, float alpha)
	{
		SpriteRenderer sprite = renderer as SpriteRenderer;
		if (sprite != null)
		{
			Color c = sprite.color;
			if (alpha >= 0f) { c.a = alpha; sprite.color = c; }
			return c.a;
		}
		if (renderer.sharedMaterial == null) return alpha;
		Color m = renderer.material.color;
		if (alpha >= 0f) { m.a = alpha; renderer.material.color = m; }
		return m.a;
	}

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>()) Destroy(tween);
	}

	/// <summary>The same table with lower-case names, as iTween reads them ("easeType" is "easetype").</summary>
	static Hashtable Clean(Hashtable args)
	{
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
			clean[entry.Key is string ? ((string)entry.Key).ToLowerInvariant() : entry.Key] = entry.Value;
		return clean;
	}

	static Vector3 ReadXYZ(Hashtable a, Vector3 v)
	{
		if (a.ContainsKey("x")) v.x = Convert.ToSingle(a["x"]);
		if (a.ContainsKey("y")) v.y = Convert.ToSingle(a["y"]);
		if (a.ContainsKey("z")) v.z = Convert.ToSingle(a["z"]);
		return v;
	}

	static bool GetBool(Hashtable a, string name)
	{
		object value = a[name];
		return value != null && Convert.ToBoolean(value);
	}
}
