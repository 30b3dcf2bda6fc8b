/*
 * Drives every ParticleSystem found under its object as one effect. It plays, simulates or stops
 * them together, can rotate the object about Z to face its direction of travel, and can destroy
 * the object once no system is still playing. Child systems are gathered lazily, so the public
 * methods work even when called before Start.
 */
using UnityEngine;
public class ParticleControl :  MonoBehaviour {
    public ParticleManager.ParticleType particleType;

    public bool applyRotation;
    public float fAngleCorrection;
    public bool playAfterInit;

    /// <summary>
    /// Filled once by Init; systems added as children afterwards are not included.
    /// </summary>
    private ParticleSystem[] particles;

    private bool _bInitialized = false;

    const float fMoveEpsilon = 0.001f;
    /// <summary>
    /// Position from the previous frame, used to measure the movement since then.
    /// </summary>
    private Vector3 v3PrevPosition = Vector3.zero;

    private bool _bDestroyAfterPlaying = false;

    void Start() {
        if (!_bInitialized) {
            Init();
        }

        if (playAfterInit) {
            Play(1.0f, false);
        }
    }

    void Init() {
        particles = gameObject.GetComponentsInChildren<ParticleSystem>();
        v3PrevPosition = gameObject.transform.position;
        _bInitialized = true;
    }

    void Update() {
        if (applyRotation) {
            Vector3 delta = gameObject.transform.position - v3PrevPosition;
            // Movements of 0.001 or less on both X and Y are ignored, which keeps the last
            // rotation while the object is still.
            if (Mathf.Abs(delta.x) > fMoveEpsilon || Mathf.Abs(delta.y) > fMoveEpsilon) {
                //do rotation
                gameObject.transform.rotation = Quaternion.LookRotation(delta);
                // The look rotation toward the movement is reduced to a rotation about Z only: its
                // X Euler angle, in radians from ToEuler, is turned into degrees, negated and
                // offset by fAngleCorrection.
                gameObject.transform.rotation = Quaternion.Euler(0, 0, -gameObject.transform.localRotation.ToEuler().x * Mathf.Rad2Deg + fAngleCorrection);
            }

            v3PrevPosition = gameObject.transform.position;
        }

        // Checked every frame, so the object is removed on the first frame after the flag is set
        // in which no system reports playing.
        if (_bDestroyAfterPlaying && !IsPlaying()) {
            GameObject.Destroy(gameObject);
        }
    }

    public void Play(float playbackSpeed = 1.0f, bool destroyAfterPlaying = false) {
        if (!_bInitialized) {
            Init();
        }

        foreach (ParticleSystem ps in particles) {
            ps.playbackSpeed = playbackSpeed;
            ps.Play();
        }

        _bDestroyAfterPlaying = destroyAfterPlaying;
    }

    public void Simulate(float fSimulateT) {
        if (!_bInitialized) {
            Init();
        }

        foreach (ParticleSystem ps in particles) {
            ps.Simulate(fSimulateT);
        }
    }

    /// <summary>
    /// Unlike Play, this destroys the object by default once the systems have finished.
    /// </summary>
    public void Stop(bool destroyAfterPlaying = true) {
        if (!_bInitialized) {
            Init();
        }

        foreach (ParticleSystem ps in particles) {
            ps.Stop();
        }

        _bDestroyAfterPlaying = destroyAfterPlaying;
    }

    /// <summary>
    /// Returns false before Init, and true as soon as any one system is playing.
    /// </summary>
    public bool IsPlaying() {
        if (!_bInitialized) {
            return false;
        }

        foreach (ParticleSystem ps in particles) {
            if (ps.isPlaying) {
                return true;
            }
        }

        return false;
    }
}
