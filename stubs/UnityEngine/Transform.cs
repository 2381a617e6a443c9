// Stand-in for the Unity engine's Transform, written for this project's callers: the hierarchy and
// local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

		public Transform parent
		{
			get { return parentValue; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentValue) return;
			for (var t = newParent; t != null; t = t.parentValue)
				if (t == this) return;
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive && !isActive) Engine.Deactivated(gameObject);
			else if (!wasActive && isActive) Engine.Activated(gameObject);
		}

		internal void SetParentSilently(Transform newParent)
		{
			parentValue = newParent;
			newParent.children.Add(this);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root
		{
			get
			{
				var t = this;
				while (t.parentValue != null) t = t.parentValue;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// A root answers 0 here; Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root's order is left as it is here; Unity moves it among the scene's root objects.
			if (parentValue == null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public bool IsChildOf(Transform other)
		{
			for (var t = this; t != null; t = t.parentValue)
				if (t == other) return true;
			return false;
		}
		public void DetachChildren()
		{
			foreach (var c in children.ToList()) c.parent = null;
		}

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (var c in children.ToList())
				foreach (var d in c.SelfAndDescendants()) yield return d;
		}

		internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
		{
			foreach (var t in SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isAsset) continue;
				foreach (var c in t.gameObject.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			var world = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentValue == null ? world : parentValue.TransformPoint(world);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			local = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}
	}
}
