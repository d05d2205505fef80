/*
 * Drives a Rigidbody player. Update reads input and handles sprint, jump, crouch and scene reload;
 * FixedUpdate sets velocity from input relative to the main camera. Each frame also picks idle,
 * walk or run head-bob values for CameraShake. Sprinting and Crouch both write the shared speed
 * field that Movement reads, and grounding is tested with a box overlap below the collider.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour
{
    [Header("Movement Values")]
    float horInput, verInput;

    public float speed;
    public float walkSpeed;
    public float sprintSpeed;
    public float sprintDuration;
    public float sprintCoolDown;

    public PhysicMaterial phyMat;

    bool isMoving, isSprinting;

    /// <summary>
    /// Counts sprint use up to sprintDuration, filling in real seconds and draining at
    /// 1/sprintDuration of that rate; with sprintDuration 2 it fills in 2 s and empties in 4 s.
    /// </summary>
    public float timer;

    [Header ("CrouchValues")]
    public float crouchSpeed;

    public LayerMask ignoreLayer;

    Collider col;
    Vector3 boxSize;
    Vector3 boxCenter;

    public Rigidbody rb;

    [Header("CameraValues")]
    public Camera cameraForward;
    Vector3 forward;

    [Header("CameraShake")]
    float idleCounter;
    public CameraShake cameraShake;

    [Range(0, 0.5f)]
    public float idleXIntensity;
    [Range(0, 0.5f)]
    public float idleYIntensity;
    public float idleLerpSpeed;

    float walkCounter;
    [Range(0, 0.5f)]
    public float walkXIntensity;
    [Range(0, 0.5f)]
    public float walkYIntensity;
    public float walkLerpSpeed;
    public float walkBobSpeed;

    float runCounter;
    [Range(0, 0.5f)]
    public float runXIntensity;
    [Range(0, 0.5f)]
    public float runYIntensity;
    public float runLerpSpeed;
    public float runBobSpeed;


    public bool sprintKey, crouchKey, jumpKey;

    public Animator anim;

    [SerializeField]
    private float desiredRotationSpeed = 0.3f;

    public float crouchAmount = 0.4f;

    [Header("JumpValues")]
    public float JHeight = 500f;
    public float GravityStrength = -20f;

    [Header("GroundedValues")]
    public float distanceToGround = 0.1f;

    // Use this for initialization
    void Start()
    {
        col = GetComponent<Collider>();

        rb = GetComponent<Rigidbody>();
        // Freezing X and Z rotation keeps the body upright under physics.
        rb.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX;

        anim = GetComponentInChildren<Animator>();
        anim.SetBool("isIdle", true);

        // Locks and hides the cursor for mouse look.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        cameraForward = Camera.main;

        // Speed starts at walking pace, and Sprinting and Crouch overwrite it later.
        speed = walkSpeed;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Turns off collisions between layers 11 and 9 project-wide, and repeats this every
        // physics step.
        Physics.IgnoreLayerCollision(11, 9, true);
        Movement();
    }

    void Update()
    {
        horInput = Input.GetAxis("Horizontal");
        verInput = Input.GetAxis("Vertical");

        sprintKey = Input.GetKey(KeyCode.LeftShift);
        crouchKey = Input.GetKey(KeyCode.LeftControl);

        jumpKey = Input.GetKeyDown(KeyCode.Space);

        // Holding Shift calls Sprinting every frame. Otherwise timer drains, and once it goes
        // negative it is set to 0, so it can sit below zero for one frame.
        if (sprintKey)
        {
            Sprinting(true);
        }
        else if (timer >= 0)
        {
            timer -= Time.deltaTime / sprintDuration;
        }
        else
        {
            timer = 0;
        }

        // Releasing Shift clears isSprinting and restores walk speed.
        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            Sprinting(false);
        }

        if (jumpKey)
        {
            Jump();
        }

        // Holding Ctrl reapplies the crouch scale and speed every frame; Crouch returns early
        // while sprinting, so sprint takes priority.
        if (crouchKey)
        {
            Crouch(true);
        }

        if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            Crouch(false);
        }

        if(Input.GetKeyDown(KeyCode.L))
        {
            // Reloads the scene at build index 0.
            SceneManager.LoadScene(0);
        }

        SetCameraShakeValues();
    }

    /// <summary>
    /// Sets the isSprinting field, which the camera bob and crouch read.
    /// </summary>
    void Sprinting(bool isSprinting)
    {
        this.isSprinting = isSprinting;

        // Sprint speed is applied only while timer is below sprintDuration; once it has run out,
        // timer is capped and the player walks until the key is released.
        if (isSprinting && timer < sprintDuration)
        {
            timer += Time.deltaTime;

            speed = sprintSpeed;

            anim.SetBool("isRunning", true);
        }

        else if (timer >= sprintDuration)
        {
            // Capping timer at sprintDuration bounds how long it takes to drain.
            timer = sprintDuration;
            speed = walkSpeed;
            anim.SetBool("isRunning", false);
        }

        // When called with false, this sets walk speed regardless of timer.
        if (!isSprinting)
        {
            speed = walkSpeed;
            anim.SetBool("isRunning", false);
        }
    }

    void Movement()
    {
        // Horizontal speed falls with camera pitch because forward is tilted and y is overwritten
        // next; looking 60 degrees down halves forward speed, since cos 60 is 0.5.
        Vector3 rbVec = (horInput * speed * cameraForward.transform.right.normalized + verInput * speed * cameraForward.transform.forward.normalized);

        // Keeping the current vertical velocity lets gravity and jumps keep acting.
        rbVec.y = rb.velocity.y;

        rb.velocity = rbVec;

        // isMoving updates only on the ground, so it keeps its last value in the air.
        if (IsGrounded())
        {
            isMoving = (verInput != 0 || horInput != 0);
        }
    }

    void SetCameraShakeValues()
    {
        // All three counters advance every frame at their own rates, so each bob keeps its phase
        // while another state is active.
        idleCounter += Time.deltaTime;
        walkCounter += Time.deltaTime * walkBobSpeed;
        runCounter += Time.deltaTime * runBobSpeed;

        // Idle is checked first, then walk, then run.
        if (!isMoving)
        {
            cameraShake.Headbob(idleCounter, idleXIntensity, idleYIntensity);
            cameraShake.lerpSpeed = idleLerpSpeed;
        }
        else if (!isSprinting)
        {
            cameraShake.Headbob(walkCounter, walkXIntensity, walkYIntensity);
            cameraShake.lerpSpeed = walkLerpSpeed;
        }
        else
        {
            cameraShake.Headbob(runCounter, runXIntensity, runYIntensity);
            cameraShake.lerpSpeed = runLerpSpeed;
        }
    }

    void Jump()
    {
        if (IsGrounded())
        {
            // An impulse adds JHeight divided by mass to upward velocity at once; 500 on a 50 kg
            // body gives +10 m/s.
            rb.AddForce(Vector3.up * JHeight, ForceMode.Impulse);
        }
    }

    void Crouch(bool crouch)
    {
        if (isSprinting)
        {
            return;
        }
        if (crouch)
        {
            // Only the Y scale changes, so the player shrinks in height alone.
            transform.localScale = new Vector3(1, crouchAmount, 1);
            speed = crouchSpeed;
        }
        if (!crouch)
        {
            transform.localScale = new Vector3(1, 1, 1);
            speed = walkSpeed;
        }
    }

    protected bool IsGrounded()
    {
        // Inverting the mask excludes the layers in ignoreLayer from the ground test.
        int layerToCollision = ~ignoreLayer;
        Vector3 colliderBoxSize = col.bounds.size;

        // OverlapBox takes half extents; a 1×2×1 collider with distanceToGround 0.1 gives half
        // extents of 0.3, 0.03 and 0.3.
        boxSize = new Vector3(colliderBoxSize.x, distanceToGround, colliderBoxSize.z) * 0.3f;

        // The box centre sits below the transform by half of the collider height plus the box
        // half-height; with the numbers above, that is (2 + 0.03) × 0.5 = 1.015.
        boxCenter = transform.position + Vector3.down * (colliderBoxSize.y + boxSize.y) * 0.5f;

        // Trigger colliders are ignored, and any other hit counts as ground.
        Collider[] groundColliders = Physics.OverlapBox(boxCenter, boxSize, transform.rotation, layerToCollision, QueryTriggerInteraction.Ignore);

        return groundColliders.Length > 0 ? true : false;
    }
}
