/*
 * Spawns a bubble under this transform every 0.5 to 1.3 seconds, each at a small random position
 * and a random uniform scale with a thin fixed depth.
 */
using UnityEngine;
using CocoPlay;

public class GameBathBubbleControl : MonoBehaviour
{
    public GameObject bubbleObj;

    private float currentTime;

    private void Update()
    {
        // currentTime holds the next spawn time; it starts at 0, so the first frame spawns.
        if (currentTime < Time.time)
        {
            float time = Random.Range(0.5f, 1.3f);
            currentTime = Time.time + time;

            GameObject bubblePar = CocoLoad.Instantiate(bubbleObj, transform, CocoLoad.TransStayOption.World);
            float posX = Random.Range(-0.05f, 0.02f);
            float posY = Random.Range(0, 0.01f);
            bubblePar.transform.position = new Vector3(posX, posY, 0.065f);
            float scale = Random.Range(0.005f, 0.01f);
            bubblePar.transform.localScale = new Vector3(scale, scale, 0.001f);
        }
    }
}
