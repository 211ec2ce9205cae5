// Stands in for HOTween (Holoville's tween engine): HOTween.To tweens a property or field of
// any object, found by reflection from its name ("color" on tk2d sprites and text meshes,
// "alpha" on a uniSWF MovieClip, "volume" on an AudioSource), over engine time. The tweens are
// advanced once a frame by HOTween's own hidden component. Only what the scripts call: To with
// TweenParms (Prop, Ease) or with one property name and end value; Color and float values.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	// the one ease the scripts name, which is also HOTween's default
	public enum EaseType { EaseOutQuad }

	public static class HOTween
	{
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms);
			HOTweenComponent.Add(tweener);
			return tweener;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}
	}

	public class TweenParms
	{
		internal readonly List<PlugValue> props = new List<PlugValue>();
		internal EaseType ease = EaseType.EaseOutQuad;

		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			props.Add(new PlugValue(p_propName, p_endVal, p_isRelative));
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			ease = p_easeType;
			return this;
		}
	}

	public class Tweener
	{
		readonly object target;
		readonly float duration;
		readonly TweenParms parms;
		float elapsed;
		bool started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		// One frame; true once the tween is over. A tween whose target was destroyed ends.
		internal bool Step(float deltaTime)
		{
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
				return true;
			if (!started) {
				// the start values are read on the tween's first update
				foreach (PlugValue prop in parms.props)
					prop.Startup(target);
				started = true;
			}
			elapsed += deltaTime;
			float t = elapsed >= duration ? 1 : elapsed / duration;
			t = t * (2 - t); // EaseOutQuad
			foreach (PlugValue prop in parms.props)
				prop.Apply(target, t);
			return elapsed >= duration;
		}
	}
}

namespace Holoville.HOTween.Core
{
	// HOTween's hidden object that advances every tween once a frame; made again when the world
	// it lived in is gone.
	public class HOTweenComponent : MonoBehaviour
	{
		static HOTweenComponent instance;
		readonly List<Tweener> tweens = new List<Tweener>();

		internal static void Add(Tweener tweener)
		{
			if (instance == null) {
				GameObject go = new GameObject("HOTween");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<HOTweenComponent>();
			}
			instance.tweens.Add(tweener);
		}

		void Update()
		{
			foreach (Tweener tweener in tweens.ToArray())
				if (tweener.Step(Time.deltaTime))
					tweens.Remove(tweener);
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	// One tweened property or field and its values: a Color or a float.
	public class PlugValue
	{
		readonly string name;
		object end;
		readonly bool relative;
		object start;

		internal PlugValue(string name, object end, bool relative)
		{
			this.name = name;
			this.end = end;
			this.relative = relative;
		}

		internal void Startup(object target)
		{
			start = Get(target);
			if (!(start is Color))
				end = Convert.ToSingle(end);
			if (relative)
				end = start is Color ? (object)((Color)start + (Color)end) : (float)start + (float)end;
		}

		internal void Apply(object target, float t)
		{
			if (start is Color)
				Set(target, Color.Lerp((Color)start, (Color)end, t));
			else
				Set(target, Mathf.Lerp((float)start, (float)end, t));
		}

		object Get(object target)
		{
			PropertyInfo property = target.GetType().GetProperty(name);
			return property != null ? property.GetValue(target, null) : target.GetType().GetField(name).GetValue(target);
		}

		void Set(object target, object value)
		{
			PropertyInfo property = target.GetType().GetProperty(name);
			if (property != null)
				property.SetValue(target, value, null);
			else
				target.GetType().GetField(name).SetValue(target, value);
		}
	}
}
