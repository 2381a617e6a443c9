// Stand-in for HOTween's path plugin (Holoville.HOTween.Plugins.PlugVector3Path), written for this
// project's callers: a Vector3 moved at even speed along a curve (Catmull-Rom) through the points.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path
	{
		const int SamplesPerSegment = 16;

		internal readonly EaseType easeType;
		readonly Vector3[] points;
		readonly bool isRelative;
		readonly List<Vector3> nodes = new List<Vector3>();
		readonly List<float> lengths = new List<float>();

		/// <summary>The path goes from the value at the tween's start through the points (offsets from that start if relative).</summary>
		public PlugVector3Path(Vector3[] path, EaseType easeType, bool isRelative, PathType pathType)
		{
			points = path;
			this.easeType = easeType;
			this.isRelative = isRelative;
		}

		internal void Begin(Vector3 start)
		{
			nodes.Clear();
			nodes.Add(start);
			foreach (var point in points)
			{
				nodes.Add(isRelative ? start + point : point);
			}
			// Cumulative length at each sample along the curve, for an even speed.
			lengths.Clear();
			lengths.Add(0f);
			Vector3 last = start;
			for (int i = 1; i <= Segments * SamplesPerSegment; i++)
			{
				Vector3 point = Curve((float)i / SamplesPerSegment);
				lengths.Add(lengths[i - 1] + (point - last).magnitude);
				last = point;
			}
		}

		int Segments
		{
			get { return nodes.Count - 1; }
		}

		/// <summary>The point at this fraction (0 to 1) of the path's length.</summary>
		internal Vector3 PointAt(float fraction)
		{
			if (Segments < 1)
			{
				return nodes[0];
			}
			fraction = Mathf.Clamp01(fraction);
			float total = lengths[lengths.Count - 1];
			if (total <= 0f)
			{
				return nodes[nodes.Count - 1];
			}
			float distance = fraction * total;
			int i = 1;
			while (i < lengths.Count - 1 && lengths[i] < distance)
			{
				i++;
			}
			float span = lengths[i] - lengths[i - 1];
			float within = span > 0f ? (distance - lengths[i - 1]) / span : 0f;
			return Curve((i - 1 + within) / SamplesPerSegment);
		}

		/// <summary>The curve at a position counted in segments (1.5 is half way from the second node to the third).</summary>
		Vector3 Curve(float position)
		{
			int segment = Mathf.Clamp((int)position, 0, Segments - 1);
			float t = position - segment;
			Vector3 p0 = nodes[Mathf.Max(segment - 1, 0)];
			Vector3 p1 = nodes[segment];
			Vector3 p2 = nodes[segment + 1];
			Vector3 p3 = nodes[Mathf.Min(segment + 2, nodes.Count - 1)];
			float t2 = t * t;
			float t3 = t2 * t;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		}
	}
}
