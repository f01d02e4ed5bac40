using UnityEngine;
using TMPro;

/// <summary>
/// Flies a point marker from where it spawns to the matching score display. It adds one point on
/// Start and shows the new total on arrival.
/// </summary>
public class Point : MonoBehaviour
{
    [HideInInspector] public Player player;
    public float duration = 1;

    private TextMeshProUGUI points;
    private Vector3 start;
    private Vector3 end;
    private float t;

    // Start is called before the first frame update
    void Start()
    {
        if (player == PhaseManager.player)
        {
            points = PhaseManager.instance.playerPoints;
        }
        else
        {
            points = PhaseManager.instance.opponentPoints;
        }
        this.start = transform.position;
        // The UI element's screen position is turned into a world position. Keeping the spawn
        // height then makes the flight stay level.
        this.end = Camera.main.ScreenToWorldPoint(points.transform.position);
        this.end.y = start.y;
        this.t = 0;

        // Clear the trail renderer
        GetComponentInChildren<TrailRenderer>().Clear();

        // Scale particle speeds inversely with time scale
        // This should cancel out the extra time scale from the Time.timeScale
        foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
        {
            var main = particleSystem.main;
            // Dividing by the game time scale cancels the speed-up from Time.timeScale. For
            // example, with timeScale 2 a speed of 1 becomes 0.5, so particles look the same at
            // any game speed.
            main.simulationSpeed /= DiceManager.instance.timeScale;
        }

        // Add points to the player
        if (player.points < player.maxPoints)
        {
            // The point is counted when the marker spawns, but it is only shown when the marker
            // arrives. It is capped at maxPoints.
            player.points++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Quadratic easing
        t += Time.unscaledDeltaTime / duration;

        // Lerp the position
        this.transform.position = Vector3.Lerp(start, end, t * t);

        // Once lerp is finished, we're done
        if (t >= 1)
        {
            // Show the player's points
            this.points.text = (this.player.points).ToString();

            // Determine how long particles should still be moving after the
            // travel animation is over
            float maxLifetime = 0;
            foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                // Only constantMax is read, so a lifetime curve's shape is ignored here.
                maxLifetime = Mathf.Max(maxLifetime, particleSystem.main.startLifetime.constantMax);
            }

            // Mark all particles so they only generate for as long
            // as they need to stay active
            foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                // Systems with shorter lifetimes keep emitting longer, so every particle dies out
                // at about the same moment.
                var delay = (maxLifetime - particleSystem.main.startLifetime.constantMax);
                var emission = particleSystem.emission;
                // The delay is multiplied by the time scale. This keeps it in step with the
                // scaled-time lifetimes that follow the unscaled travel.
                PhaseManager.Delay(delay * DiceManager.instance.timeScale, delegate
                {
                    emission.enabled = false;
                });
            }

            // Destroy the object
            Destroy(this.gameObject, maxLifetime * DiceManager.instance.timeScale);
            // Only this component is removed here, which stops Update. The object itself stays
            // until its particles fade.
            Destroy(this);

            // Can advance the tutorial now that the point has been added if
            // we got to 7 points (since the player never gets to 8 in battle)
            if (player.points == PointsManager.instance.flipDieCost
            && PhaseManager.player == player)
            {
                TutorialManager.ManaPoints(delegate {});
            }
        }
    }
}
