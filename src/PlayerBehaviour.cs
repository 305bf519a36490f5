/*
 * Moves a physics-driven player character each frame while isActive is set. It handles ground
 * checks, probes that block running into a facing obstacle, a mouse-aimed grappling hook, running
 * and jumping, and tilting the body toward the surface the hook struck. Update runs these in a
 * fixed order: UpdateGrounded and UpdateLockedDirection refresh the grounded flag and direction
 * locks that Move reads, and Hook runs before Move. Hook state (anchor, offsets, cooldown timer)
 * feeds the public HookFired, HookLineOrigin and HookLineDestination members. Damage, Pause,
 * Resume and Reset let outside code drive hits, death and respawn, while OnJump, OnGround and
 * OnDeath announce those moments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerBehaviour : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so Instance returns whichever component ran Awake last, or null before
	/// any has.
	/// </summary>
	private static PlayerBehaviour instance;
	public static PlayerBehaviour Instance { get { return instance; } }

	/// <summary>
	/// Read in Move to jump and in Hook to release an attached hook, so one press can do both in
	/// the same frame.
	/// </summary>
	public KeyCode jumpKeyCode = KeyCode.Space;

	/// <summary>
	/// Gates the whole of Update: when false, no input is read and no movement, hook, rotation or
	/// extra gravity happens.
	/// </summary>
	public bool isActive;
	public float runVelocityScale;
	public float jumpImpulseScale;
	public float forceDownScale;
	public float hookForceScale;
	/// <summary>
	/// The pull stops and the player sticks to the anchor once the remaining distance to the hook
	/// point is at or below this value.
	/// </summary>
	public float hookAttachDistance;
	public float hookAttachMaxDuration; //en segundos
	public float hookMaxDistance; //cuando rayCast corto, max distancia 30; 
	public float hookCooldownDuration;
	/// <summary>
	/// Compared with the tag of the first collider the hook ray hits; a match turns the hit into a
	/// miss.
	/// </summary>
	public string[] hookTargetsTagsToExclude;

	/// <summary>
	/// Degrees per second handed to Quaternion.RotateTowards in Rotate.
	/// </summary>
	public float rotationSpeed;

	public AudioClip jumpSfx;
	public AudioClip hookSfx;

	//PlayerHealth
	public float lifePoints = 3;
	public float invincibleDuration = 0.75f;
	public bool invincible = false;

	private Collider coll;
	private Rigidbody rb;
	private Animator anim;
	private Vector3 initialPosition;

	/// <summary>
	/// Mirrors lastDirection == 1, but only refreshed in Update while DirectionFlipFrozen is false;
	/// LockCurrentDirection and the public GetFacingObject read it.
	/// </summary>
	private bool facingRight;
	/// <summary>
	/// When true, Move returns at once, but Hook, Rotate and the extra fall force in Update still
	/// run.
	/// </summary>
	private bool paused = false;

	private bool grounded = true;
	private bool rightDirectionLocked = false;
	private bool leftDirectionLocked = false;
	/// <summary>
	/// When set, LockCurrentDirection locks a side only if lastDirection and facingRight disagree.
	/// </summary>
	private bool facingDirectionForceUnlocked = false;
	private bool jumpLocked = false;

	public bool Grounded { get { return grounded; } }

	//direccion de personaje
	private float lastDirection = 1;
	/* default to right */
	public bool DirectionFlipFrozen { get; set; }
	/// <summary>
	/// Write-only; UpdateLockedDirection overwrites both lock flags every active frame, so a value
	/// set here holds only until the next Update.
	/// </summary>
	public bool RightDirectionLocked { set { rightDirectionLocked = value; } }
	public bool LefttDirectionLocked { set { leftDirectionLocked = value; } }
	public bool FacingDirectionForceUnlocked { set { facingDirectionForceUnlocked = value; } }
	/// <summary>
	/// Blocks only the jump in Move; the jump key still releases an attached hook.
	/// </summary>
	public bool JumpLocked { set { jumpLocked = value; } }

	//caminar
	private float lastMoveHoriz;

	//hook
	private Transform hookAnchor;
	/// <summary>
	/// Hit point relative to the anchor's position at the moment of the hit, so the destination
	/// follows the anchor if it moves; anchor rotation is not applied.
	/// </summary>
	private Vector3 hookAnchorOffset;
	/// <summary>
	/// Becomes true once the pull gets within hookAttachDistance; from then on the position is
	/// pinned to the anchor.
	/// </summary>
	private bool attachedToHookAnchor;
	private Vector3 attachedToAnchorOffset;
	private float attachedTime;

	/// <summary>
	/// Set on a miss to a full hookMaxDistance vector toward the cursor; stays zero until the first
	/// miss, so the destination equals the origin.
	/// </summary>
	private Vector3 hookAttemptVector;
	/// <summary>
	/// True while anchored or within the cooldown window after a click. For example, with a 0.5 s
	/// cooldown and a click 0.2 s ago, it is true even if nothing was hit.
	/// </summary>
	public  bool HookFired { get { return hookAnchor != null || attachedToHookAnchor || hookCooltimeTimer < hookCooldownDuration; } }
	/// <summary>
	/// Seconds since the last accepted click; Awake seeds it with hookCooldownDuration so no shot
	/// is in flight at start and the first click is accepted.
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
	/// The side of the hooked surface that Rotate tilts toward; Hook sets it back to down whenever
	/// there is no anchor.
	/// </summary>
	Vector3 RotateDirection = Vector3.down;

    /// <summary>
    /// Caches the collider and rigidbody on this object and the Animator from its children, and
    /// records the spawn point used by Reset.
    /// </summary>
    private void Awake()
    {
		instance = this;

		coll = GetComponent<Collider>();
		rb = GetComponent<Rigidbody>();
		anim = GetComponentInChildren<Animator>();

		initialPosition = transform.position;

		//hook
		hookCooltimeTimer = hookCooldownDuration;
    }

    void Start () {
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

            // Extra fall gravity is applied in Update, scaled by the frame time so its strength
            // does not depend on frame rate; skipped while hooked because the body is kinematic then.
            if ( !grounded && hookAnchor == null )
            {
				rb.AddForce(Vector3.down * forceDownScale * Time.deltaTime, ForceMode.VelocityChange);
			}

            // localScale.x is overwritten with lastDirection (±1), so any other X scale set on the
            // object is lost while flipping is allowed.
            if ( !DirectionFlipFrozen )
            {
				//sprite direction
				Vector3 localScale = transform.localScale;
				localScale.x = lastDirection;
				transform.localScale = localScale;
				facingRight = lastDirection == 1;
			}
		}
	}

	/// <summary>
	/// Writes horizontal velocity straight to the rigidbody. Input inside ±0.1 stops the run. A
	/// locked side leaves the current x velocity untouched. Example: horiz 0.6 with
	/// runVelocityScale 10 gives 6, which is clamped to 5.
	/// </summary>
	private void Move(float horiz, bool jump)
	{
		if (paused)
			return;

		// A Vector2 copy drops z, so assigning it back to rb.velocity sets z velocity to 0 every
		// frame.
		Vector2 vel = rb.velocity;
		float direccion;
		float axis_direction;

		if( horiz < 0.1 && horiz > -0.1 )
		{
			//no esta agarrando el stick 
			direccion = 0;
			axis_direction = 0;
		}
		else
		{
			//esta agarrando el stick 
			direccion = horiz;
			axis_direction = Mathf.Sign(direccion);
		}

		//para animacion de caminar
		lastMoveHoriz = direccion;

		if (axis_direction == 0)
		{
			//idle - no esta apretando o el stick está relajado
			vel.x = 0;
		}
		else if((axis_direction < 0 && !leftDirectionLocked) || (axis_direction > 0 && !rightDirectionLocked))
		{
			if (!DirectionFlipFrozen)
			{
				// El personaje mira a la direccion donde apunta el stick
				lastDirection = axis_direction;
			}
			vel.x = runVelocityScale * direccion;

		}
		// Caps horizontal speed at 5 either way, regardless of runVelocityScale.
		vel.x = Mathf.Clamp(vel.x, -5, 5);  //running velocity fix
		rb.velocity = vel;

		// trasnformar float de velocidad en bool animacion caminar - caminando o no
		if (Mathf.Abs(vel.x) > 0.01f && grounded)
		{
			anim.SetBool("isWalking", true);
		}
		else
		{
			anim.SetBool("isWalking", false);
		}

		// grounded comes from this frame's UpdateGrounded, or is forced true by a hook release
		// earlier in the same Update.
		if (jump && grounded && !jumpLocked)
		{
			//dispatcher de salto
			OnJump?.Invoke();

			//aplicar la fuerza de salto
			rb.AddForce(Vector3.up * jumpImpulseScale, ForceMode.Impulse);
			//trigger animacion salto
			anim.SetTrigger("jump");

            if (jumpSfx != null)
            {
                GetComponent<AudioSource>()?.PlayOneShot(jumpSfx);
            }
        }
    }
	
	/// <summary>
	/// Handles three phases: accepting a click and starting the cooldown, re-aiming toward the
	/// cursor each frame until a hit lands, and then pulling the player in, pinning, and releasing.
	/// </summary>
	private void Hook()
	{
		hookCooltimeTimer += Time.deltaTime;

		// NO puede apretar click si hay un hook en proceso -
		// Levantar el flag que indica que se enganchó en un hook al soltar el click
		if (Input.GetMouseButtonDown(0) && hookCooltimeTimer >= hookCooldownDuration && !attachedToHookAnchor)
        {
			//disparar hook
			hookCooltimeTimer = 0;

            if (hookSfx != null)
            {
                GetComponent<AudioSource>()?.PlayOneShot(hookSfx);
            }
        }
		
		// Runs every frame of the cooldown window while nothing is anchored, so a click can still
		// catch any surface the cursor crosses before the window closes.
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
				// Chooses the tilt for when the player arrives, based on which side of the hit
				// point has nearby geometry.
				RotateMethod(raycastHit.point);
			}
			else
			{
				hookAttemptVector = hookRay.direction.normalized * hookMaxDistance;
			}
		}

        if (hookAnchor != null)
		{
			//acercar con tirón

			Vector3 dirHook = HookLineDestination - HookLineOrigin;

			//desactivar colision cuando usa el HOOK
			rb.isKinematic = true;

			if (!attachedToHookAnchor)
			{

				// Example: hookForceScale 20 at 60 fps moves about 0.33 units per frame.
				if (dirHook.magnitude > hookAttachDistance)
				{
					// Moves hookForceScale units per second toward the point, in world space so
					// that the player's rotation or flip does not bend the path.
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
			else if( attachedToHookAnchor )
			{
				// Pinned by offset each frame, so the player rides along if the anchor moves.
				transform.position = hookAnchor.position + attachedToAnchorOffset;
				attachedTime += Time.deltaTime;

				if (Input.GetKeyDown(jumpKeyCode) || attachedTime >= hookAttachMaxDuration)
				{
					hookAnchor = null;
					attachedToHookAnchor = false;
					// Because Move runs after Hook, releasing with the jump key also satisfies
					// Move's grounded check and jumps in the same frame; after a timeout release,
					// grounded stays true until the next UpdateGrounded.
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
    /// Casts three downward rays. The left and right rays start 0.1 above the bottom corners and
    /// reach 0.6, ending 0.5 below. The center ray starts 0.01 above and reaches 0.1. A ray whose
    /// hit is a trigger does not count.
    /// </summary>
    private void UpdateGrounded()
    {
	    Bounds bounds = coll.bounds;
		var center = bounds.center;
		var min = bounds.min;
		var max = bounds.max;

		bool groundRayLeft = Physics.Raycast(new Vector3(min.x, min.y+0.1f , center.z), Vector3.down, out RaycastHit leftHit, 0.6f);
		bool groundRayRight = Physics.Raycast(new Vector3(max.x, min.y+0.1f , center.z), Vector3.down, out RaycastHit rightHit, 0.6f);
		bool groundRayCenter = Physics.Raycast(new Vector3(center.x, min.y+0.01f , center.z), Vector3.down, out RaycastHit centerHit, 0.1f);

		if ((groundRayLeft && !leftHit.collider.isTrigger) || (groundRayRight && !rightHit.collider.isTrigger) || (groundRayCenter && !centerHit.collider.isTrigger))
		{
			// OnGround fires only on the frame grounded switches from false to true.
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
	/// Backs the probe point 0.1 toward the player, then probes 1 unit down, right, left and up in
	/// that order; the first hit wins, and if none hits, RotateDirection is left unchanged.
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
	/// Keeps the current Y angle and steps Z toward 0, 90, -90 or 180. Example: rotationSpeed 360
	/// at 60 fps turns 6 degrees per frame, so 90 degrees takes 15 frames.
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
	/// Casts from the collider's center, shifted up by offsetY, along plus or minus
	/// transform.right, with length extents.x + 0.05 + offsetX on the Default and Ground layers. It
	/// returns the hit object unless that collider is a trigger.
	/// </summary>
	private GameObject GetFacingObject(float offsetX, float offsetY, bool rightDirection)
	{
		float rayX;
		Vector3 direction;
		if (rightDirection)
		{
			// transform.right follows the body's rotation but not its negative X scale, so the
			// side is chosen by the flag.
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
	/// Probes four heights (top edge, plus and minus a sixth of the height, and 0.3 above the
	/// bottom) toward lastDirection; any solid hit locks that side, otherwise both sides unlock.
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
    /// Never started; Damage pauses and raises OnDeath directly.
    /// </summary>
    private IEnumerator Kill()
    {
		Pause();

		OnDeath?.Invoke();

		yield return new WaitForSeconds(1.5f);
	}

    /// <summary>
    /// Ignored while invincible; each accepted hit starts a new invincibility window. Example: with
    /// 3 life points, the third hit spaced beyond invincibleDuration pauses the player and raises
    /// OnDeath.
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
	/// Zeroes velocity and makes Move skip; Hook, Rotate and extra gravity in Update continue.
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
		// Only position, facing and pause are restored; lifePoints, hook state and velocity keep
		// their current values.
		transform.position = initialPosition;
		lastDirection = 1;
		paused = false;
	}

	public GameObject GetFacingObject()
	{
		// Probes 0.5 above the collider's bottom, reaching 0.05 past the usual length, on the side
		// facingRight indicates.
		return GetFacingObject(0.05f, -coll.bounds.extents.y + 0.5f, facingRight);
	}

	/// <summary>
	/// Clears both locks, then locks the side lastDirection points to. With force-unlock on, it
	/// locks only when facing disagrees: lastDirection 1 with facingRight true locks nothing.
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
