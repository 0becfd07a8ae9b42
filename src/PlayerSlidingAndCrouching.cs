/*
 * Adds crouching and sliding for the local player on top of PlayerMovement. Every copy removes the
 * networked slide sound once its player is dead, but only the owner, while CanPlay is set and it
 * is alive, reads input. Left Control lowers the CharacterController and sets
 * PlayerMovement.walkSpeed to crouchSpeed; Left Shift while moving, grounded and standing starts a
 * slide. A slide locks its direction at start, moves the controller at slideSpeed for
 * slideDuration seconds with a network-spawned sound, and allows the next slide 1 second after it
 * ends.
 */
using Photon.Pun;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerSlidingAndCrouching : MonoBehaviourPunCallbacks
{

    public float slideSpeed = 10f;
    public float slideDuration = 1f;
    public bool CanSlide = true;
    public float crouchHeight = 1f;
    public float normalHeight = 2f;
    public float crouchSpeed = 2f;

    private CharacterController characterController;
    public bool isSliding = false;
    private float slideTimer = 0f;
    private float VelocityY;

    GameObject SlideSound;

    private PhotonView PV;

    public bool isCrouching = false;
    PlayerMovement PM;
    Gun gun;
    public float originalSpeed;
    [SerializeField] Transform SlideStartPos;

    private void Start()
    {
        CanSlide = true;
        gun = GetComponent<Gun>();
        PV = GetComponent<PhotonView>();
        // Detached so it keeps the pose copied at slide start instead of turning with the player.
        SlideStartPos.SetParent(null);
        PM = GetComponent<PlayerMovement>();
        characterController = GetComponent<CharacterController>();
        if (!PV.IsMine)
        {
            return;
        }
        
        // Walking speed restored after a crouch or slide; recorded only on the owner.
        originalSpeed = PM.walkSpeed;
    }

    void Update()
    {
        if(SlideSound != null && PM.IsDead)
        {
            PhotonNetwork.Destroy(SlideSound);
        }
        
        if (!PV.IsMine || !PM.CanPlay || PM.IsDead)
        {
            return;
        }
        HandleCrouch();
        HandleSlide();


    }

    private void HandleCrouch()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            isCrouching = true;
            characterController.height = crouchHeight;
            PM.walkSpeed = crouchSpeed;
        }
        else if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            isCrouching = false;
            characterController.height = normalHeight;
            PM.walkSpeed = originalSpeed;
        }
    }

    private void HandleSlide()
    {
        // A slide also needs movement input and CanSlide, which stays false from the start of a
        // slide until 1 s after it ends.
        if (Input.GetKeyDown(KeyCode.LeftShift) && !isSliding && characterController.isGrounded && !isCrouching && CanSlide)
        {
            if (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0)
            {
                
                StartSlide();
            }
        }

        if (isSliding)
        {
            Slide();
            slideTimer += Time.deltaTime;

            // With slideDuration 1 the slide ends on the first frame where the summed frame times
            // reach 1 s.
            if (slideTimer >= slideDuration)
            {
                EndSlide();
                PhotonNetwork.Destroy(SlideSound);
            }
        }
    }

    void Slide()
    {
        if (GetComponent<CharacterController>().isGrounded)
        {
            VelocityY = 0;
        }

        VelocityY
            += PM.gravity
            * Time.deltaTime;
        Vector3 velocityY = Vector3.up
            * VelocityY;

        // Direction comes from SlideStartPos and the input captured at start, so turning the
        // camera mid-slide does not steer it.
        Vector3 velocity =
                (SlideStartPos.forward * targetDir.y
                + SlideStartPos.right * targetDir.x) * slideSpeed;

        GetComponent<CharacterController>().Move((velocity + velocityY) * Time.deltaTime);
    }
    Vector2 targetDir;
    void StartSlide()
    {
        isSliding = true;
        PM.walkSpeed = slideSpeed;
        characterController.height = crouchHeight;
        SlideStartPos.position = this.gameObject.transform.position;    
        SlideStartPos.rotation = this.gameObject.transform.rotation;
        SlideStartPos.localScale = this.gameObject.transform.localScale;
        CanSlide = false;
        targetDir = new Vector2(Input.GetAxisRaw("Horizontal"),Input.GetAxisRaw("Vertical"));
        targetDir.Normalize();

        SlideSound = PhotonNetwork.Instantiate("SlideSound",transform.position, Quaternion.identity);
    }

    void EndSlide()
    {
        // The next slide is allowed 1 s after this one ends.
        Invoke("CanSlideV",1f);
        isSliding = false;
        slideTimer = 0f;
        characterController.height = normalHeight;
        PM.walkSpeed = originalSpeed;
    }

    void CanSlideV()
    {
        CanSlide = true;
    }


    

}
