// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, the base of scripts. The frame loop
// (EngineLoop) finds its messages (Awake, Start, Update …) by reflection; coroutines and Invoke
// are run by the frame loop too.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awakened;   // Awake called (the script is in EngineLoop's list)
		internal bool m_On;         // OnEnable called and no OnDisable since
		internal bool m_Started;
		internal bool m_DestroyCalled;

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		// ---- Invoke ----

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			if (repeatRate <= 0.00001f)
			{
				Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
				return;
			}
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
	}
}
