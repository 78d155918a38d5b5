/*
 * Removes its GameObject once its effect is over: after delayTime seconds when that is positive,
 * otherwise on the first Update in which every particle system found in Start is stopped.
 */
using UnityEngine;

public class GameShowParticleView : MonoBehaviour 
{
    public float delayTime;

    private ParticleSystem[] particleSystems;

    void Start () 
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();

        if(delayTime > 0)
            Destroy(gameObject, delayTime);
    }

    void Update () 
    {
        if (delayTime > 0)
            return;

        // If no particle systems were found, the object is destroyed on its first Update.
        bool isStop = true;

        foreach (ParticleSystem particle in particleSystems)
        {
            if(!particle.isStopped)
            {
                isStop = false;
            }
        }

        if(isStop)
            Destroy(gameObject);
	}
}
