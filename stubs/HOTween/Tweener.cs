// Stand-in for HOTween's Tweener (Holoville.HOTween), written for this project's callers: one tween
// moving its target's fields or properties over time with its easing, loops and OnComplete.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		internal readonly object target;
		internal readonly UpdateType updateType;
		internal bool paused;
		internal bool killed;

		readonly float duration;
		readonly TweenParms parms;
		readonly List<PropTween> props = new List<PropTween>();
		float elapsed;
		bool started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = Mathf.Max(0f, duration);
			this.parms = parms;
			updateType = parms.updateType;
			foreach (var entry in parms.props)
			{
				var prop = PropTween.Find(target, entry);
				if (prop != null)
				{
					props.Add(prop);
				}
			}
		}

		internal void Advance(float deltaTime)
		{
			var unityTarget = target as UnityEngine.Object;
			if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
			{
				// The target was destroyed: the tween stops.
				killed = true;
				return;
			}
			elapsed += deltaTime;
			if (elapsed < parms.delay)
			{
				return;
			}
			if (!started)
			{
				started = true;
				foreach (var prop in props)
				{
					prop.Begin(target);
				}
			}
			float time = elapsed - parms.delay;
			int loops = parms.loops == 0 ? 1 : parms.loops;
			if (loops > 0 && (duration <= 0f || time >= duration * loops))
			{
				bool backwards = parms.loopType == LoopType.Yoyo && loops % 2 == 0;
				Apply(backwards ? 0f : 1f);
				killed = true;
				Complete();
				return;
			}
			int loop = (int)(time / duration);
			float fraction = (time - loop * duration) / duration;
			if (parms.loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				fraction = 1f - fraction;
			}
			Apply(fraction);
		}

		void Apply(float fraction)
		{
			foreach (var prop in props)
			{
				prop.Set(target, fraction, parms.easeType);
			}
		}

		void Complete()
		{
			try
			{
				if (parms.onComplete != null)
				{
					parms.onComplete();
				}
				if (parms.messageTarget != null)
				{
					parms.messageTarget.SendMessage(parms.messageMethod, parms.messageValue);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>One named field or property of a tween's target, from its start value to its end value.</summary>
	class PropTween
	{
		FieldInfo field;
		PropertyInfo property;
		Type type;
		TweenParms.PropEntry entry;
		object start;
		object end;

		internal static PropTween Find(object target, TweenParms.PropEntry entry)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			var prop = new PropTween { entry = entry };
			prop.property = target.GetType().GetProperty(entry.name, flags);
			if (prop.property != null && prop.property.CanRead && prop.property.CanWrite)
			{
				prop.type = prop.property.PropertyType;
			}
			else
			{
				prop.property = null;
				prop.field = target.GetType().GetField(entry.name, flags);
				if (prop.field == null)
				{
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property named " + entry.name);
					return null;
				}
				prop.type = prop.field.FieldType;
			}
			bool isPath = entry.value is PlugVector3Path;
			if (isPath ? prop.type != typeof(Vector3) : !IsTweenable(prop.type))
			{
				Debug.LogWarning("HOTween: can't tween " + target.GetType().Name + "." + entry.name + " of type " + prop.type.Name);
				return null;
			}
			return prop;
		}

		static bool IsTweenable(Type type)
		{
			// Only these five types are tweened. HOTween also tweens Quaternion, Rect and string
			// values through its plugins, but those are refused here with a warning.
			return type == typeof(float) || type == typeof(int) || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color);
		}

		object Get(object target)
		{
			return property != null ? property.GetValue(target) : field.GetValue(target);
		}

		/// <summary>Reads the start value when the tween begins (after its delay).</summary>
		internal void Begin(object target)
		{
			start = Get(target);
			var path = entry.value as PlugVector3Path;
			if (path != null)
			{
				path.Begin((Vector3)start);
				return;
			}
			var value = Convert(entry.value);
			end = entry.relative ? Add(start, value) : value;
		}

		internal void Set(object target, float fraction, EaseType easeType)
		{
			object value;
			var path = entry.value as PlugVector3Path;
			if (path != null)
			{
				value = path.PointAt(Easing.Evaluate(path.easeType, fraction));
			}
			else
			{
				value = Lerp(start, end, Easing.Evaluate(easeType, fraction));
			}
			if (property != null)
			{
				property.SetValue(target, value);
			}
			else
			{
				field.SetValue(target, value);
			}
		}

		object Convert(object value)
		{
			if (type == typeof(float))
			{
				return System.Convert.ToSingle(value);
			}
			if (type == typeof(int))
			{
				return System.Convert.ToInt32(value);
			}
			if (type == typeof(Vector2) && value is Vector3)
			{
				return (Vector2)(Vector3)value;
			}
			if (type == typeof(Vector3) && value is Vector2)
			{
				return (Vector3)(Vector2)value;
			}
			return value;
		}

		object Add(object a, object b)
		{
			if (type == typeof(float)) return (float)a + (float)b;
			if (type == typeof(int)) return (int)a + (int)b;
			if (type == typeof(Vector2)) return (Vector2)a + (Vector2)b;
			if (type == typeof(Vector3)) return (Vector3)a + (Vector3)b;
			return (Color)a + (Color)b;
		}

		object Lerp(object a, object b, float t)
		{
			if (type == typeof(float)) return (float)a + ((float)b - (float)a) * t;
			if (type == typeof(int)) return Mathf.RoundToInt((int)a + ((int)b - (int)a) * t);
			if (type == typeof(Vector2)) return (Vector2)a + ((Vector2)b - (Vector2)a) * t;
			if (type == typeof(Vector3)) return (Vector3)a + ((Vector3)b - (Vector3)a) * t;
			return (Color)a + ((Color)b - (Color)a) * t;
		}
	}

	/// <summary>The easing curves: the eased fraction of a tween's time fraction (0 to 1).</summary>
	static class Easing
	{
		const float ElasticPeriod = 0.3f;

		internal static float Evaluate(EaseType easeType, float t)
		{
			switch (easeType)
			{
				case EaseType.EaseOutQuad:
					return -t * (t - 2f);
				case EaseType.EaseOutExpo:
					return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				case EaseType.EaseInElastic:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					return -(Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - ElasticPeriod / 4f) * (2f * Mathf.PI) / ElasticPeriod));
				case EaseType.EaseOutElastic:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - ElasticPeriod / 4f) * (2f * Mathf.PI) / ElasticPeriod) + 1f;
				// Any other EaseType falls back to linear here, while HOTween gives each ease type
				// its own curve.
				default:
					return t;
			}
		}
	}
}
