/*
 * Each frame while flicker is set, lowers the Light's intensity at random by up to
 * flickerIntensity below the value it had at Awake.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{

    private float baseIntensity;
    private Light lightComp;

    public bool flicker = true;
    public float flickerIntensity = 0.5f;
    private void Awake()
    {
        lightComp = gameObject.GetComponent<Light>();
        baseIntensity = lightComp.intensity;
    }

    void Update()
    {
        if (flicker)
        {
            // Lerp clamps the noise sample to 0..1, so a base of 2 with flickerIntensity 0.5 keeps
            // intensity between 1.5 and 2.
            lightComp.intensity = Mathf.Lerp(baseIntensity - flickerIntensity, baseIntensity, Mathf.PerlinNoise(Random.Range(0f, 1000f), Time.time));
        }
    }
}
