// Stand-in for the engine's Transform: parent and children, local and world position and scale.
// Rotation is kept but not applied to children (nothing in the project needs it).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
				if (gameObject.activeInHierarchy) Host.AwakeTree(gameObject);
			}
		}

		internal void Adopt(Transform child)
		{
			child.parentTransform = this;
			children.Add(child);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		public Transform Find(string name)
		{
			Transform found = this;
			foreach (string part in name.Split('/'))
				if ((found = found?.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return found;
		}

		/// <summary>
		/// The angles are simply added here; Unity's Rotate composes rotations about the local
		/// axes, which gives other angles once more than one axis turns.
		/// </summary>
		public void Rotate(Vector3 eulerAngles) { localEulerAngles += eulerAngles; }

		internal IEnumerable<Transform> Tree() { return new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree())); }
	}
}
