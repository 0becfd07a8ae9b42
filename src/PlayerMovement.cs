/*
 * Drives one networked first-person player: local input for looking, walking, jumping and leaning,
 * plus the HUD, pause menu, team chat and Tab player list. Every copy of the player runs Start and
 * the death check in Update, but only the owner's copy (PhotonView.IsMine) reads input and moves
 * the CharacterController; remote copies have their cameras, listener and HUD switched off. Team,
 * hit, kill, chat, revive and respawn events travel as Photon RPCs sent to all clients, so each
 * client updates its own copy of the same object. ShootedRPC records the last shooter, and the
 * death check in Update reads it to broadcast KillMessageRPC. Crouch and slide state comes from
 * PlayerSlidingAndCrouching, and Movement defers to it while sliding.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Photon.Pun;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Read every frame in Movement for isSliding and isCrouching, and re-enabled on respawn.
    /// </summary>
    PlayerSlidingAndCrouching SlidingSC;

    [Header("UI Elements")]
    [SerializeField] TMP_Text Health;
    [SerializeField] public TMP_Text Warning;
    [SerializeField] GameObject EscUI;
    [SerializeField] GameObject ScoreBoard;
    [SerializeField] Slider SensSlider;
    [SerializeField] TMP_Text SensTXT;
    [SerializeField] public Color teamColor;
    [SerializeField] TMP_Text[] TeamText;
    [SerializeField] public GameObject CanvasUI;
    [SerializeField] public Slider ReviveSlider;
    [SerializeField] Image ColorEffect;
    [SerializeField] public GameObject killalert;
    [SerializeField] Transform PlayerListContent;
    [SerializeField] public TMP_InputField MessageInput;


    Gun gun;
    GameManager GM;

    [Header("Settings")]
    [SerializeField] float mouseSens = 3.5f;
    public float walkSpeed = 6f;
    public float gravity = -13f;
    [SerializeField] float jumpHeight = 3f;
    public bool CanJump = true;
    public Transform playerCamera;
    public Transform fpsCamera;
    /// <summary>
    /// Vertical speed in units per second: zeroed while grounded, raised by jumpHeight on a jump
    /// and lowered by gravity each frame.
    /// </summary>
    [HideInInspector] public float velocityY;
    public Transform Chest;
    public GameObject characterModel;
    public GameObject characterModelbody;
    public GameObject characterModelhead;
    public GameObject characterModelSkeleton;
    public int lives = 3;
    public Transform[] SpawnPoints;
    /// <summary>
    /// Lean target for the chest roll in degrees (30, -30 or 0); newTargetPos eases toward it each
    /// frame.
    /// </summary>
    float ChestRotateTargetPos;
    float newTargetPos;
    /// <summary>
    /// Smoothed copy of the raw input that is fed to the animator's x and y floats.
    /// </summary>
    Vector2 newMovementPos;
    /// <summary>
    /// Set to 100 on respawn and doubled on each revive.
    /// </summary>
    public int Revivevalue;

    [Header("Stats")] 
    public ProjectedInt32Value health = new ProjectedInt32Value(100);
    public ProjectedInt32Value KillCount = new ProjectedInt32Value(0);

    [Header("Color")]
    [SerializeField] Renderer TPSGunColor;
    [SerializeField] Renderer FPSGunColor;
    [SerializeField] Renderer BodyColor;
    [SerializeField] Renderer HeadColor;
    [SerializeField] Material[] MaterialList;
    /// <summary>
    /// Team index 0 to 3 (blue, red, yellow, green), used for materials, spawn point, chat and
    /// kill-feed colours.
    /// </summary>
    public int ColorList;

    public bool ShootingRange;
    public float WakeUpValue;

    /// <summary>
    /// Applies a team choice on whichever client receives it: stores the id and display name, picks
    /// teamColor for 0 to 3 (other values leave it unchanged), then tints both guns and slot 1 of
    /// the body and head renderers with the matching material. MaterialList needs at least four
    /// entries, and a colorno outside its range throws on MaterialList[ColorList].
    /// </summary>
    [PunRPC]
    public void SelectTeam(int colorno, string Name, string newid)
    {
        userId = newid;
        // Setting a component's name renames its GameObject, so this becomes the display name that
        // chat, the kill feed and the player list read.
        photonView.name = Name;
        ColorList = colorno;
        switch (colorno)
        {
            case 0:
                teamColor = Color.blue;
                break;
            case 1:
                teamColor = Color.red;
                break;
            case 2:
                teamColor = Color.yellow;
                break;
            case 3:
                teamColor = Color.green;
                break;
        }
        MaterialList[0] = Resources.Load("blue", typeof(Material)) as Material;
        MaterialList[1] = Resources.Load("red", typeof(Material)) as Material;
        MaterialList[2] = Resources.Load("yellow", typeof(Material)) as Material;
        MaterialList[3] = Resources.Load("green", typeof(Material)) as Material;
        TPSGunColor.material = MaterialList[ColorList];
        FPSGunColor.material = MaterialList[ColorList];

        // Renderer.materials returns a copy of the array, so the edited array must be assigned
        // back for the change to show; slot 1 is replaced, so these renderers need at least two
        // materials.
        Material[] bodyMaterials = BodyColor.materials;
        bodyMaterials[1] = MaterialList[ColorList];
        BodyColor.materials = bodyMaterials;

        Material[] headMaterials = HeadColor.materials;
        headMaterials[1] = MaterialList[ColorList];
        HeadColor.materials = headMaterials;

        Debug.Log(BodyColor.materials[1]);
        Debug.Log("TeamSelected!");
        Debug.Log(BodyColor.materials[1]);
    }


    void Start()
    {
        // Seeds the network target with the start position before any OnPhotonSerializeView update
        // arrives.
        targetPosition = transform.position;
        PV = GetComponent<PhotonView>();

        // Outside the shooting range the scene must hold an object named gamemanager, whose spawn
        // points replace the inspector list.
        if (!ShootingRange)
        {
            GM = GameObject.Find("gamemanager").GetComponent<GameManager>();
            SpawnPoints = GM.SpawnPoint;
        }
        if (ShootingRange)
        {
            ScoreBoard.SetActive(false);
            Health.gameObject.SetActive(false);
        }
        gun = GetComponent<Gun>();
        cc = GetComponent<CharacterController>();
        SlidingSC = GetComponent<PlayerSlidingAndCrouching>();
        
        // Remote copies lose their cameras, AudioListener and HUD so only the local player's view
        // and listener stay active on each client; their controller radius is set to 0.
        if (!PV.IsMine)
        {
            playerCamera.gameObject.GetComponent<Camera>().enabled = false;
            fpsCamera.gameObject.GetComponent<Camera>().enabled = false;
            playerCamera.gameObject.GetComponent<AudioListener>().enabled = false;
            Destroy(Health);
            CanvasUI.SetActive(false);
            Destroy(Warning);
            GetComponent<CharacterController>().radius = 0f;
        }
        // The owner hides its own body, head and skeleton so they do not block the first-person
        // view, and captures the mouse.
        if(PV.IsMine)
        {
            characterModelhead.SetActive(false);
            characterModelbody.SetActive(false);
            characterModelSkeleton.SetActive(false);
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        
    }

    void Update()
    {
        // Runs on every copy, before the ownership check, so each client plays the death
        // animation; IsDead keeps it to one pass per death until revive or respawn clears it.
        if (health.GetValue() <= 0 && !IsDead)
        {
            IsDead = true;
            // Only the owner broadcasts, so each death is announced once, carrying the killer data
            // recorded by ShootedRPC.
            if (PV.IsMine)
            {
                PV.RPC("KillMessageRPC", RpcTarget.All, KillerNo, KillerName);
            }
            characterModel.GetComponentInChildren<Animator>().SetBool("dead", true);
            // Solid tint in the killer's team colour; values outside 0 to 3 leave the colour
            // unchanged.
            switch (KillerNo)
            {
                case 0:
                    ColorEffect.color = Color.blue;
                    break;
                case 1:
                    ColorEffect.color = Color.red;
                    break;
                case 2:
                    ColorEffect.color = Color.yellow;
                    break;
                case 3:
                    ColorEffect.color = Color.green;
                    break;
            }
        }
        // Everything below is local-only: HUD, input, look and movement.
        if (!PV.IsMine)
        {
            return;
        }
        if (!ShootingRange)
        {
            TeamText[0].text = GM.BlueTeamWins.GetValue().ToString();
            TeamText[1].text = GM.RedTeamWins.GetValue().ToString();
            TeamText[2].text = GM.YellowTeamWins.GetValue().ToString();
            TeamText[3].text = GM.GreenTeamWins.GetValue().ToString();
        }

        // While dead the camera can still look around, but movement, leaning and the flash fade
        // are skipped.
        if (IsDead)
        {
            DeathLook();
        }
        if (!IsDead)
        {
            // Fades the hit flash toward transparent at 0.75 alpha per second; from the 0.4 set by
            // ShootedRPC it clears in about 0.53 s.
            targetAlpha = Mathf.MoveTowards(targetAlpha, 0, 0.75f * Time.deltaTime);
            switch (KillerNo)
            {
                case 0:
                    ColorEffect.color = new Color(0, 0, 255, targetAlpha);
                    break;
                case 1:
                    ColorEffect.color = new Color(255, 0, 0, targetAlpha);
                    break;
                case 2:
                    ColorEffect.color = new Color(255, 255, 0, targetAlpha);
                    break;
                case 3:
                    ColorEffect.color = new Color(0, 255, 0, targetAlpha);
                    break;
            }
            // CanPlay is cleared while the pause menu or chat is open.
            if (CanPlay)
            {
                MouseLook();
                Movement();
            }
        }
        
        Health.text = health.GetValue().ToString();

        // Sensitivity follows the pause-menu slider every frame.
        mouseSens = SensSlider.value;
        SensTXT.text = SensSlider.value.ToString();

        // Escape toggles the pause menu and cursor lock only when chat is closed. This check runs
        // before the next block clears MessageFieldActive, so a press that closes chat does not
        // also open the menu.
        if (Input.GetKeyDown(KeyCode.Escape) && !MessageFieldActive)
        {
            if(!EscUI.active)
            {
                EscUI.SetActive(true);
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                CanPlay = false;
            }
            else 
            {
                EscUI.SetActive(false);
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                CanPlay = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape) && MessageFieldActive)
        {
            MessageInput.DeactivateInputField();
            CanPlay = true;
            MessageFieldActive = false;
            MessageInput.gameObject.SetActive(false);
        }

        //Teamtext
        if (!ShootingRange)
        {
            // T opens the chat field and gives it focus, suspending look and movement.
            if (Input.GetKeyDown(KeyCode.T) && !MessageFieldActive)
            {
                MessageInput.gameObject.SetActive(true);
                MessageInput.Select();
                MessageInput.ActivateInputField();
                CanPlay = false;
                MessageFieldActive = true;
            }
            // Holding Tab shows the list: pressing builds the rows and releasing destroys them.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                OpenPlayerList();
            }
            if (Input.GetKeyUp(KeyCode.Tab))
            {
                closePlayerList();
            }
            // Return sends the typed text to every client with this player's team and name, then
            // unfocuses and clears the field; MessageRPC hides the field on each client.
            if (MessageFieldActive && Input.GetKeyDown(KeyCode.Return))
            {
                photonView.RPC("MessageRPC", RpcTarget.All, ColorList, MessageInput.text, photonView.name);
                MessageInput.DeactivateInputField();
                CanPlay = true;
                MessageFieldActive = false;
                MessageInput.text = "";
            }
            if (Input.GetKeyDown(KeyCode.V) && CanPlay)
            {
                // V mirrors the chest by flipping the sign of its x scale; y and z are reset to 1.
                Chest.localScale = new Vector3(-Chest.localScale.x, 1f, 1f);
            }
        }
        
    }
    /// <summary>
    /// Rows created by OpenPlayerList and destroyed by closePlayerList.
    /// </summary>
    public List<GameObject> playerlist;
    void OpenPlayerList()
    {
        // Every object tagged FindPlayer gets one row with its name and kill count, parented under
        // PlayerListContent.
        GameObject[] Players = GameObject.FindGameObjectsWithTag("FindPlayer");
        foreach (GameObject player in Players)
        {
            GameObject playerlistuser = Instantiate(Resources.Load("PlayerInfo", typeof(GameObject)) as GameObject, Vector3.zero, Quaternion.identity, PlayerListContent);
            playerlistuser.GetComponent<Playerinfo>().PlayerName.text = player.name;
            playerlistuser.GetComponent<Playerinfo>().KillTXT.text = player.GetComponent<PlayerMovement>().KillCount.GetValue().ToString();
            
            // This if guards only the switch: rows for players this client owns keep the prefab's
            // colour, and every row is still added to playerlist.
            if(!player.GetPhotonView().IsMine)
            switch (player.GetComponent<PlayerMovement>().ColorList)
            {
                case 0:
                    playerlistuser.GetComponent<Image>().color = new Color(0, 0, 255, 0.25f);
                    break;
                case 1:
                    playerlistuser.GetComponent<Image>().color = new Color(255, 0, 0, 0.25f);
                    break;
                case 2:
                    playerlistuser.GetComponent<Image>().color = new Color(255, 255, 0, 0.25f);
                    break;
                case 3:
                    playerlistuser.GetComponent<Image>().color = new Color(0, 255, 0, 0.25f);
                    break;
            }
            playerlist.Add(playerlistuser);
        }
    }
    void closePlayerList()
    {
        foreach (GameObject closeplayer in playerlist)
        {
            Destroy(closeplayer);
        }
    }
    /// <summary>
    /// XOR with the key; applying it twice restores the value, e.g. 5 ^ 3 = 6 and 6 ^ 3 = 5, so
    /// DecodeValue performs the same operation.
    /// </summary>
    int EncodeValue(int value, int key)
    {
        return value ^ key;
    }
    int DecodeValue(int encodedValue, int key)
    {
        return encodedValue ^ key;
    }

    /// <summary>
    /// Runs on every client for the player who died. backgroundColor is the killer's team, so that
    /// team's kill total in GameManager rises by one, and a kill-feed entry tinted in that colour,
    /// showing killer and victim names, is added under KillContent and removed after 5 seconds.
    /// </summary>
    [PunRPC]
    public void KillMessageRPC(int backgroundColor, string kiler)
    {
        switch(backgroundColor)
        {
            case 0:
                GM.BlueTeamKills.SetValue(GM.BlueTeamKills.GetValue() + 1);
                break;
            case 1:
                GM.RedTeamKills.SetValue(GM.RedTeamKills.GetValue() + 1);
                break;
            case 2:
                GM.YellowTeamKills.SetValue(GM.YellowTeamKills.GetValue() + 1);
                break;
            case 3:
                GM.GreenTeamKills.SetValue(GM.GreenTeamKills.GetValue() + 1);
                break;
        }
        GameObject Content = GameObject.Find("KillContent");
        GameObject[] Players = GameObject.FindGameObjectsWithTag("FindPlayer");
        foreach (GameObject player in Players)
        {
            // KillerId is not sent with this RPC; each client uses the value its own copy got from
            // the latest ShootedRPC, and the matching player gains a kill.
            if (KillerId == player.GetPhotonView().ViewID)
            {
                player.GetComponent<PlayerMovement>().KillCount.SetValue(player.GetComponent<PlayerMovement>().KillCount.GetValue() + 1);
            }
        }
        GameObject killnoti = Instantiate(Resources.Load("KillNotifi", typeof(GameObject)) as GameObject, Vector3.zero, Quaternion.identity);
        killnoti.transform.SetParent(Content.transform);
        switch (backgroundColor)
        {
            case 0:
                killnoti.GetComponent<Image>().color = new Color(0, 0, 255, 0.25f);
                break;
            case 1:
                killnoti.GetComponent<Image>().color = new Color(255, 0, 0, 0.25f);
                break;
            case 2:
                killnoti.GetComponent<Image>().color = new Color(255, 255, 0, 0.25f);
                break;
            case 3:
                killnoti.GetComponent<Image>().color = new Color(0, 255, 0, 0.25f);
                break;
        }
        killnoti.GetComponent<KillNotifi>().Killer.text = kiler;
        killnoti.GetComponent<KillNotifi>().Dead.text = gameObject.GetPhotonView().name;
        Destroy(killnoti, 5);
    }

    /// <summary>
    /// Adds a chat line in the form name: message under MessageContent on every client and removes
    /// it after 5 seconds; it also hides the local input field on every client. Each team case sets
    /// the background alpha to 0.
    /// </summary>
    [PunRPC]
    public void MessageRPC(int backgroundColor, string mes, string name)
    {
        GameObject Content = GameObject.Find("MessageContent");
        MessageInput.gameObject.SetActive(false);
        GameObject message1 = Instantiate(Resources.Load("MessagePrefab", typeof(GameObject)) as GameObject, Vector3.zero, Quaternion.identity);
        message1.transform.SetParent(Content.transform);
        switch (backgroundColor)
        {
            case 0:
                message1.GetComponent<Image>().color = new Color(0, 0, 255, 0f);
                break;
            case 1:
                message1.GetComponent<Image>().color = new Color(255, 0, 0, 0f);
                break;
            case 2:
                message1.GetComponent<Image>().color = new Color(255, 255, 0, 0f);
                break;
            case 3:
                message1.GetComponent<Image>().color = new Color(0, 255, 0, 0f);
                break;
        }
        message1.GetComponentInChildren<TMP_Text>().text = name + ": " + mes;
        Destroy(message1, 5);
    }

    /// <summary>
    /// Records who last hit this player and restarts the hit flash at 0.4 alpha; Update reads these
    /// fields to colour the flash and, on death, to fill KillMessageRPC.
    /// </summary>
    [PunRPC]
    public void ShootedRPC(int ShooterTeam, string ShooterName, int ShooterId)
    {
        targetAlpha = 0.4f;
        KillerNo = ShooterTeam;
        KillerName = ShooterName;
        KillerId = ShooterId;
    }

    /// <summary>
    /// Brings this player back in place on every client: health returns to 100, the death animation
    /// and warning are cleared and Revivevalue doubles, e.g. 100 after respawn becomes 200, then
    /// 400 on the next revive.
    /// </summary>
    [PunRPC]
    public void RevivePlayerRPC()
    {
        characterModel.GetComponentInChildren<Animator>().SetBool("dead", false);
        WakeUpValue = 0;
        Revivevalue *= 2;
        health.SetValue(100);
        Warning.text = "";
        IsDead = false;
    }

    /// <summary>
    /// Owner-side entry point: broadcasts RespawnRpc so every client moves its copy of this player.
    /// </summary>
    public void RespawnSend()
    {
        PV.RPC("RespawnRpc", RpcTarget.All);
    }

    [PunRPC]
    public void RespawnRpc()
    {
        Debug.Log("Respawned");
        // An enabled CharacterController overrides a direct transform.position write, so it is
        // disabled around the teleport.
        cc.enabled = false;
        // The spawn point is picked by team index, so SpawnPoints needs an entry for each team in
        // use.
        transform.position = SpawnPoints[ColorList].position;
        targetPosition = SpawnPoints[ColorList].position;
        SlidingSC.enabled = true;
        cc.enabled = true;
        health.SetValue(100);
        // The revive counter restarts at 100, ammo refills to bulletlimit and the ammo text shows
        // count then limit.
        Revivevalue = 100;
        gun.bulletcount.SetValue(gun.bulletlimit);
        gun.Ammo.text = gun.bulletcount.GetValue().ToString() + " " + gun.bulletlimit.ToString();
        IsDead = false;
        characterModel.GetComponentInChildren<Animator>().SetBool("dead", false);
    }

    /// <summary>
    /// Vertical mouse movement pitches only the camera, clamped to ±90 degrees, while horizontal
    /// movement yaws the whole body.
    /// </summary>
    void MouseLook()
    {
        Vector2 mouseDelta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

        cameraPitch -= mouseDelta.y * mouseSens;
        cameraPitch = Mathf.Clamp(cameraPitch, -90, 90);
        playerCamera.localEulerAngles = Vector3.right * cameraPitch;

        transform.Rotate(Vector3.up * mouseDelta.x * mouseSens);

        // Q leans left and E right by 30 degrees of chest roll; holding both matches none of the
        // three branches, so the previous lean and Peek value stay.
        if (Input.GetKey(KeyCode.Q) && !Input.GetKey(KeyCode.E))
        {
            ChestRotateTargetPos = 30;
            characterModel.GetComponentInChildren<Animator>().SetInteger("Peek", 1);
        }
        if (Input.GetKey(KeyCode.E) && !Input.GetKey(KeyCode.Q))
        {
            ChestRotateTargetPos = -30;
            characterModel.GetComponentInChildren<Animator>().SetInteger("Peek", -1);
        }
        if (!Input.GetKey(KeyCode.E) && !Input.GetKey(KeyCode.Q))
        {
            ChestRotateTargetPos = 0;
            characterModel.GetComponentInChildren<Animator>().SetInteger("Peek", 0);
        }
        // Closes 10% of the remaining gap each frame, e.g. from 0 toward 30 it gives 3, 5.7, 8.1.
        newTargetPos = Mathf.Lerp(newTargetPos, ChestRotateTargetPos, 0.1f);
        Chest.localEulerAngles = new Vector3(0, 0, newTargetPos);
    }
    /// <summary>
    /// Same camera pitch and body yaw as MouseLook, without leaning, used while dead.
    /// </summary>
    void DeathLook()
    {
        Vector2 mouseDelta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

        cameraPitch -= mouseDelta.y * mouseSens;
        cameraPitch = Mathf.Clamp(cameraPitch, -90, 90);
        playerCamera.localEulerAngles = Vector3.right * cameraPitch;

        transform.Rotate(Vector3.up * mouseDelta.x * mouseSens);
    }

    /// <summary>
    /// Time in seconds SmoothDamp takes to settle the walk direction, limited to 0 to 0.5 in the
    /// inspector.
    /// </summary>
    [Range(0, .5f)][SerializeField] float moveSmoothTime = .3f;
    Vector2 currentDir = Vector2.zero;
    Vector2 currentDirVelocity = Vector2.zero;
    /// <summary>
    /// Invoked 0.25 s after a jump to reset animator layer 3, the layer raised when jumping.
    /// </summary>
    void weight()
    {
        characterModel.GetComponentInChildren<Animator>().SetLayerWeight(3, 0);
    }
    void Movement()
    {
        // While sliding only the slide animation is set and nothing moves here, since
        // PlayerSlidingAndCrouching moves the controller itself.
        if(SlidingSC.isSliding)
        {
            characterModel.GetComponentInChildren<Animator>().SetBool("Slide", true);
            characterModel.GetComponentInChildren<Animator>().SetLayerWeight(4, 100);
        }
        else
        {
            characterModel.GetComponentInChildren<Animator>().SetBool("Slide", false);
            characterModel.GetComponentInChildren<Animator>().SetLayerWeight(4, 0);
            // Crouch pose through layer 1 weight: 0.8 crouched, 0.1 standing.
            if(SlidingSC.isCrouching)
            {
                characterModel.GetComponentInChildren<Animator>().SetBool("Crouch", true);
                characterModel.GetComponentInChildren<Animator>().SetLayerWeight(1, 0.8f);
            }
            else
            {
                characterModel.GetComponentInChildren<Animator>().SetBool("Crouch", false);
                characterModel.GetComponentInChildren<Animator>().SetLayerWeight(1, 0.1f);
            }
            Vector2 targetDir = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            // Normalising keeps diagonals from being faster: (1, 1) becomes about (0.707, 0.707).
            targetDir.Normalize();
            currentDir = Vector2.SmoothDamp(currentDir, targetDir, ref currentDirVelocity, moveSmoothTime);
            // Resetting on the ground before the jump check makes a jump start from 0 and stops
            // gravity building up while standing.
            if (cc.isGrounded)
            {
                velocityY = 0;
            }
            if (Input.GetButton("Jump") && cc.isGrounded && CanPlay && CanJump)
            {
                // jumpHeight is added as upward speed, not height: with 3 and gravity -13 the rise
                // lasts about 0.23 s.
                velocityY += jumpHeight;
                characterModel.GetComponentInChildren<Animator>().SetTrigger("Jump");
                characterModel.GetComponentInChildren<Animator>().SetLayerWeight(3, 41);
                Invoke("weight", 0.25f);
            }
            velocityY += gravity * Time.deltaTime;

            // Horizontal velocity is the smoothed direction in the body's frame times walkSpeed,
            // which crouching and sliding change.
            Vector3 velocity = (transform.forward * currentDir.y + transform.right * currentDir.x) * walkSpeed + Vector3.up * velocityY;
            // The animator gets a faster-easing copy of the raw input, moving halfway toward it
            // each frame.
            newMovementPos.x = Mathf.Lerp(newMovementPos.x, targetDir.x, 0.5f);
            newMovementPos.y = Mathf.Lerp(newMovementPos.y, targetDir.y, 0.5f);
            cc.Move(velocity * Time.deltaTime);
            characterModel.GetComponentInChildren<Animator>().SetFloat("x", newMovementPos.x);
            characterModel.GetComponentInChildren<Animator>().SetFloat("y", newMovementPos.y);
        }
    }

    /// <summary>
    /// The owner writes its position and other clients store the received value in targetPosition.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(transform.position);
        }
        else
        {
            targetPosition = (Vector3)stream.ReceiveNext();
        }
    }



    private CharacterController cc;
    public bool IsDead;
    /// <summary>
    /// Gates look, movement, jumping and sliding; the pause menu and chat clear it.
    /// </summary>
    public bool CanPlay;
    private PhotonView PV;
    /// <summary>
    /// Hit-flash alpha, set to 0.4 by ShootedRPC and faded in Update.
    /// </summary>
    public float targetAlpha;
    int encryptionKey;
    public string[] TestNicks;
    public string userId;
    /// <summary>
    /// Last shooter's team index, name and ViewID, all set by ShootedRPC.
    /// </summary>
    public int KillerNo;
    public string KillerName;
    public int KillerId;
    bool MessageFieldActive;
    /// <summary>
    /// Accumulated camera pitch in degrees, shared by MouseLook and DeathLook so the view carries
    /// over across death.
    /// </summary>
    float cameraPitch;
    Vector3 targetPosition;
}

/// <summary>
/// Static XOR with a fixed key; Encrypt and Decrypt are the same operation, so either one undoes
/// the other.
/// </summary>
internal static class SimpleEncryptionPlayer
{
    static int key = 1753109;

    public static int Encrypt(int value) => value ^ key;
    public static int Decrypt(int value) => value ^ key;
}
