/*
 * Plays a missile strike. A rocket spawns above the target, falls in fixed steps and leaves smoke.
 * When it reaches the target's height it is destroyed and the LWF animation moves to the Effect
 * layer. The animation's "trigger" event is reported once through onTrigger.
 */
using System;
using UnityEngine;

public class Missile : MonoBehaviour
{
    public event Action<Missile> onTrigger;

    public void Initialize(Vector2 position, float scale)
    {
        transform.position = position;
        transform.localScale = new Vector2(scale, scale);

        rocketMovement = new Vector3(0.0f, 0.6f);

        lwf = transform.FindChild("LWF").GetComponent<LWFLoader>();

        rocket = Instantiate(rocketPrefab);
        // For example, at 8.5 units above and 0.6 per step, the rocket moves 15 times over about
        // 0.45 s, dropping 15 smoke puffs. On the next tick it sits at or below the target and is
        // removed.
        rocket.transform.position = transform.position + new Vector3(0.0f, 8.5f);

        InvokeRepeating("MoveRocket", 0.8f, 0.03f);

        lwf.AddEventHandler("trigger", OnTrigger, null);
    }

    private void MoveRocket()
    {
        if (rocket.transform.position.y > transform.position.y)
        {
            GameObject smoke = Instantiate(smokePrefab);
            smoke.transform.position = rocket.transform.position;
            // The rocket is created without a parent, so its local position is its world position.
            rocket.transform.localPosition -= rocketMovement;
        }
        else
        {
            Destroy(rocket);
            CancelInvoke("MoveRocket");
            lwf.sortingLayerName = "Effect";
        }
    }

    private void OnTrigger(LWF.Movie movie, LWF.Button button)
    {
        // The handler is cleared before the callback runs, so the event is reported only once per
        // Initialize.
        lwf.ClearEventHandler("trigger");
        onTrigger(this);
    }

    [SerializeField]
    private GameObject rocketPrefab;

    [SerializeField]
    private GameObject smokePrefab;

    private GameObject rocket;
    private Vector3 rocketMovement;
    private LWFObject lwf;
}
