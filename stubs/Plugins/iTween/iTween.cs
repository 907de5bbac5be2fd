// Stand-in for the iTween tweening plug-in: every tween jumps straight to its end value when it is called.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens without the in-between frames: MoveTo, ScaleTo, RotateTo, MoveBy, RotateBy and FadeTo put
/// the object at the end value at once (delay, ease and loop settings are read past), and MoveFrom
/// and ShakePosition, which end where the object already is, change nothing. Nothing runs later,
/// so there is nothing to stop.
/// </summary>
public class iTween : MonoBehaviour
{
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
		if (target == null) return;
		target.transform.position = position;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time, float delay)
	{
		MoveTo(target, position, time);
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
		if (local) t.localPosition = end;
		else t.position = end;
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		// The object tweens from the given point back to where it is: it ends where it started.
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time, float delay)
	{
		MoveFrom(target, position, time);
	}

	/// <summary>Moves by "amount" or "x"/"y"/"z" along the object's own axes.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = Clean(args);
		Vector3 amount = a["amount"] is Vector3 ? (Vector3)a["amount"] : Vector3.zero;
		amount = ReadXYZ(a, amount);
		target.transform.Translate(amount);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		if (target == null) return;
		target.transform.localScale = scale;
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
		t.localScale = end;
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time)
	{
		if (target == null) return;
		target.transform.eulerAngles = rotation;
	}

	/// <summary>Turns by "amount" or "x"/"y"/"z", counted in whole turns (1 = 360 degrees), about the object's own axes.</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = Clean(args);
		Vector3 amount = a["amount"] is Vector3 ? (Vector3)a["amount"] : Vector3.zero;
		amount = ReadXYZ(a, amount);
		target.transform.Rotate(amount * 360f);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		// A shake ends where it started.
	}

	/// <summary>Sets the alpha of the sprite renderers and renderer materials on the object and its children.</summary>
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		if (target == null) return;
		foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
		{
			SpriteRenderer sprite = renderer as SpriteRenderer;
			if (sprite != null)
			{
				Color c = sprite.color;
				c.a = alpha;
				sprite.color = c;
			}
			else if (renderer.sharedMaterial != null)
			{
				Color c = renderer.material.color;
				c.a = alpha;
				renderer.material.color = c;
			}
		}
	}

	public static void Stop(GameObject target)
	{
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
