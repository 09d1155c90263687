using UnityEngine;

/// <summary>
/// Cycles between on and off without end: waits delayTime, stays on for activeTime, then off for
/// safeTime, and repeats.
/// </summary>
public class TimerTrap : MonoBehaviour
{
    public ParticleSystem trapParticle;
    public bool isActive;
    public float delayTime;
    public float activeTime;
    public float safeTime;

    // Start is called before the first frame update
    void Start()
    {
        Invoke("ActiveTrap", delayTime);
    }

    public void ActiveTrap()
    {
        isActive = true;
        trapParticle.Play();
        Invoke("DeactiveTrap", activeTime);
    }

    public void DeactiveTrap()
    {
        isActive = false;
        trapParticle.Stop();
        Invoke("ActiveTrap", safeTime);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
