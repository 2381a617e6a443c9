// Stand-in for HOTween's TweenParms (Holoville.HOTween), written for this project's callers: the
// fluent settings of a tween.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal class PropEntry
		{
			public string name;
			public object value;
			public bool relative;
		}

		internal readonly List<PropEntry> props = new List<PropEntry>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal UpdateType updateType;
		internal TweenDelegate.TweenCallback onComplete;
		internal GameObject messageTarget;
		internal string messageMethod;
		internal object messageValue;

		/// <summary>Tweens the public field or property to the value (a number, Vector2, Vector3, Color or a PlugVector3Path).</summary>
		public TweenParms Prop(string propName, object endValue, bool isRelative = false)
		{
			props.Add(new PropEntry { name = propName, value = endValue, relative = isRelative });
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			this.delay = delay;
			return this;
		}

		/// <summary>How many times the tween plays (-1: forever); Yoyo plays every other loop backwards.</summary>
		public TweenParms Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType)
		{
			this.updateType = updateType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
		{
			onComplete = callback;
			return this;
		}

		/// <summary>At the end, sends the message with the value to the object.</summary>
		public TweenParms OnComplete(GameObject target, string methodName, object value)
		{
			messageTarget = target;
			messageMethod = methodName;
			messageValue = value;
			return this;
		}
	}
}
