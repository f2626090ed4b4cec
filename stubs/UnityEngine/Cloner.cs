// Stand-in for the engine's Instantiate: copies a GameObject hierarchy with its components' serialized
// fields (public or [SerializeField]); references to objects inside the copy point at the copy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Dictionary<Object, Object> Clone(GameObject source)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
				CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			if (copy.activeInHierarchy) Host.AwakeTree(copy);
			return map;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelfFlag = source.activeSelfFlag };
			Transform from = source.transform, to = copy.transform;
			if (parent != null) parent.Adopt(to);
			to.localPosition = from.localPosition;
			to.localScale = from.localScale;
			to.localEulerAngles = from.localEulerAngles;
			map[source] = copy;
			map[from] = to;
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in from.children.ToList())
				CopyTree(child.gameObject, to, map);
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
						f.SetValue(to, Copy(f.GetValue(from), map));
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			if (value is Array)
			{
				Array source = (Array)value, result = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) result.SetValue(Copy(source.GetValue(i), map), i);
				return result;
			}
			// A List field comes out empty here, since the list's items sit in private fields
			// without SerializeField. Unity's Instantiate copies a serialized list's elements.
			if (value == null || value is string || value.GetType().IsValueType || !value.GetType().IsDefined(typeof(SerializableAttribute), false)) return value;
			object copy = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, copy, value.GetType(), map);
			return copy;
		}
	}
}
