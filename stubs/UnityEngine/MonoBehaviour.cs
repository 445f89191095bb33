// Stand-in for UnityEngine.MonoBehaviour, ScriptableObject and coroutines: coroutines by enumerator or by
// method name, run to their first yield at once, resumed after Update (null: next frame; WaitForSeconds:
// after that much game time; a Coroutine: when it ends), and stopped with their object's deactivation.
// Each yield is a delayed call due at a time (Scene.RunFrame runs them with the delayed destroys, in one queue).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal bool m_Done;
		internal int m_LastStep = -1;
		internal float m_Due;
		internal int m_Sequence;
		internal Coroutine m_WaitingFor;

		/// <summary>Runs the routine to its next yield.</summary>
		internal void Step()
		{
			m_LastStep = Time.frameCount;
			m_WaitingFor = null;
			if (!m_Routine.MoveNext()) { m_Done = true; return; }
			object y = m_Routine.Current;
			m_Due = Time.time + (y is WaitForSeconds ? ((WaitForSeconds)y).m_Seconds : 0f);
			m_Sequence = Scene.NextSequence();
			if (y is Coroutine) m_WaitingFor = (Coroutine)y;
		}

		internal bool Ready
		{
			get
			{
				if (m_LastStep >= Time.frameCount) return false;
				if (m_WaitingFor != null) return m_WaitingFor.m_Done;
				return Time.time >= m_Due;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_IsEnabled;
		internal Action m_Update, m_LateUpdate, m_FixedUpdate, m_OnGUI;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value != null ? 1 : 0, value);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object routine = m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return StartCoroutine((IEnumerator)routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			// An inactive or destroyed behaviour gets null here with nothing logged; Unity logs an
			// error.
			if (!gameObject.activeInHierarchy || m_Destroyed) return null;
			Coroutine c = new Coroutine { m_Owner = this, m_Routine = routine, m_Name = name };
			Scene.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		/// <summary>Stops every coroutine of this behaviour started by that method name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Scene.s_Coroutines)
				if (c.m_Owner == this && c.m_Name == methodName) c.m_Done = true;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
