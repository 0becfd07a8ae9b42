/*
 * Each interaction raises the linked player's WakeUpValue, and a dead player whose count reaches
 * Revivevalue is revived on all clients and loses a life.
 */
using UnityEngine;

public class BoneScript : MonoBehaviour
{
    public int Damage = 30;
    public PlayerMovement Player;
    public void Interact() {
        Player.WakeUpValue++;
        if (Player.IsDead && Player.WakeUpValue >= Player.Revivevalue) {
        Player.gameObject.GetComponent<Photon.Pun.PhotonView>().RPC("RevivePlayerRPC",Photon.Pun.RpcTarget.AllBuffered);
        Player.lives -= 1;
        }
        Debug.Log("Interacted");
    }
}
