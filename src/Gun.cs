using UnityEngine;
using TMPro;
using Photon.Pun;

public class Gun : MonoBehaviourPunCallbacks
{
    public ProjectedInt32Value bulletcount = new ProjectedInt32Value(30);
    public int bulletlimit = 30;
    public TMP_Text Ammo;
    [SerializeField] float range = 100f;
    [SerializeField] float reach = 3f;
    PlayerMovement PM;

    void Start()
    {
        PM = GetComponent<PlayerMovement>();
        if (photonView.IsMine)
        {
            ShowAmmo();
        }
    }

    void Update()
    {
        if (!photonView.IsMine || PM.IsDead || !PM.CanPlay)
        {
            return;
        }
        RaycastHit hit;
        bool aimed = Physics.Raycast(PM.playerCamera.position, PM.playerCamera.forward, out hit, range);
        if (Input.GetKeyDown(KeyCode.Mouse0) && bulletcount.GetValue() > 0)
        {
            Shoot(aimed, hit);
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            bulletcount.SetValue(bulletlimit);
            ShowAmmo();
        }
        if (aimed && hit.distance <= reach)
        {
            IInteractible interactible = hit.collider.GetComponent<IInteractible>();
            if (Input.GetKeyDown(KeyCode.F) && interactible != null)
            {
                interactible.Interact();
            }
            BoneScript bone = hit.collider.GetComponent<BoneScript>();
            if (Input.GetKey(KeyCode.F) && bone != null)
            {
                bone.Interact();
            }
        }
    }

    void Shoot(bool aimed, RaycastHit hit)
    {
        bulletcount.SetValue(bulletcount.GetValue() - 1);
        ShowAmmo();
        if (PM.ShootingRange)
        {
            ShootingRange SR = FindObjectOfType<ShootingRange>();
            if (SR.TrainStarted)
            {
                SR.shootedAmmo.SetValue(SR.shootedAmmo.GetValue() + 1);
            }
        }
        if (!aimed)
        {
            return;
        }
        SRTarget target = hit.collider.GetComponent<SRTarget>();
        if (target != null && !target.IsScored)
        {
            target.IsScored = true;
            target.SR.score.SetValue(target.SR.score.GetValue() + 1);
            target.NextTarget();
        }
        BoneScript bone = hit.collider.GetComponent<BoneScript>();
        if (bone != null)
        {
            bone.Player.photonView.RPC("ShootedRPC", RpcTarget.All, PM.ColorList, photonView.name, photonView.ViewID);
            bone.Player.photonView.RPC("DamageRPC", RpcTarget.All, bone.Damage);
        }
        PhotonNetwork.Instantiate("BulletHole", hit.point, Quaternion.identity);
    }

    [PunRPC]
    void DamageRPC(int damage)
    {
        PlayerMovement player = GetComponent<PlayerMovement>();
        player.health.SetValue(player.health.GetValue() - damage);
    }

    void ShowAmmo()
    {
        Ammo.text = bulletcount.GetValue().ToString() + " " + bulletlimit.ToString();
    }
}
