// Stand-in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && (object)m_GameObject != null) EngineLoop.Sync(mb);
			}
		}

		public bool isActiveAndEnabled
		{
			get
			{
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null) return mb.m_On;
				return m_Enabled && (object)m_GameObject != null && m_GameObject.IsLive && m_GameObject.activeInHierarchy;
			}
		}
	}
}
