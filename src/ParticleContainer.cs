/*
 * Holds particle prefabs assigned in the inspector and creates instances, either by matching the
 * ParticleControl type among those prefabs or by loading a named prefab from Resources.
 * ParticleManager finds this component through the object named "particleContainer" and calls
 * GetParticleInstance for every spawn.
 */
using UnityEngine;

public class ParticleContainer : MonoBehaviour {
	public GameObject[] particles;
	ParticleManager.ParticleType[] availableParticles;

    const string sParticlesPath = "Prefabs/Castle/Particles/";
	// Use this for initialization
	void Start () {
		// Parallel to particles; a prefab without ParticleControl leaves its slot at the enum's
		// default value.
		availableParticles = new ParticleManager.ParticleType[particles.Length];
		for (int i = 0; i < particles.Length; i++) {
			ParticleControl  pc = particles[i].GetComponent<ParticleControl>();
			if (pc != null) {
				availableParticles[i] = pc.particleType;
			}
			else {
				Debug.LogWarning("Particle[" + i + "] hasn't got ParticleControl component !!!");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Instantiates the first prefab whose ParticleControl has the given type, and returns null
	/// when none matches.
	/// </summary>
	public ParticleControl GetParticleInstance(ParticleManager.ParticleType particleType) {
		for (int i = 0; i < particles.Length; i++) {
			ParticleControl pc = particles[i].GetComponent<ParticleControl>();
			if (pc != null) {
				if (pc.particleType == particleType) {
					pc = Instantiate(particles[i]).GetComponent<ParticleControl>();
					return pc;
				}
			}
		}
		return null;
	}

    /// <summary>
    /// The clone stays in the scene even when it lacks ParticleControl and null is returned.
    /// </summary>
    public ParticleControl GetParticleInstance(string particleID)
    {
        GameObject clone = (GameObject)Instantiate(Resources.Load(sParticlesPath + particleID, typeof(GameObject)));
        ParticleControl pc = clone.GetComponent<ParticleControl>();
        if (pc == null)
        {
            Debug.LogWarning("GetParticleInstance: Particle[" + particleID + "] hasn't got ParticleControl component !!!");
        }
        return pc;  
    }
}
