/*
 * Runs a single-player shooting range over Photon. After connecting and entering the lobby, it
 * joins or creates a randomly named room for one player and places a lobby logo. It spawns the
 * player as soon as BeReady is called. There is no ready count, countdown or web request, and the
 * spawn uses ColorNo with the fixed name "test".
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
public class GameManagerShooting : MonoBehaviourPunCallbacks
{
	
	[SerializeField] private GameObject UI;
	[SerializeField] private Transform[] SpawnPoint;
	public int ColorNo;
	[SerializeField] private GameObject JoinButton;

	public bool Online;
	public bool ShootingRange;
	[SerializeField] private Material[] MaterialList;

	private bool roomJoined;

	void Start()
	{

		if (!Online) {
			PhotonNetwork.OfflineMode = true;
		}
		else {
			PhotonNetwork.OfflineMode = false;
		}
		PhotonNetwork.ConnectUsingSettings();
		MaterialList[0] = Resources.Load("blue", typeof(Material)) as Material;
		MaterialList[1] = Resources.Load("red", typeof(Material)) as Material;
		MaterialList[2] = Resources.Load("yellow", typeof(Material)) as Material;
		MaterialList[3] = Resources.Load("green", typeof(Material)) as Material;
		
    }


	
	public void Team() {
		
		// Random.Range with ints excludes the upper bound, so this yields 0, 1 or 2 and never 3.
		ColorNo = Random.Range(0,3);
	}
    
    public override void OnConnectedToMaster()
	{
        //Lobiye girdir
		PhotonNetwork.JoinLobby();
	}

	public override void OnJoinedLobby()
	{
        //odaya gir
		int sayi1 = Random.Range(0, 1000); int sayi2 = Random.Range(0, 1000); 
		// Names look like "SR42 7", and MaxPlayers 1 keeps anyone else out of the room.
		PhotonNetwork.JoinOrCreateRoom("SR" + sayi1.ToString() + " " + sayi2.ToString(), new RoomOptions { MaxPlayers = 1, IsOpen = true, IsVisible = true }, TypedLobby.Default);

	}
    
    public override void OnJoinedRoom()
	{
		JoinButton.SetActive(true);
		plyrlogo = PhotonNetwork.Instantiate("item", new Vector3(849.1395f, 327.4535f, -248.0786f), Quaternion.identity);
		plyrlogo.GetComponent<Renderer>().material = MaterialList[0];
		
	}

	GameObject plyrlogo;
	public void BeReady() {

		JoinButton.SetActive(false);
		Join();
		
	}


    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
       
        base.OnPlayerEnteredRoom(newPlayer);
        
        
    }

    [SerializeField] private bool gameStarted = false;


	public void Join()
	{
		UI.SetActive(false);
		// ColorNo stays 0 unless Team is called first, and it picks both the spawn point and the
		// team sent in SelectTeam.
		GameObject spawnedPlayerPrefab = PhotonNetwork.Instantiate("Player", SpawnPoint[ColorNo].position, SpawnPoint[ColorNo].rotation);
		spawnedPlayerPrefab.GetComponent<PhotonView>().RPC("SelectTeam", RpcTarget.AllBuffered, ColorNo, "test", "");
		if(ShootingRange) {
			spawnedPlayerPrefab.GetComponent<PlayerMovement>().ShootingRange = true;	
		}
	}

}
