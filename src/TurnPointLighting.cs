using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class TurnPointLighting : MonoBehaviour
{
    private Light pointLight;
    private Vector3 targetPosition;

    public float ampIntensity = 1f;        // How much pulsing changes the base intensity
    public float pulseDuration = 1f;        // How long it takes for one smooth pulse
    public float centerIntensity = 3f;     // At what strength is the pulse centered around
    public float transitionTime = 1f;       // How long the fade transitions should last
    private float modifier = 1f;            // Modifier to change the light intensity without changing the serialized values

    void Awake()
    {
        pointLight = GetComponent<Light>();
    }

    void Start()
    {
        // Fade in on creation
        StartCoroutine(FadeIn());
    }

    void Update()
    {
        // Convert pulseDuration to radians and apply Sin to get a nice smooth value
        float radian = Time.time / pulseDuration * Mathf.PI;
        // One full sine period takes 2 × pulseDuration seconds. Intensity swings from
        // centerIntensity - ampIntensity to centerIntensity + ampIntensity.
        float result = Mathf.Sin (radian) * ampIntensity + centerIntensity;

        // modifier scales the pulse during fades and leaves the serialized values untouched.
        pointLight.intensity = result * modifier;
    }

    public void Reset(Vector3 newPosition)
    {
        // Stop all current transitions so we can change the light whenever
        StopAllCoroutines();

        targetPosition = newPosition;
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        // Each half of the transition takes half of transitionTime. The fade-out runs first, then
        // the move, then the fade-in.
        float time = transitionTime / 2;

        while (time > 0)
        {
            time -= Time.deltaTime;
            // The clamp keeps modifier from going negative on the last frame.
            modifier = Mathf.Max(0, time / (transitionTime / 2));

            yield return null;
        }

        // Move the node
        this.gameObject.transform.position = targetPosition;

        // Fade in the node
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn()
    {
        float time = 0;

        while (time < transitionTime / 2)
        {
            time += Time.deltaTime;
            modifier = Mathf.Min(1, time / (transitionTime / 2));

            yield return null;
        }
    }
}
