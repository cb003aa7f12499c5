// Stand-in for Unity's scene objects (UnityEngine.Object/GameObject/Component/Behaviour/MonoBehaviour/Transform).
// A destroyed Object compares equal to null, as in Unity. Lifetime and messages are driven by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		public string name { get; set; }

		public static void Destroy(Object obj) { PlayerLoop.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target) { PlayerLoop.DontDestroyOnLoad(target); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_bDestroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_bDestroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so switching it calls nothing, unlike Unity, where setting
		/// enabled sends OnEnable or OnDisable.
		/// </summary>
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal IEnumerator m_Routine;
		internal MonoBehaviour m_Owner;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Routine = routine, m_Owner = this };
			PlayerLoop.StartCoroutine(co);
			return co;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal int m_CreateNo;
		public Transform transform { get; private set; }
		/// <summary>
		/// Any string is accepted here, unlike Unity, where setting a tag that is not defined
		/// throws.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			// This Transform is not put into m_Components, so GetComponent<Transform>() gives null
			// in this stub, unlike Unity.
			transform = new Transform();
			transform.m_GameObject = this;
			PlayerLoop.Register(this);
		}

		public bool activeSelf { get { return m_bActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!m_bActiveSelf || m_bDestroyed) return false;
				return transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			bool before = activeInHierarchy;
			m_bActiveSelf = value;
			if (!before && activeInHierarchy) PlayerLoop.AwakePending(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T comp = new T();
			comp.m_GameObject = this;
			comp.name = name;
			m_Components.Add(comp);
			PlayerLoop.AddComponent(comp);
			return comp;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_bDestroyed) return (T)c;
			}
			return null;
		}

		// Unity 4 shortcut
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Transform : Component
	{
		private Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		// Setting the parent keeps the world position, rotation and scale (Unity's transform.parent)
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (m_Parent != null)
				{
					m_Parent.m_Children.Add(this);
					Vector3 ps = m_Parent.lossyScale;
					Vector3 local = Quaternion.Inverse(m_Parent.rotation) * (pos - m_Parent.position);
					localPosition = new Vector3(Div(local.x, ps.x), Div(local.y, ps.y), Div(local.z, ps.z));
					localRotation = Quaternion.Inverse(m_Parent.rotation) * rot;
					localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else
				{
					localPosition = pos;
					localRotation = rot;
					localScale = scale;
				}
			}
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>
		/// Read-only in this stub, unlike Unity, where position can be set. Callers move objects
		/// through localPosition.
		/// </summary>
		public Vector3 position
		{
			get
			{
				if (m_Parent == null) return localPosition;
				Vector3 ps = m_Parent.lossyScale;
				Vector3 scaled = new Vector3(localPosition.x * ps.x, localPosition.y * ps.y, localPosition.z * ps.z);
				return m_Parent.position + m_Parent.rotation * scaled;
			}
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
		}

		public Vector3 lossyScale
		{
			get
			{
				if (m_Parent == null) return localScale;
				Vector3 ps = m_Parent.lossyScale;
				return new Vector3(localScale.x * ps.x, localScale.y * ps.y, localScale.z * ps.z);
			}
		}
	}
}
