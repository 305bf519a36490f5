/*
 * Runs a physics-driven player each frame while isActive is set. It handles ground rays, side
 * probes that lock running toward an obstacle, a mouse-aimed grappling hook that pulls, pins and
 * releases the body, velocity-based running and jumping, and tilting toward the hooked surface.
 * Update calls UpdateGrounded, UpdateLockedDirection, Hook, Move and Rotate in that order, so each
 * step sees flags refreshed earlier in the frame. Components are fetched in Start, so members that
 * touch the collider or rigidbody need Start to have run first. Damage, Pause, Resume and Reset
 * drive hits, death and respawn, and the three events report jumps, landings and death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerBehaviour1 : MonoBehaviour {


    /// <summary>
    /// Set in Awake; returns the component that ran Awake last, or null before any.
    /// </summary>
    private static PlayerBehaviour1 instance;
	public static PlayerBehaviour1 Instance { get { return instance; } }

	public KeyCode jumpKeyCode = KeyCode.Space;

	/// <summary>
	/// Gates all of Update; when false, nothing is read from input or moved.
	/// </summary>
	public bool isActive;
    public bool CanJump;
    private bool CanGrapple;

    public float runVelocityScale;
	public float jumpImpulseScale;
	public float forceDownScale;
    public float hookForceScale;
    /// <summary>
    /// Distance to the hook point at or below which the pull ends and the player is pinned.
    /// </summary>
    public float hookAttachDistance;
    public float hookAttachMaxDuration; //en segundos
    public float hookMaxDistance; //cuando rayCast corto, max distancia 30; 
    public float hookCooldownDuration;
    /// <summary>
    /// A first hook hit whose tag is listed here is treated as a miss.
    /// </summary>
    public string[] hookTargetsTagsToExclude;

    public float rotationSpeed;

    //PlayerHealth
    public float lifePoints = 3;
    public float invincibleDuration = 0.75f;
    public bool invincible = false;

    private Collider coll;
	private Rigidbody rb;
	private Vector3 initialPosition;

	private bool facingRight;
	/// <summary>
	/// Makes Move return early; hook, rotation and extra gravity still run during Update.
	/// </summary>
	private bool paused = false;

	private bool grounded = true;
	private bool rightDirectionLocked = false;
	private bool leftDirectionLocked = false;
	/// <summary>
	/// Lets LockCurrentDirection skip locking when lastDirection and facingRight agree.
	/// </summary>
	private bool facingDirectionForceUnlocked = false;
	private bool jumpLocked = false;

	public bool Grounded { get { return grounded; } }

	//direccion de personaje
	private float lastDirection = 1;
	/* default to right */
	public bool DirectionFlipFrozen { get; set; }
	/// <summary>
	/// UpdateLockedDirection rewrites both locks every active frame, overriding values set here
	/// from outside on the next Update.
	/// </summary>
	public bool RightDirectionLocked { set { rightDirectionLocked = value; } }
	public bool LefttDirectionLocked { set { leftDirectionLocked = value; } }
	public bool FacingDirectionForceUnlocked { set { facingDirectionForceUnlocked = value; } }
	public bool JumpLocked { set { jumpLocked = value; } }

	//caminar
	private float lastMoveHoriz;

    //hook

    private Transform hookAnchor;
    /// <summary>
    /// Hit point minus anchor position at the moment of the hit; added back to the anchor's current
    /// position, so the line end tracks a moving anchor.
    /// </summary>
    private Vector3 hookAnchorOffset;
    private bool attachedToHookAnchor;
    private Vector3 attachedToAnchorOffset;
    private float attachedTime;

    /// <summary>
    /// Full-length miss vector toward the cursor; zero until the first miss.
    /// </summary>
    private Vector3 hookAttemptVector;
    /// <summary>
    /// True while anchored or until hookCooldownDuration seconds have passed since the last
    /// accepted click.
    /// </summary>
    public  bool HookFired {  get { return hookAnchor != null || attachedToHookAnchor || hookCooltimeTimer < hookCooldownDuration; } }
	/// <summary>
	/// Seeded to hookCooldownDuration in Start so the first click is accepted.
	/// </summary>
	private float hookCooltimeTimer;

	public Vector3 HookLineOrigin { get { return transform.position; } }
	public Vector3 HookLineDestination { 
		get {
			if( hookAnchor != null ) 
				return hookAnchor.position + hookAnchorOffset;
			else
				return HookLineOrigin + hookAttemptVector;
		}
	}

	public event Action OnJump;
	public event Action OnGround;
	public event Action OnDeath;

	/// <summary>
	/// Chosen by RotateMethod on a hit and reset to down whenever there is no anchor.
	/// </summary>
	Vector3 RotateDirection = Vector3.down;

	/// <summary>
	/// Lets outside code refresh grounded, and fire OnGround on landing, between Updates.
	/// </summary>
	public void CheckGround()
    {
		UpdateGrounded();
    }

	private void Awake()
    {
		instance = this;
	}

	private void Start()
    {

		// Assigned here rather than in Awake, so Pause, CheckGround and GetFacingObject called
		// before Start find no collider or rigidbody.
		coll = GetComponent<Collider>();
		rb = GetComponent<Rigidbody>();

		initialPosition = transform.position;

		//hook
		hookCooltimeTimer = hookCooldownDuration;
	}
	
	private void Update()
	{
		if (isActive)
		{
            UpdateGrounded();

			UpdateLockedDirection();

            Hook();
			Move(Input.GetAxis("Horizontal"), Input.GetKeyDown(jumpKeyCode));
            Rotate();

            // Fall force is scaled by the frame time, so it does not depend on frame rate; skipped
            // while hooked since the body is kinematic.
            if ( !grounded && hookAnchor == null )
            {
				rb.AddForce(Vector3.down * forceDownScale * Time.deltaTime, ForceMode.VelocityChange);
			}

            // Overwrites X scale with ±1 to mirror the body, and keeps facingRight in step.
            if ( !DirectionFlipFrozen )
            {
				Vector3 localScale = transform.localScale;
				localScale.x = lastDirection;
				transform.localScale = localScale;
				facingRight = lastDirection == 1;
			}
		}
       
    }

	/// <summary>
	/// Dead zone ±0.1 stops the run; otherwise x velocity is the input times runVelocityScale,
	/// clamped to ±5. Example: horiz -0.8 with scale 4 gives -3.2. A locked side leaves the
	/// existing x velocity in place.
	/// </summary>
	private void Move(float horiz, bool jump)
    {
		if (paused)
			return;

		// Going through Vector2 drops z, so writing it back sets z velocity to 0.
		Vector2 vel = rb.velocity;
        float direccion;
        float axis_direction;

		if (horiz < 0.1 && horiz > -0.1)
        {
			direccion = 0;
			axis_direction = 0;
		}
        else
        {
			direccion = horiz;
			axis_direction = Mathf.Sign(direccion);
		}

		lastMoveHoriz = direccion;

		if (axis_direction == 0)
        {
			vel.x = 0;
		}
        else if((axis_direction < 0 && !leftDirectionLocked) || (axis_direction > 0 && !rightDirectionLocked))
        {
			if (!DirectionFlipFrozen)
            {
				lastDirection = axis_direction;
			}
			vel.x = runVelocityScale * direccion;

		}

		vel.x = Mathf.Clamp(vel.x, -5, 5);  //running velocity fix

		rb.velocity = vel;


		// grounded may have been forced true by a hook release earlier in this Update, so the same
		// key press both releases and jumps.
		if (jump && grounded && !jumpLocked)
        {
			OnJump?.Invoke();
			rb.AddForce(Vector3.up * jumpImpulseScale, ForceMode.Impulse);
		}
	}
	
	/// <summary>
	/// Starts the cooldown on an accepted click. During the cooldown window, it re-aims at the
	/// cursor each frame until something is hit. Once anchored, it pulls the body in, pins it, and
	/// releases on the jump key or after hookAttachMaxDuration seconds.
	/// </summary>
	private void Hook()
    {
        hookCooltimeTimer += Time.deltaTime;
        if (Input.GetMouseButtonDown(0) && hookCooltimeTimer >= hookCooldownDuration && !attachedToHookAnchor)
        {
			//disparar hook
			hookCooltimeTimer = 0;
			
		}

        // Repeats each frame of the window, so the hook can still catch a surface the cursor moves
        // over after the click.
        if (hookCooltimeTimer < hookCooldownDuration && hookAnchor == null)
        {
			//tuve que usar un plano porque si usaba camera.main.screenPointToRay, el rayo nacia en el JUGADOR no en la camara
			Plane playerPlane = new Plane(Vector3.forward, transform.position);
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			float hitDist = 0f;
			playerPlane.Raycast(ray, out hitDist);
			Vector3 targetPoint = ray.GetPoint(hitDist);

			var hookRay = new Ray(HookLineOrigin, targetPoint - HookLineOrigin);
			
			//hookMaxDistance para no llegar tan lejos
			bool targetValido = Physics.Raycast(hookRay, out RaycastHit raycastHit, hookMaxDistance);
            if (targetValido)
            {
				foreach(string hook_target_tag in hookTargetsTagsToExclude)
                {
					if ( hook_target_tag == raycastHit.transform.tag )
                    {
						targetValido = false;
						break;
                    }
                }
			}

			if ( targetValido )
			{
				hookAnchor = raycastHit.transform;
				hookAnchorOffset = raycastHit.point - raycastHit.transform.position;
				attachedToHookAnchor = false;
				RotateMethod(raycastHit.point);
			}
            else
            {
				hookAttemptVector = hookRay.direction.normalized * hookMaxDistance;
			}
		}

        if (hookAnchor != null)
        {

			Vector3 dirHook = HookLineDestination - HookLineOrigin;
			//desactivar colision cuando usa el HOOK
			rb.isKinematic = true;

			if (!attachedToHookAnchor)
            {
			
			    // Example: hookForceScale 15 at 30 fps covers 0.5 units per frame until within
			    // hookAttachDistance.
			    if ( dirHook.magnitude > hookAttachDistance )
                {
					// In world space, so rotation or flip does not bend the pull path.
					transform.Translate(dirHook.normalized * hookForceScale * Time.deltaTime, Space.World);
				}
                else
                {
					//Engancha el hook
					attachedToHookAnchor = true;
					attachedToAnchorOffset = transform.position - hookAnchor.position;
					attachedTime = 0;
				}
			}
            else if( attachedToHookAnchor)
            {
				// Follows the anchor by the offset captured at attach time.
				transform.position = hookAnchor.position + attachedToAnchorOffset;
				attachedTime += Time.deltaTime;

				if (Input.GetKeyDown(jumpKeyCode) || attachedTime >= hookAttachMaxDuration)
				{
					hookAnchor = null;
					attachedToHookAnchor = false;
					// Forced true so Move can jump this frame; after a timeout release it stays
					// true until the next UpdateGrounded.
					grounded = true;
					//activar colision de nuevo al NO usar el HOOK
					rb.isKinematic = false;
				}
			}
		}
        else
        {
			RotateDirection = Vector3.down;

			//activar colision de nuevo al NO usar el HOOK
			rb.isKinematic = false;

		}
	}

    /// <summary>
    /// The left and right rays start 0.5 above the bottom corners with length 0.6, reaching 0.1
    /// below. The center ray starts 0.01 above with length 0.1. A ray whose hit collider is a
    /// trigger does not count as ground.
    /// </summary>
    private void UpdateGrounded()
    {
	    Bounds bounds = coll.bounds;
		var center = bounds.center;
		var min = bounds.min;
		var max = bounds.max;

		bool groundRayLeft = Physics.Raycast(new Vector3(min.x, min.y+0.5f , center.z), Vector3.down, out RaycastHit leftHit, 0.6f);
		bool groundRayRight = Physics.Raycast(new Vector3(max.x, min.y+0.5f , center.z), Vector3.down, out RaycastHit rightHit, 0.6f);
		bool groundRayCenter = Physics.Raycast(new Vector3(center.x, min.y+0.01f , center.z), Vector3.down, out RaycastHit centerHit, 0.1f);

		if ((groundRayLeft && !leftHit.collider.isTrigger) || (groundRayRight && !rightHit.collider.isTrigger) || (groundRayCenter && !centerHit.collider.isTrigger))
		{
			// OnGround is raised only on the transition into grounded.
			if (!grounded)
			{
                OnGround?.Invoke();
            }
			grounded = true;
		}
		else {
			grounded = false;
		}

	}

	/// <summary>
	/// Steps 0.1 from the hit point toward the player, then tests 1-unit rays down, right, left and
	/// up; the first hit sets the direction, and no hit leaves it as it was.
	/// </summary>
	private void RotateMethod(Vector3 StartPos) 
	{
		StartPos += (HookLineOrigin - StartPos).normalized * 0.1f;
		if (Physics.Raycast(StartPos, Vector3.down, out RaycastHit hit, 1))
		{
			RotateDirection = Vector3.down;
		}
		else if (Physics.Raycast(StartPos, Vector3.right, out hit, 1))
		{

			RotateDirection = Vector3.right;
		}
		else if (Physics.Raycast(StartPos, Vector3.left, out hit, 1))
		{

			RotateDirection = Vector3.left;
		}
		else if (Physics.Raycast(StartPos, Vector3.up, out hit, 1))
		{
			RotateDirection = Vector3.up;
		}
	}

	/// <summary>
	/// Holds the Y angle and turns Z toward 0, 90, -90 or 180 by rotationSpeed degrees per second;
	/// for example, 180 deg/s at 60 fps gives 3 degrees per frame.
	/// </summary>
	private void Rotate()
	{
		if(RotateDirection == Vector3.down)
        {
			Quaternion startRotation = transform.rotation;
			Quaternion endRotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
			transform.rotation = Quaternion.RotateTowards(startRotation, endRotation, rotationSpeed * Time.deltaTime);
		}
        else if(RotateDirection == Vector3.right)
        {
			Quaternion startRotation = transform.rotation;
			Quaternion endRotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 90);
			transform.rotation = Quaternion.RotateTowards(startRotation, endRotation, rotationSpeed * Time.deltaTime);
        }
        else if (RotateDirection == Vector3.left)
        {
			Quaternion startRotation = transform.rotation;
			Quaternion endRotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, -90);
			transform.rotation = Quaternion.RotateTowards(startRotation, endRotation, rotationSpeed * Time.deltaTime);
		}
        else if (RotateDirection == Vector3.up)
        {
			Quaternion startRotation = transform.rotation;
			Quaternion endRotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 180);
			transform.rotation = Quaternion.RotateTowards(startRotation, endRotation, rotationSpeed * Time.deltaTime);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
	}
	private void OnCollisionStay(Collision collision)
	{
	}
	private void OnCollisionExit(Collision collision)
	{
	}


	private void OnTriggerEnter(Collider other)
	{
	}
	private void OnTriggerStay(Collider other)
	{
	}
	private void OnTriggerExit(Collider other)
	{
	}

	/// <summary>
	/// Casts from the collider center, raised by offsetY, along ±transform.right for extents.x +
	/// 0.05 + offsetX on the Default and Ground layers; a non-trigger hit returns its object,
	/// otherwise null.
	/// </summary>
	private GameObject GetFacingObject(float offsetX, float offsetY, bool rightDirection)
	{
		float rayX;
		Vector3 direction;
		if (rightDirection)
		{
			direction = transform.right;
		}
		else {
			direction = -transform.right;
		}
		rayX = coll.bounds.center.x;
		Vector3 offset = new Vector3(rayX, coll.bounds.center.y + offsetY, coll.bounds.center.z);
		Debug.DrawLine(offset, offset + direction * (coll.bounds.extents.x + 0.05f));

		int objectsMask = LayerMask.GetMask("Default") | LayerMask.GetMask("Ground");
		Physics.Raycast(offset, direction, out RaycastHit raycastHit, coll.bounds.extents.x + 0.05f + offsetX, objectsMask);

		if (raycastHit.transform != null && !raycastHit.collider.isTrigger)
		{
			return raycastHit.transform.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Four probes from near the top to 0.3 above the bottom look toward lastDirection; a solid hit
	/// on any of them locks that side.
	/// </summary>
	private void UpdateLockedDirection()
	{
		// Character facing downwards
		GameObject downTargetObject = GetFacingObject(0.0f, coll.bounds.extents.y, lastDirection == 1);

		// Character horizontal to the surface
		GameObject midTargetObject = GetFacingObject(0.0f, coll.bounds.size.y/6f, lastDirection == 1);
		GameObject upMidTargetObject = GetFacingObject(0.0f, -coll.bounds.size.y/6f, lastDirection == 1);

		// Character facing upwards
		GameObject upTargetObject = GetFacingObject(0.0f, -coll.bounds.extents.y+0.3f, lastDirection == 1);

		bool lockFlag = false;
		if (downTargetObject != null || midTargetObject != null || upMidTargetObject != null || upTargetObject != null)
		{
			lockFlag = true;
		}
      

		if(lockFlag) {
			LockCurrentDirection();
		}
		else
        {
			UnlockDirection();
        }
        
	}
    /// <summary>
    /// Never started; Damage handles death itself.
    /// </summary>
    private IEnumerator Kill()
    {
		Pause();

		OnDeath?.Invoke();

		yield return new WaitForSeconds(1.5f);
	}

    /// <summary>
    /// Skipped while invincible; otherwise it costs one life point and opens a window of
    /// invincibleDuration seconds. At zero or below, it pauses the player and raises OnDeath.
    /// </summary>
    public void Damage()
    {
        if (!invincible)
        {
			lifePoints--;

			StartCoroutine(InvincibleCoroutine());

			if ( lifePoints <= 0 )
            {
				//Pausar y esperar a respawn
				Pause();

				OnDeath?.Invoke();
            }
        }
    }

	private IEnumerator InvincibleCoroutine()
    {
		invincible = true;
		yield return new WaitForSeconds(invincibleDuration);
		invincible = false;
    }
    /// <summary>
    /// Zeroes velocity and stops Move; other Update steps keep running.
    /// </summary>
    public void Pause()
	{
		rb.velocity = Vector3.zero;
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	public void Reset()
	{
		// Unity also sends Reset in the editor, when the component is added or reset, before Start
		// has set initialPosition.
		if (!Application.isPlaying)
			return;
		// Restores spawn position, right-facing direction and unpaused state; life points and hook
		// state are not touched.
		transform.position = initialPosition;
		lastDirection = 1;
		paused = false;
	}

	public GameObject GetFacingObject()
	{
		// Looks 0.05 farther than the base reach, at 0.5 above the collider's bottom, on the side
		// facingRight gives.
		return GetFacingObject(0.05f, -coll.bounds.extents.y + 0.5f, facingRight);
	}

	/// <summary>
	/// Clears both sides, then locks the one lastDirection points to; with force-unlock set,
	/// lastDirection -1 and facingRight false leaves both open.
	/// </summary>
	public void LockCurrentDirection()
	{
		rightDirectionLocked = false;
		leftDirectionLocked = false;
		if (lastDirection > 0)
		{
			if (!facingDirectionForceUnlocked || !facingRight)
			{
				rightDirectionLocked = true;
			}
		}
		if (lastDirection < 0)
		{
			if (!facingDirectionForceUnlocked || facingRight)
			{
				 leftDirectionLocked = true;
			}
		}
	}

	public void UnlockDirection()
	{
		rightDirectionLocked = false;
		leftDirectionLocked = false;
	}
}
