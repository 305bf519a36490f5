/*
 * Runs a ring-aligning minigame. Init spawns up to targetsCount layered targets, a center marker
 * and a cursor one layer beyond them, then randomizes the rig's rotation and each target's
 * starting offset. Each frame after Init, the targets spin in alternating directions at
 * index-based speeds, and the Horizontal axis rotates the cursor. The hit key casts a ray from the
 * center to the cursor. A hit freezes motion for hitDuration, and a cooldown controls when the
 * next hit is allowed. When the ray crosses every target, a later frame invokes OnFinish and
 * disables the component.
 */
using UnityEngine;
using UnityEngine.Events;

public class MinigameController : MonoBehaviour
{
    [SerializeField] private GameObject[] targetPrefabs;
    [SerializeField] private GameObject cursorPrefab;
    [SerializeField] private GameObject centerPrefab;

    [SerializeField] private float layersDistance;
    [SerializeField] private float targetAngularSpeed;
    [SerializeField] private float cursorAngularSpeed;

    [SerializeField] private KeyCode hitKey;
    [SerializeField] private float hitCooldownTime;
    [SerializeField] private float hitDuration;

    [Header("Test")]
    [SerializeField] private int targetsCount;

    public UnityEvent OnFinish;

    private bool initialized;
    private bool finished;

    private Transform[] targets;
    private Transform cursor;
    private Transform center;

    private float currentHitCooldownTime;
    private float currentHitTime;

    public void Init(int targetsCount)
    {
        // Clamped so there are never more targets than prefabs.
        targetsCount = Mathf.Min(targetsCount, targetPrefabs.Length);
        targets = new Transform[targetsCount];
        // Starts at one layer and grows by one layer per target. For example, layersDistance 0.5
        // with 3 targets puts the cursor at 2.0.
        float distance = layersDistance;

        for (int i = 0; i < targetsCount; i++)
        {
            targets[i] = Instantiate(targetPrefabs[i], transform).transform;
            targets[i].transform.localPosition = Vector3.zero;

            distance += layersDistance;
        }

        cursor = Instantiate(cursorPrefab, transform).transform;
        cursor.localPosition = Vector3.up * distance;
        // The cursor is detached so the random rig rotation below leaves it in place. It is
        // reattached afterwards.
        cursor.SetParent(null);

        center = Instantiate(centerPrefab, transform).transform;
        center.localPosition = Vector3.zero;

        float randomAngle = Random.Range(0, 360);

        transform.localRotation = Quaternion.identity;
        transform.Rotate(Vector3.forward, randomAngle);

        cursor.SetParent(transform);

        // The integer range gives 45 to 269 degrees. Each target is offset by this angle times its
        // speed, in alternating directions, so the targets start out misaligned.
        float randomShift = Random.Range(45, 270);
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].RotateAround(transform.position, Vector3.forward * (i % 2 == 0 ? 1 : -1), randomShift * GetTargetSpeed(i));
        }

        // Starting both timers full means movement begins at once and the first hit is available
        // immediately.
        currentHitCooldownTime = hitCooldownTime;
        currentHitTime = hitDuration;
        initialized = true;
    }

    /// <summary>
    /// This is 0 right after a hit and rises to 1 once the next hit is allowed.
    /// </summary>
    public float CurrentCooldown => Mathf.Clamp(currentHitCooldownTime / hitCooldownTime, 0, 1);
    public Transform Cursor => cursor;

    private void Start()
    {
        if (targetsCount > 0)
        {
            Init(targetsCount);
        }
    }

    private void Update()
    {
        currentHitCooldownTime += Time.deltaTime;
        currentHitTime += Time.deltaTime;

        // For hitDuration after a hit, nothing moves and no input is read.
        if (initialized && currentHitTime >= hitDuration)
        {
            if (!finished)
            {
                TargetMovement();
                CursorMovement();

                Hit();
            }
            else
            {
                // Finishing waits until hitDuration has passed after the winning hit, so its
                // feedback can play first.
                OnFinish.Invoke();
                finished = false;
                enabled = false;
            }
        }
    }
    private void CursorMovement()
    {
        cursor.RotateAround(transform.position, Vector3.forward, Time.deltaTime * cursorAngularSpeed * Input.GetAxis("Horizontal"));
    }

    private void TargetMovement()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].RotateAround(transform.position, Vector3.forward * (i % 2 == 0 ? 1 : -1), Time.deltaTime * targetAngularSpeed * GetTargetSpeed(i));
        }
    }

    private void Hit()
    {
        if (currentHitCooldownTime >= hitCooldownTime && Input.GetKeyDown(hitKey))
        {
            currentHitCooldownTime = 0;
            currentHitTime = 0;

            center.GetComponent<IMinigameHitReceiver>()?.Hit(hitDuration);
            cursor.GetComponent<IMinigameHitReceiver>()?.Hit(hitDuration);

            // Only colliders between the center and the cursor's position can count.
            Vector3 direction = (cursor.position - transform.position);
            RaycastHit[] hits = Physics.RaycastAll(new Ray(transform.position, direction), direction.magnitude);

            int targetHitCount = 0;

            foreach (var hit in hits)
            {
                foreach (var target in targets)
                {
                    // A collider counts only when its own transform is the target, not a child of
                    // it.
                    if (hit.transform == target)
                    {
                        targetHitCount++;
                        target.GetComponent<IMinigameHitReceiver>()?.Hit(hitDuration);
                    }
                }
            }

            Debug.Log("targetHitCount: " + targetHitCount);

            if (targetHitCount >= targets.Length)
            {
                finished = true;
            }
        }
    }

    /// <summary>
    /// The division is integer division done before the float conversion. With 3 targets, indices
    /// 0, 1 and 2 get speeds 2, 2 and 1.
    /// </summary>
    private float GetTargetSpeed(int i) => (targets.Length - i) / 2 + 1;
}
