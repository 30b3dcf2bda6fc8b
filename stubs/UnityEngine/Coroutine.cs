// Stand-in for the Unity engine: coroutines and what they wait for (YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame, AsyncOperation, ResourceRequest). EngineLoop runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal EngineLoop.WaitKind m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;
		internal Func<bool> m_WaitPoll;
		internal Coroutine m_WaitCoroutine;
		internal List<Coroutine> m_Waiters;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Only isDone is kept here; Unity's AsyncOperation also has progress, priority,
	/// allowSceneActivation and a completed event, none of which exist in this stub.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }

		internal void Complete() { m_IsDone = true; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}
}
