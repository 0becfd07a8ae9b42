/*
 * Runs a networked team match over Photon. It connects, joins the lobby, reads a local data.json
 * for a player id and token, posts that id to a web API, and joins or creates the room named by
 * the returned game id. In the room, ready logos are counted every second. Once at least two
 * players are all ready, the local player is spawned and the master client broadcasts a one-second
 * countdown. On the master, Update ends a round when at most one of teams 0 to 3 has living
 * players or time runs out, TeamWinsv awards points, and after twelve rounds the totals are posted
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine.Rendering;
using System.IO;
using UnityEngine.Networking;





using System.Security.Cryptography; 
using System;
using System.Linq;



/// <summary>
/// Stores an int as the value minus 111 and adds 111 back on read, so callers must use GetValue and
/// SetValue rather than the field. Example: new ProjectedInt32Value(180) stores 69, and GetValue
/// returns 180.
/// </summary>
public struct ProjectedInt32Value
{
    private int _projected;

    public ProjectedInt32Value(int value)
    {
        _projected = value - 111;
    }

    public readonly int GetValue()
    {
        return _projected + 111;
    }

    public void SetValue(int value)
    {
        _projected = value - 111;
    }
}



public class GameManager : MonoBehaviourPunCallbacks
{
	public const byte ROUND_START_EVENT = 0;
	public GameObject scrollViewContent;
	
	[SerializeField] private TMP_Dropdown TeamDropdown;

	[SerializeField] private GameObject UI;
	[SerializeField] private Volume[] WinningVolume;
	public Transform[] SpawnPoint;
	public int ColorNo;
	[SerializeField] private GameObject JoinButton;

	public bool Online;
	public bool ShootingRange;
	[SerializeField] private Material[] MaterialList;

	/// <summary>
	/// Round length in seconds. ReduceTime lowers it once per second, and TeamWinsv restores it
	/// from orginalTime, which Start copies from this initial 180.
	/// </summary>
	public ProjectedInt32Value RoundTime = new ProjectedInt32Value(180);
	public ProjectedInt32Value Round = new ProjectedInt32Value(0);
	/// <summary>
	/// Win points per team, indexed 0 blue to 3 green in the TeamWinsv switches; a round win and a
	/// sole most-kills lead each add 2.
	/// </summary>
	public ProjectedInt32Value BlueTeamWins = new ProjectedInt32Value(0);
	public ProjectedInt32Value RedTeamWins = new ProjectedInt32Value(0);
	public ProjectedInt32Value YellowTeamWins = new ProjectedInt32Value(0);
	public ProjectedInt32Value GreenTeamWins = new ProjectedInt32Value(0);

	/// <summary>
	/// Per-round kill counts per team, which TeamWinsv compares and then zeroes after each scored
	/// round.
	/// </summary>
	public ProjectedInt32Value BlueTeamKills = new ProjectedInt32Value(0);
	public ProjectedInt32Value RedTeamKills = new ProjectedInt32Value(0);
	public ProjectedInt32Value YellowTeamKills = new ProjectedInt32Value(0);
	public ProjectedInt32Value GreenTeamKills = new ProjectedInt32Value(0);










	[SerializeField] private TMP_Text roundTXT;
	private int orginalTime;

	public TMP_Text ErrorText;
	public GameObject ErrorUI;
	public TMP_Text ConsoleText;
	

	private int encryptionKey;
	
	void Start()
	{
        orginalTime = RoundTime.GetValue();
		encryptionKey = UnityEngine.Random.Range(1, 1000000);



		if (!Online) {
			PhotonNetwork.OfflineMode = true;
		}
		else {
			PhotonNetwork.OfflineMode = false;
		}
		// Connecting leads to OnConnectedToMaster, which joins the lobby, and OnJoinedLobby then
		// starts the data.json and web request flow.
		PhotonNetwork.ConnectUsingSettings();
		// MaterialList needs at least four slots, because Start overwrites the first four with
		// materials loaded from Resources.
		MaterialList[0] = Resources.Load("blue", typeof(Material)) as Material;
		MaterialList[1] = Resources.Load("red", typeof(Material)) as Material;
		MaterialList[2] = Resources.Load("yellow", typeof(Material)) as Material;
		MaterialList[3] = Resources.Load("green", typeof(Material)) as Material;
		
    }


	
	public void Team() {

		ColorNo = TeamDropdown.value;
	}
	
	public void LobbyTeam() {
		// plyrlogo is set only in OnJoinedRoom, so this works only after the room is joined, and
		// the dropdown value indexes MaterialList directly.
		plyrlogo.GetComponent<Renderer>().material = MaterialList[TeamDropdown.value];
	}



	public override void OnConnectedToMaster()
	{
        //Lobiye girdir
		PhotonNetwork.JoinLobby();
	}

	public override void OnJoinedLobby()
	{
        // If the file is absent, the error panel is shown and no room is ever joined.
        string path = Path.Combine(Application.dataPath, "data.json");

        if (File.Exists(path))
        {
            // Read the JSON file
            string json = File.ReadAllText(path);

            // Parse the JSON into the PlayerJson class
            PlayerJson playerInfo = JsonUtility.FromJson<PlayerJson>(json);

            // Access the playerId
            StartCoroutine(Upload(playerInfo.gamePlayerId));
            // The token is kept for the Authorization header that GameEnd sends.
            token = playerInfo.token;

        }
        else
        {
            Debug.LogError("JSON file not found at: " + path);
			ErrorUI.SetActive(true);
            ErrorText.text = "Some Files Are Missing Please Verify the Game\r\n";
        }
	
	}
    
    public override void OnJoinedRoom()
	{
        //odaya gir

		JoinButton.SetActive(true);
		// Spawns the lobby logo at a fixed position over the network, and the logo starts with the
		// first material.
		plyrlogo = PhotonNetwork.Instantiate("item", new Vector3(849.1395f, 327.4535f, -248.0786f), Quaternion.identity);
		plyrlogo.GetComponent<Renderer>().material = MaterialList[0];
		roomJoined = true;
		// ReadyCheck reschedules itself every second, and BeReady marks this player ready at once,
		// so entering the room already counts as being ready.
		ReadyCheck();
		BeReady();
	

    }

	IEnumerator Upload(string data)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", data); // Use the gamePlayerId as the value for the "id" key
        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/customGame", form))
        {
            yield return www.SendWebRequest();

            // On failure the room is never joined and the error panel reads "Connection Error".
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
                ErrorUI.SetActive(true);
                ErrorText.text = "Connection Error";
            }
            else
            {
                gameData = JsonUtility.FromJson<GameInfo>(www.downloadHandler.text);
                // The game id from the API names the room, so every player given the same id lands
                // in one room of up to 16.
                PhotonNetwork.JoinOrCreateRoom(gameData.gameId, new RoomOptions { MaxPlayers = 16, IsOpen = true, IsVisible = true }, TypedLobby.Default);
                Debug.Log(gameData.username);
                Debug.Log("Form upload complete!");
            }
        }
    }
private GameInfo gameData;
private string token;

private int rand;

	bool roomJoined;

	private GameObject plyrlogo;

	int mineid;

	/// <summary>
	/// Sends ReadyRpc only from the FindLogo-tagged object this client owns, buffered through the
	/// server so players who join later also receive it; mineid keeps that object's index in the
	/// tag search.
	/// </summary>
	public void BeReady() {

		JoinButton.SetActive(false);
		readybuttonclicked = true;
		logoindex = GameObject.FindGameObjectsWithTag("FindLogo");
        for (int i = 0; i < logoindex.Length; i++)
        {
            if(logoindex[i].GetPhotonView().IsMine) {
				logoindex[i].GetPhotonView().RPC("ReadyRpc",RpcTarget.AllBufferedViaServer);
				mineid = i;
			}
        }
	}

	public GameObject[] logoindex;
	public int readyplayers;

	private bool readybuttonclicked;
	[SerializeField] private bool gameStarted = false;
	/// <summary>
	/// The start test uses the count left by the previous call, because readyplayers is recounted
	/// after it, so a start lags the last ready player by up to a second. Every player in the room
	/// must be ready and there must be at least two. Example: 3 players with 3 ready logos counted
	/// last tick leads to Join, and gameStarted then blocks any further start.
	/// </summary>
	private void ReadyCheck() {
		if(readybuttonclicked) {
		if(gameStarted == false) {
			logoindex = GameObject.FindGameObjectsWithTag("FindLogo");
			if(readyplayers == PhotonNetwork.PlayerList.Length && PhotonNetwork.PlayerList.Length >= 2 && gameStarted == false)
			{
				Join();
				gameStarted = true;
			}
			readyplayers = 0;
			for(int i = 0; i < logoindex.Length; i++) {
				if(logoindex[i].GetComponent<StartPlayerLogo>().Ready) {
					readyplayers++;
				}
			}
			}
		}
		// The /16 matches the room's MaxPlayers, and the method keeps rescheduling itself every
		// second, even after the game has started.
		readyPlayersTXT.text = readyplayers + "/16";
		Invoke("ReadyCheck",1);
	}



    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
       
        base.OnPlayerEnteredRoom(newPlayer);
        
        
    }




	[Space(31)]
	[Header("MatchMaker")]
	public GameObject[] playerIndex;
	[HideInInspector] public bool teamcheckActive;
	public TMP_Text readyPlayersTXT;
	private bool Worked;
	public bool[] TeamAlive;
	private int AliveTeamCount;
	GameObject[] ALLPLAYERS;
	private int playerObjectCount;
	/// <summary>
	/// Spawns at the spawn point of gameData.team, so Upload must have succeeded first. SelectTeam
	/// is buffered so later joiners apply the same team, name and id, and outside the shooting
	/// range the team check in Update turns on three seconds later.
	/// </summary>
	public void Join()
	{

		
		StartCountDown();
		
		UI.SetActive(false);
		roundTXT.gameObject.SetActive(true);
		GameObject spawnedPlayerPrefab = PhotonNetwork.Instantiate("Player", SpawnPoint[gameData.team].position, SpawnPoint[gameData.team].rotation);
		spawnedPlayerPrefab.GetComponent<PlayerMovement>().SpawnPoints = SpawnPoint;
		spawnedPlayerPrefab.GetComponent<PhotonView>().RPC("SelectTeam", RpcTarget.AllBuffered, gameData.team, gameData.username, gameData.userId);
		if(ShootingRange) {
			spawnedPlayerPrefab.GetComponent<PlayerMovement>().ShootingRange = true;	
		}

		if(!ShootingRange) {
				Invoke("TeamCheckDelay", 3);
		}
		
	}
	
		/// <summary>
		/// Only the master client runs the countdown coroutine; other clients change RoundTime only
		/// through the ReduceTime RPC.
		/// </summary>
		public void StartCountDown() {
		if(PhotonNetwork.IsMasterClient) {
		StartCoroutine("LoseTime");
		roundTXT.text = RoundTime.GetValue().ToString();
		}
	}
	
	IEnumerator LoseTime() {
		while(true) {
		yield return new WaitForSeconds(1);
		// Buffered, so a client joining later replays every earlier decrement and reaches the same
		// remaining time.
		photonView.RPC("ReduceTime", RpcTarget.AllBuffered);
		}
		
	}
	
	[PunRPC]
	void ReduceTime() {
		// Every client, the master included, decrements its own copy here, and the value may drop
		// below zero, which Update treats as time up.
		RoundTime.SetValue(RoundTime.GetValue() - 1);
		roundTXT.text = RoundTime.GetValue().ToString();
	}
	

	void TeamCheckDelay() {
		teamcheckActive = true;

	}
 

    void Update()
    {
		// On the master, once 100 or more bullet holes exist, the first one found is destroyed
		// each frame, so the count falls by one per frame.
		if(PhotonNetwork.IsMasterClient) {
			var arr = GameObject.FindGameObjectsWithTag("bulletHole");
		if(arr.Length >= 100) {
		PhotonNetwork.Destroy(arr[0]);
		}
		}


		// After twelve scored rounds GameEnd posts the totals, and gameEnded keeps it from
		// starting a second time.
		if(Round.GetValue() >= 12 && !gameEnded) {
			gameEnded = true;
			StartCoroutine(GameEnd());
		}
		// The winning highlight fades at 0.5 per second, so a weight of 1 from winningColor
		// reaches 0 after two seconds.
		foreach (var obj in WinningVolume)
		{
		obj.weight = Mathf.MoveTowards(obj.weight, 0, 0.5f * Time.deltaTime);
		}
		if(Input.GetKeyDown(KeyCode.J)) {
			photonView.RPC("TeamWinsv", RpcTarget.AllBufferedViaServer, 0, false);
		}

		
		
		if(teamcheckActive) {
			roundTXT.text = RoundTime.GetValue().ToString();
			playerIndex = GameObject.FindGameObjectsWithTag("FindPlayer");
			
			// TeamAlive needs at least four entries and is rebuilt every frame from players whose
			// ColorList is 0 to 3 and who are not dead.
			AliveTeamCount = 0;
			TeamAlive[0] = false;
			TeamAlive[1] = false;
			TeamAlive[2] = false;
			TeamAlive[3] = false;
			foreach (GameObject obj in playerIndex)
			{	
				for(int i = 0; i < 4; i++){

					if(obj.GetComponent<PlayerMovement>().ColorList == i && !obj.GetComponent<PlayerMovement>().IsDead){
					TeamAlive[i] = true;
					}

				}
			
			}
			foreach (bool value in TeamAlive)
        	{
            	if (value)
           		 {
               	AliveTeamCount++;
           		 }
        	}	
			// Only the master ends a round: when time reaches zero, or when at most one team is
			// alive and there is more than one player object. teamcheckActive then stays false for
			// three seconds, so one round end fires once. Example: players on teams 0 and 1 with
			// team 1 dead gives AliveTeamCount 1 and StartNewRound(0, false).
			if(PhotonNetwork.IsMasterClient && ((AliveTeamCount <= 1 && playerIndex.Length != 1) || RoundTime.GetValue() <= 0)) {
				teamcheckActive = false;
				Invoke("TeamCheckDelay", 3);
				if(RoundTime.GetValue() <= 0) {
					// With timefinish true, StartNewRound skips the highlight and TeamWinsv skips
					// the round award, so winner 0 earns nothing here.
					StartCoroutine(StartNewRound(0, true)); }
				else {
				// If no team is alive, this loop starts nothing and the check runs again after
				// three seconds.
				for(int i = 0; i < TeamAlive.Length; i++) {
					if(TeamAlive[i] == true) {
					StartCoroutine(StartNewRound(i, false));
																												}
															}
				}
			}

		}
    }


    /// <summary>
    /// Highlights the winner on all clients and waits one real-time second. It then respawns every
    /// player and sends TeamWinsv once per player, and the PuanDelay guard lets only the first of
    /// those calls score.
    /// </summary>
    IEnumerator StartNewRound(int winner, bool timefinish)
	{
		if(!timefinish) {
		photonView.RPC("winningColor", RpcTarget.All, winner);
		}
    yield return new WaitForSecondsRealtime(1);
		ALLPLAYERS = GameObject.FindGameObjectsWithTag("FindPlayer");
		foreach(GameObject plyr in ALLPLAYERS) {
            // Sliding and crouching are turned off on each player locally before its respawn RPC
            // goes out.
            plyr.GetComponent<PlayerSlidingAndCrouching>().enabled = false;
            plyr.GetPhotonView().RPC("RespawnRpc", RpcTarget.All);
			photonView.RPC("TeamWinsv", RpcTarget.AllBufferedViaServer, winner, timefinish);
		}
	}

	

	[PunRPC]
	public void winningColor(int winner) {
		WinningVolume[winner].weight = 1f;	
	}


	[PunRPC]
	public void TeamWinsv(int winner, bool timefinish) {
		// PuanDelay is false for four seconds after a call, so repeats in that window score
		// nothing, though each call still starts WinDelay again.
		if(PuanDelay) {

			int killerCheckpoint = 0;
			// killerCheckpoint counts how many teams share the top kill count, and only a sole
			// leader with at least one kill gets the extra 2 points. Example: kills 3, 5, 5, 0
			// give a count of 2 and no bonus, while 0, 4, 1, 2 give team 1 the bonus.
			MostKills = FindMaxNumber(BlueTeamKills.GetValue(), RedTeamKills.GetValue(), YellowTeamKills.GetValue(), GreenTeamKills.GetValue());
			if(MostKills == BlueTeamKills.GetValue()) {
				KillerTeam = 0;
				killerCheckpoint++;
				
			}
			if(MostKills == RedTeamKills.GetValue()) {
				KillerTeam = 1;
				killerCheckpoint++;
			}
			if(MostKills == YellowTeamKills.GetValue()) {
				KillerTeam = 2;
				killerCheckpoint++;
			}
			if(MostKills == GreenTeamKills.GetValue()) {
				KillerTeam = 3;
				killerCheckpoint++;
			}
			// Bullet holes are cleared at every scored round end, and the round time is reset to
			// its starting length.
			GameObject[] bulletsarr = GameObject.FindGameObjectsWithTag("bulletHole");
			foreach (GameObject bullet in bulletsarr)
        	{
            	PhotonNetwork.Destroy(bullet);
        	}
		RoundTime.SetValue(orginalTime);
		if(!timefinish) {
		switch(winner) {
			case 0:
			BlueTeamWins.SetValue(BlueTeamWins.GetValue() + 2);
			break;
			case 1:
			RedTeamWins.SetValue(RedTeamWins.GetValue() + 2);
			break;
			case 2:
			YellowTeamWins.SetValue(YellowTeamWins.GetValue() + 2);
			break;
			case 3:
			GreenTeamWins.SetValue(GreenTeamWins.GetValue() + 2);
			break;
		}
		}

		
		if(MostKills != 0 && killerCheckpoint == 1) {
			switch(KillerTeam) {
			case 0:
			BlueTeamWins.SetValue(BlueTeamWins.GetValue() + 2);
			break;
			case 1:
			RedTeamWins.SetValue(RedTeamWins.GetValue() + 2);
			break;
			case 2:
			YellowTeamWins.SetValue(YellowTeamWins.GetValue() + 2);
			break;
			case 3:
			GreenTeamWins.SetValue(GreenTeamWins.GetValue() + 2);
			break;
		}
		}

		// Round advances even when time ran out, and Update's twelve-round check reads this value.
		Round.SetValue(Round.GetValue() + 1);
		BlueTeamKills.SetValue(0);
		RedTeamKills.SetValue(0);
		YellowTeamKills.SetValue(0);
		GreenTeamKills.SetValue(0);

		MostKills = 0;
		KillerTeam = 0;
		}
		StartCoroutine(WinDelay());
	}


	bool PuanDelay = true;
	bool gameEnded;
	IEnumerator WinDelay() {
		PuanDelay = false;
		
		yield return new WaitForSecondsRealtime(4f);
		PuanDelay = true;
		
	}


int MostKills;
int KillerTeam;
	 /// <summary>
	 /// Returns the largest of four ints; on ties the result is the same whichever argument holds
	 /// it.
	 /// </summary>
	 int FindMaxNumber(int a, int b, int c, int d)
    {
        int max = a;
        if (b > max)
            max = b;
        if (c > max)
            max = c;
        if (d > max)
            max = d;
        return max;
    }

public override void OnDisconnected(DisconnectCause cause)
{
    base.OnDisconnected(cause);
}

/// <summary>
/// Leaving the room or lobby, or failing to join or create a room, shows the error panel with
/// "Connection Lost".
/// </summary>
public override void OnLeftRoom()
{
	ErrorUI.SetActive(true);
	ErrorText.text = "Connection Lost" + "\r\n";

}
public override void OnLeftLobby()
{
    ErrorUI.SetActive(true);
	ErrorText.text = "Connection Lost" + "\r\n";
}
public override void OnJoinRoomFailed(short returnCode, string message)
{
    base.OnJoinRoomFailed(returnCode, message);
    ErrorUI.SetActive(true);
	ErrorText.text = "Connection Lost" + "\r\n";

}
public override void OnCreateRoomFailed(short returnCode, string message)
{
    base.OnCreateRoomFailed(returnCode, message);
    ErrorUI.SetActive(true);
	ErrorText.text = "Connection Lost" + "\r\n";
}



/// <summary>
/// Posts the four win totals with gameData's game and user ids and the bearer token read from
/// data.json, so gameData must already be set, then logs the response body.
/// </summary>
IEnumerator GameEnd()
{   
    //Game Over
	
    WWWForm form = new WWWForm();
    form.AddField("team1Point", BlueTeamWins.GetValue());
    form.AddField("team2Point", RedTeamWins.GetValue());
    form.AddField("team3Point", YellowTeamWins.GetValue());
    form.AddField("team4Point", GreenTeamWins.GetValue());
    form.AddField("gameId", gameData.gameId);
    form.AddField("userId", gameData.userId);
    using (UnityWebRequest www = UnityWebRequest.Post("http://localhost:3000/api/game/training", form))
    {
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error);
            ErrorUI.SetActive(true);
		
        }
        else
        {
            ErrorUI.SetActive(true);
        }
        Debug.Log(www.downloadHandler.text);
    }
}






}

/// <summary>
/// JsonUtility fills these public fields by matching JSON key names exactly, and fields with no
/// matching key keep their default values.
/// </summary>
[Serializable]
public class JsonInfo
{
    public string ticketId;
    public string gameType;
}

[Serializable]
public class PlayerJson
{
    public string gamePlayerId;
    public string gameType;
    public string token;
}

/// <summary>
/// team indexes SpawnPoint and is sent with SelectTeam, while gameId names the room.
/// </summary>
[Serializable]
public class GameInfo
{
  
   public string gameId;
    public string Id;
    public string username;
    public int team;
    public bool status;
    public string userId;
}
