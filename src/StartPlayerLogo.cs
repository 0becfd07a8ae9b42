/*
 * Flips a player's ready marker each time the ready RPC arrives, showing ReadyColor while Ready is
 * true and NormalColor otherwise.
 */
using UnityEngine;
using Photon.Pun;
public class StartPlayerLogo : MonoBehaviourPunCallbacks
{
    public bool Ready;
    public GameObject ReadyColor;
    public GameObject NormalColor;
    [PunRPC]
    public void ReadyRpc() {
        Ready = !Ready;
        ReadyColor.SetActive(Ready);
        NormalColor.SetActive(!Ready);
    }
}
