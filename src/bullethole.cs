/*
 * On Awake each mark picks a random sprite. It then tints its sprite and its child particles with
 * the teamColor of the FindPlayer object whose PhotonView has the same owner.
 */
using UnityEngine;
using Photon.Pun;

public class bullethole : MonoBehaviourPunCallbacks
{

    public Transform ParticleTS;

    public Sprite[] PaintSprites;
    private Sprite SelectedSprite;
    private SpriteRenderer SR;
    void Awake()
    {
        SR = GetComponent<SpriteRenderer>();
        // PaintSprites needs at least one entry, since an empty array still yields index 0.
        int Rand = Random.Range(0, PaintSprites.Length);
        SelectedSprite = PaintSprites[Rand];
        SR.sprite = SelectedSprite;
        Color();
    }

    public void Color() { 
    var arr = GameObject.FindGameObjectsWithTag("FindPlayer");
        foreach (var obj in arr)
        {
            // If no player object has the same owner, the default colours stay.
            if(obj.GetPhotonView().Owner == photonView.Owner) {
            GetComponent<SpriteRenderer>().color = obj.GetComponent<PlayerMovement>().teamColor;
            GetComponentInChildren<ParticleSystem>().startColor = obj.GetComponent<PlayerMovement>().teamColor;
            }
        }
    }
}
