// Stand-in for HOTween (Holoville.HOTween), written for this project's callers: HOTween.To, Kill,
// IsTweening, Pause and Play, run by a hidden object's Update / FixedUpdate on simulated time.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseOutQuad,
		EaseOutExpo,
		EaseInElastic,
		EaseOutElastic
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum UpdateType
	{
		Update,
		TimeScaleIndependentUpdate,
		FixedUpdate
	}

	public enum PathType
	{
		Curved
	}

	public static class HOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener>();
		static TweenRunner runner;

		/// <summary>Starts a tween of the target's named fields or properties; it runs from the next update on.</summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (target == null)
			{
				Debug.LogWarning("HOTween: the target of a tween is null");
				return null;
			}
			StartRunner();
			var tweener = new Tweener(target, duration, parms);
			tweens.Add(tweener);
			return tweener;
		}

		/// <summary>Kills every tween of this target, without calling their OnComplete.</summary>
		public static void Kill(object target)
		{
			foreach (var tweener in tweens)
			{
				if (ReferenceEquals(tweener.target, target))
				{
					tweener.killed = true;
				}
			}
			tweens.RemoveAll(t => t.killed);
		}

		/// <summary>True while a tween of this target runs and is not paused.</summary>
		public static bool IsTweening(object target)
		{
			foreach (var tweener in tweens)
			{
				if (ReferenceEquals(tweener.target, target) && !tweener.killed && !tweener.paused)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Pauses every tween there is now (tweens started later run).</summary>
		public static void Pause()
		{
			foreach (var tweener in tweens)
			{
				tweener.paused = true;
			}
		}

		/// <summary>Resumes every paused tween.</summary>
		public static void Play()
		{
			foreach (var tweener in tweens)
			{
				tweener.paused = false;
			}
		}

		static void StartRunner()
		{
			if (runner != null)
			{
				return;
			}
			// A new runner means a fresh engine (first use, or the engine was reset): old tweens go.
			tweens.Clear();
			var go = new GameObject("HOTween");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<TweenRunner>();
		}

		internal static void Run(UpdateType updateType, float deltaTime)
		{
			foreach (var tweener in tweens.ToArray())
			{
				if (tweener.killed || tweener.paused || tweener.updateType != updateType)
				{
					continue;
				}
				tweener.Advance(deltaTime);
			}
			tweens.RemoveAll(t => t.killed);
		}
	}

	/// <summary>The hidden object HOTween makes on first use; its updates drive the tweens.</summary>
	class TweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Run(UpdateType.Update, Time.deltaTime);
			HOTween.Run(UpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
		}

		void FixedUpdate()
		{
			HOTween.Run(UpdateType.FixedUpdate, Time.fixedDeltaTime);
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}
