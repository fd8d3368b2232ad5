/*
 * Runs a Photon PUN match flow and the networked objects used during play. MPMainMenu joins a
 * random room tagged with the "game" property, or creates one if the join fails, then loads the
 * MPLobby scene. MPLobby spawns the local player and counts down 15 seconds. After that the master
 * client starts the match for everyone, and a client alone in the room goes back to single player.
 * In play, the master client runs physics, pickups, shots and bullet hits. Other clients set
 * bodies kinematic, ease toward streamed poses and apply results sent by RPC. Managers share state
 * through static instance fields set in Awake.
 */
using garlavio.ad;
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Swaps level prefabs: each change makes a fresh copy, animates the old copy out and the new one
/// in, and cross-fades the background sprite.
/// </summary>
public class MPLevelChanger : MonoBehaviour
{
	[SerializeField]
	private LevelInfo mainMenuLevel;
	/// <summary>
	/// Null until the first change. After that it is the shown copy, which the next change
	/// destroys.
	/// </summary>
	public LevelInfo currentLevel;
	[SerializeField]
	private SpriteRenderer backgroundSprite;
	public static MPLevelChanger instance;
	/// <summary>
	/// Only ChangeLevel(int, int) updates this. Calling the LevelInfo overload directly leaves the
	/// old index.
	/// </summary>
	public int idLevel;
	private Vector3 movePos;

	[SerializeField]
	public List<LevelInfo> levels = new List<LevelInfo>();

	public void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The id is a direct index into levels, so it must be from 0 to levels.Count - 1.
	/// </summary>
	public void ChangeLevel(int id, int viewID)
	{
		idLevel = id;
		LevelInfo level = levels[id];
		ChangeLevel(level, viewID);
	}

	/// <summary>
	/// Wraps to the first level and leaves idLevel alone. With 3 levels and idLevel 2, next is 3,
	/// which is at least 3, so 0 is returned.
	/// </summary>
	public int GetNextLevel()
	{
		int next = idLevel + 1;
		if (next >= levels.Count)
		{
			next = 0;
		}
		return next;
	}

	public void MainMenu()
	{
	}

	/// <summary>
	/// The copy stays inactive until IChangeLevel runs a frame later. In that time it gets the
	/// caller's viewID, so every client can address the same view. The level and background
	/// coroutines run side by side.
	/// </summary>
	public void ChangeLevel(LevelInfo level, int viewID)
	{
		GameObject copy = Instantiate(level.gameObject);
		copy.SetActive(false);
		LevelInfo newLevel = copy.GetComponent<LevelInfo>();
		newLevel.GetComponent<PhotonView>().viewID = viewID;
		newLevel.RequestOwnerShip();
		GameObject player = MPGame.instance.player;
		player.GetComponent<CharacterParts>().Reset();
		StartCoroutine(IChangeLevel(newLevel));
		StartCoroutine(IChangeBackground(newLevel));
	}

	private IEnumerator IChangeLevel(LevelInfo level)
	{
		yield return null;
		// On the first level there is nothing to hide, so the copy is shown at once and the
		// one-second wait is skipped.
		if (currentLevel == null)
		{
			level.gameObject.SetActive(true);
			level.anim.Play("ShowLevel");
			currentLevel = level;
			yield break;
		}
		// Both animations play together. The old copy is destroyed only after one second.
		currentLevel.anim.Play("HideLevel");
		level.gameObject.SetActive(true);
		level.anim.Play("ShowLevel");
		yield return new WaitForSeconds(1f);
		Destroy(currentLevel.gameObject);
		currentLevel = level;
	}

	/// <summary>
	/// Fades by 0.03 per physics step. Starting from 1, the loop runs 34 steps each way, about 0.7
	/// s at Unity's default 0.02 s fixed step.
	/// </summary>
	private IEnumerator IChangeBackground(LevelInfo level)
	{
		Color color = Color.white;
		float i = 1f;
		while (i > 0f)
		{
			color.a = i;
			backgroundSprite.color = color;
			yield return new WaitForFixedUpdate();
			i -= 0.03f;
		}
		// The loop stops just past zero, so alpha is forced to exactly 0. The sprite is swapped
		// only while it is invisible.
		color.a = 0f;
		backgroundSprite.color = color;
		backgroundSprite.sprite = level.backgroundSprite;
		i = 0f;
		while (i < 1f)
		{
			color.a = i;
			backgroundSprite.color = color;
			yield return new WaitForFixedUpdate();
			i += 0.03f;
		}
		// Sets exactly full opacity, since the rising loop stops just short of or past 1.
		color.a = 1f;
		backgroundSprite.color = color;
		yield break;
	}
}
/// <summary>
/// Waits in the lobby scene for 15 seconds, then either starts the networked level on every client
/// or drops a lone player back to single player.
/// </summary>
public class MPLobby : Photon.MonoBehaviour
{public enum GameState
	{
		WaitingPlayers,
		Starting,
		Loading
	}

	/// <summary>
	/// Loading blocks the start checks in Update from firing again once a start is under way.
	/// </summary>
	public GameState gameState;
	public static MPLobby instance;
	public GameObject player;
	/// <summary>
	/// Counts up to 15. On each player connection, the master client overwrites this value on every
	/// client through RPCSendTime.
	/// </summary>
	private float gameStartTimer;
	[HideInInspector]
	public float gameTime;
	[Header("UI")]
	[SerializeField]
	private Text timerLabel;
	[SerializeField]
	private Text waitingPlayers;
	[SerializeField]
	private Timer timer;
	[SerializeField]
	private Text gameTimer;
	[SerializeField]
	private FadeGroup gameUI;
	[SerializeField]
	private Stick joyStick;
	public List<GameObject> skins = new List<GameObject>();

	private void Awake()
	{
		instance = this;
		// The saved "Skin" index picks the prefab, and 0 is used when the key is unset. PUN loads
		// the prefab by name. The spawn height rises 5 per unit of countOfPlayers, so a count of 2
		// gives y = 20.
		player = PhotonNetwork.Instantiate(skins[PlayerPrefs.GetInt("Skin")].name, new Vector3(0f, 10 + PhotonNetwork.countOfPlayers * 5, 0f), Quaternion.identity, 0);
		player.GetComponent<MPCharacterController>().joyStick = joyStick;
		PhotonNetwork.player.SetTeam(PunTeams.Team.none);
	}

	private void Start()
	{
		gameUI.UnFade(0.02f);
	}

	public void Update()
	{
		// On the master client, L sends the start RPC at once, skipping the countdown.
		if (PhotonNetwork.isMasterClient && Input.GetKeyDown(KeyCode.L))
		{
			photonView.RPC("RPCStartGame", PhotonTargets.AllBuffered, new object[0]);
		}
		// Shows whole seconds left. After 3.4 s, (int)11.6 prints 11.
		if (gameStartTimer < 15f)
		{
			gameStartTimer += Time.deltaTime;
			waitingPlayers.text = "WAITING PLAYERS \n" + (int)(15f - gameStartTimer) + "s";
		}
		// Every client runs this check. A client seeing fewer than 2 players leaves on its own.
		// With 2 or more, only the master sends the buffered start, so players joining later also
		// receive it.
		if (gameStartTimer >= 15f && gameState != GameState.Loading)
		{
			PhotonPlayer[] playerList = PhotonNetwork.playerList;
			if (playerList.Length < 2)
			{
				gameState = GameState.Loading;
				this.StartSinglePlayer();
				return;
			}
			if (PhotonNetwork.isMasterClient)
			{
				photonView.RPC("RPCStartGame", PhotonTargets.AllBuffered, new object[0]);
				gameState = GameState.Loading;
			}
		}
	}

	/// <summary>
	/// Turns physics on and stops the reset for every object tagged Player, whatever arguments are
	/// passed.
	/// </summary>
	public void PlayersState(bool actived, int levelID = 0)
	{
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		for (int i = 0; i < players.Length; i++)
		{
			players[i].GetComponent<MPPhysicsController>().EnablePhysics();
			players[i].GetComponent<CharacterParts>().StopReset();
		}
	}

	[PunRPC]
	public void RPCStartGame()
	{
		StartCoroutine(IStartGame());
	}

	/// <summary>
	/// Shows the loading screen, waits 2 s, closes the room to new joiners, then loads MPLevel_1
	/// through PUN.
	/// </summary>
	private IEnumerator IStartGame()
	{
		Loading.instance.Show();
		yield return new WaitForSeconds(2f);
		PhotonNetwork.room.IsOpen = false;
		PhotonNetwork.LoadLevel("MPLevel_1");
		yield break;
	}

	[PunRPC]
	public void RPCStartingGame()
	{
		StartingGame();
	}

	/// <summary>
	/// Swaps the waiting label for the timer label.
	/// </summary>
	public void StartingGame()
	{
		gameState = GameState.Starting;
		timerLabel.gameObject.SetActive(true);
		waitingPlayers.gameObject.SetActive(false);
	}

	public void StartSinglePlayer()
	{
		StartCoroutine(IStartSinglePlayer());
	}

	/// <summary>
	/// Leaves the room and stores AutoStartSingle = 1 in PlayerPrefs before loading MainMenu_2.
	/// </summary>
	private IEnumerator IStartSinglePlayer()
	{
		Loading.instance.Show();
		yield return new WaitForSeconds(2f);
		PhotonNetwork.LeaveRoom(true);
		PlayerPrefs.SetInt("AutoStartSingle", 1);
		SceneManager.LoadScene("MainMenu_2");
		yield break;
	}

	/// <summary>
	/// Only the master client acts here. The RPC sits inside the loop, so the timer goes to all
	/// clients once per player in the list.
	/// </summary>
	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			Debug.Log("OnPhotonPlayerConnected");
			PhotonPlayer[] playerList = PhotonNetwork.playerList;
			for (int i = 0; i < playerList.Length; i++)
			{
				Debug.Log("Player ID: " + playerList[i].ID);
				photonView.RPC("RPCSendTime", PhotonTargets.All, new object[] { gameStartTimer });
			}
		}
	}

	/// <summary>
	/// Only logs the remaining player IDs. Nothing else changes.
	/// </summary>
	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			Debug.Log("OnPhotonPlayerDisconnected");
			PhotonPlayer[] playerList = PhotonNetwork.playerList;
			for (int i = 0; i < playerList.Length; i++)
			{
				Debug.Log("Player ID: " + playerList[i].ID);
			}
		}
	}

	[PunRPC]
	public void RPCSendTime(float time)
	{
		gameStartTimer = time;
	}
}
/// <summary>
/// Starts matchmaking as soon as it wakes and again on connecting to the master server. It loads
/// the lobby scene once a room is joined.
/// </summary>
public class MPMainMenu : MonoBehaviour, IPunCallbacks
{
	private static string gameVersion = "0.1";

	[Header("UI")]
	[SerializeField]
	private InputField roomName;
	[SerializeField]
	private Toggle isOpen;
	private int maxPlayers = 4;

	private void Awake()
	{
		try
		{
			// The banner call is wrapped so any exception it throws is dropped and matchmaking
			// still starts.
			AdsMaster.ShowBanner(null);
		}
		catch (Exception)
		{
		}
		this.QuickMatch();
	}

	public void QuickMatch()
	{
		StartCoroutine(IQuickMatch());
	}

	/// <summary>
	/// Passing 0 as the expected max players means no player-count filter. The result arrives
	/// through OnJoinedRoom or OnPhotonRandomJoinFailed.
	/// </summary>
	private IEnumerator IQuickMatch()
	{
		Hashtable customRoomProperties = new Hashtable {
			{ "game", "stickman3" }
		};
		PhotonNetwork.JoinRandomRoom(customRoomProperties, 0);
		yield return null;
	}

	/// <summary>
	/// Creates a room named from the input field, for up to maxPlayers, tagged with the same "game"
	/// value that QuickMatch filters on.
	/// </summary>
	public void CreateGame()
	{
		RoomOptions roomOptions = new RoomOptions();
		// Unticked, the room is hidden but open, so it can only be joined by its name.
		roomOptions.IsOpen = true;
		roomOptions.IsVisible = isOpen.isOn;
		roomOptions.MaxPlayers = (byte)maxPlayers;
		roomOptions.CustomRoomProperties = new Hashtable
		{
			{ "game", "stickman3" }
		};
		TypedLobby typedLobby = new TypedLobby();
		PhotonNetwork.CreateRoom(roomName.text, roomOptions, typedLobby);
	}

	/// <summary>
	/// Joins only the room whose name matches the typed text exactly.
	/// </summary>
	public void JoinToContreteGame()
	{
		PhotonNetwork.JoinRoom(roomName.text);
	}

	public void OnConnectedToMaster()
	{
		this.QuickMatch();
	}

	public void OnConnectedToPhoton()
	{
	}

	public void OnConnectionFail(DisconnectCause cause)
	{
	}

	public void OnCreatedRoom()
	{
	}

	public void OnCustomAuthenticationFailed(string debugMessage)
	{
	}

	public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
	{
	}

	public void OnDisconnectedFromPhoton()
	{
	}

	public void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
	}

	public void OnJoinedLobby()
	{
	}

	/// <summary>
	/// PhotonNetwork.LoadLevel moves this client into the lobby scene right after the join.
	/// </summary>
	public void OnJoinedRoom()
	{
		Debug.Log("Joined to room");
		PhotonNetwork.LoadLevel("MPLobby");
	}

	public void OnLeftLobby()
	{
	}

	public void OnLeftRoom()
	{
	}

	public void OnLobbyStatisticsUpdate()
	{
	}

	public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
	}

	public void OnOwnershipRequest(object[] viewAndPlayer)
	{
	}

	public void OnOwnershipTransfered(object[] viewAndPlayers)
	{
	}

	public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
	}

	public void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
	{
	}

	public void OnPhotonInstantiate(PhotonMessageInfo info)
	{
	}

	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
	}

	public void OnPhotonMaxCccuReached()
	{
	}

	public void OnPhotonPlayerActivityChanged(PhotonPlayer otherPlayer)
	{
	}

	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
	}

	public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
	}

	/// <summary>
	/// No matching room was found, so a visible 4-player room is created. It is named "Room" plus a
	/// number from 0 to 99999, as Random.Range excludes the int upper bound.
	/// </summary>
	public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.IsOpen = true;
		roomOptions.IsVisible = true;
		roomOptions.MaxPlayers = 4;
		roomOptions.PublishUserId = true;
		roomOptions.CustomRoomProperties = new Hashtable
		{
			{ "game", "stickman3" }
		};
		TypedLobby typedLobby = new TypedLobby();
		PhotonNetwork.CreateRoom("Room" + UnityEngine.Random.Range(0, 100000), roomOptions, typedLobby);
	}

	public void OnReceivedRoomListUpdate()
	{
	}

	public void OnUpdatedFriendList()
	{
	}

	public void OnWebRpcResponse(OperationResponse response)
	{
	}
}
/// <summary>
/// The master client simulates this body and streams its pose. Other clients make it kinematic and
/// ease toward the last pose received.
/// </summary>
public class MPSyncObject : Photon.MonoBehaviour
{
	private Rigidbody2D rb;
	public Vector2 pos = Vector2.zero;
	public float rot;

	private void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
		// Request mode lets other clients ask this view for ownership.
		photonView.ownershipTransfer = OwnershipOption.Request;

		if (!PhotonNetwork.isMasterClient)
		{
			rb.isKinematic = true;
		}
	}

	/// <summary>
	/// The reader must take values in the same order and types as the writer: a Vector2 position,
	/// then a float rotation.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(rb.position);
			stream.SendNext(rb.rotation);
		}
		else
		{
			pos = (Vector2)stream.ReceiveNext();
			rot = (float)stream.ReceiveNext();
		}
	}

	/// <summary>
	/// Each frame it closes a fixed share of the gap, 15 × fixedDeltaTime. At 0.02 s that is 0.3,
	/// so a 10-unit gap shrinks to 7.
	/// </summary>
	private void Update()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			Vector3 newPos = Vector3.Lerp(rb.position, pos, Time.fixedDeltaTime * 15);
			rb.MovePosition(newPos);
			float newRot = Mathf.Lerp(rb.rotation, rot, Time.fixedDeltaTime * 15);
			rb.MoveRotation(newRot);
		}
	}
}
/// <summary>
/// Once picked up, it fires on a fixed interval. Only the master client spawns bullets, but every
/// client plays the muzzle effect.
/// </summary>
public class MPAutomatic : MPWeapon
{
	public int bullets;
	public float shootingSpeed;
	public float recoil;
	public float bulletSpeed;
	public Transform shootingPos;
	/// <summary>
	/// Unscaled time keeps the fire rate the same when Time.timeScale changes.
	/// </summary>
	private float timerToShoot;
	private float timerToPickUp;
	private Rigidbody2D parentRb;
	[SerializeField]
	private ParticleSystem shootEffect;
	public Vector2 pos = Vector2.zero;
	public float rot;

	private void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
		if (!PhotonNetwork.isMasterClient)
		{
			rb.isKinematic = true;
		}
	}

	/// <summary>
	/// With shootingSpeed 0.1, a shot happens on the first physics step where the timer reaches
	/// 0.1. The timer then resets to 0.
	/// </summary>
	private void FixedUpdate()
	{
		if (allowShoot)
		{
			timerToShoot += Time.fixedUnscaledDeltaTime;
			if (timerToShoot >= shootingSpeed && allowShoot)
			{
				timerToShoot = 0f;
				if(PhotonNetwork.isMasterClient)
					Shoot();

				if (shootEffect != null)
				{
					shootEffect.Play();
				}
			}
		}
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(rb.position);
			stream.SendNext(rb.rotation);
		}
		else
		{
			pos = (Vector2)stream.ReceiveNext();
			rot = (float)stream.ReceiveNext();
		}
	}

	private void Update()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			Vector3 newPos = Vector3.Lerp(rb.position, pos, Time.fixedDeltaTime * 15);
			rb.MovePosition(newPos);
			float newRot = Mathf.Lerp(rb.rotation, rot, Time.fixedDeltaTime * 15);
			rb.MoveRotation(newRot);
		}
	}

	/// <summary>
	/// Called on the master client by MPPickupTrigger. isUsed blocks a second pickup. The weapon is
	/// parented locally first, then every client is told the holder's viewID.
	/// </summary>
	public override void WeaponSelected(PhotonView player)
	{
		base.WeaponSelected(player);
		if (!isUsed)
		{
			pickUpTrigger.gameObject.SetActive(false);
			allowShoot = true;
			owner = player;
			ParentWeapon();

			photonView.RPC("RPCWeaponSelected", PhotonTargets.All, new object[] { player.viewID });
		}
	}

	/// <summary>
	/// Snaps the weapon to the upper right hand, turns it -90° about z and parents it with its
	/// world pose kept. It then sets localPosition to offset and registers itself in the owner's
	/// MPCharacterWeapons.
	/// </summary>
	public void ParentWeapon()
	{
		if (!isUsed)
		{
			isUsed = true;
			CharacterParts parts = owner.transform.root.GetComponent<CharacterParts>();
			MPCharacterWeapons wrs = owner.transform.root.GetComponent<MPCharacterWeapons>();

			transform.position = parts.rightHandUpper.transform.position;
			transform.rotation = parts.rightHandUpper.transform.rotation;
			transform.rotation *= Quaternion.Euler(0f, 0f, -90f);

			transform.SetParent(parts.rightHandUpper.transform, true);
			transform.localPosition = offset;
			GetComponent<Rigidbody2D>().isKinematic = true;
			parentRb = parts.rightHandUpper;
			isUsed = true;
			allowShoot = true;
			pickUpTrigger.SetActive(false);

			wrs.weapon = this;
			wrs.usedWeapon = true;
		}
	}

	/// <summary>
	/// The master client has already parented the weapon in WeaponSelected, so only other clients
	/// find the owner here and parent it.
	/// </summary>
	[PunRPC]
	void RPCWeaponSelected(int viewID)
	{
		if (!PhotonNetwork.isMasterClient)
		{
			pickUpTrigger.gameObject.SetActive(false);
			owner = PhotonView.Find(viewID);
			ParentWeapon();
		}
	}

	/// <summary>
	/// Spawns a networked bullet rotated by 180 plus the angle of dir. The recoil pushes the hand
	/// along right plus up.
	/// </summary>
	public void Shoot()
	{
		Vector3 dir = shootingPos.position - transform.right * bulletSpeed;
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

		Debug.Log(transform.rotation);
		// The instantiation data order is speed, then owner id. MPBullet.Start reads indexes 0 and
		// 1 as float and int.
		GameObject obj = PhotonNetwork.Instantiate("Bullet", shootingPos.position, Quaternion.Euler(0f, 0f, 180 + angle), 0, new object[] { bulletSpeed, owner.ownerId });
		Rigidbody2D rigid = obj.GetComponent<Rigidbody2D>();
		// Stops the new bullet from hitting the weapon that fired it.
		Physics2D.IgnoreCollision(rigid.GetComponent<Collider2D>(), GetComponent<Collider2D>());
		GameCamera.instance.Shake(2f);
		if (parentRb != null)
		{
			parentRb.AddForce((transform.right + Vector3.up) * recoil);
		}
	}
}
public class MPBullet : Photon.MonoBehaviour
{
	public LayerMask damagedLayers;
	public GameObject explode;
	bool isUsed = false;
	public int idOwner;

	private Quaternion lastRotation;

	private void Start()
	{
		// The force is applied once at Start. A higher bulletSpeed gives a proportionally faster
		// bullet, depending on the Rigidbody2D mass.
		GetComponent<Rigidbody2D>().AddForce(transform.right * (float)photonView.instantiationData[0]);
		idOwner = (int)photonView.instantiationData[1];

	}

	private void Update()
	{
		lastRotation = transform.rotation;
	}

	/// <summary>
	/// Only the master client decides hits. isUsed makes a bullet resolve only once, even if it
	/// touches several colliders.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (PhotonNetwork.isMasterClient && !isUsed)
		{
			isUsed = true;
			// Turns the layer into a mask bit to test against damagedLayers. Layer 8 becomes 256.
			int layer = 1 << collision.gameObject.layer;

			if ((damagedLayers & layer) == 0)
			{
				photonView.RPC("RPCDestroy", PhotonTargets.All, new object[] {collision.contacts[0].point, collision.contacts[0].normal});
			}
			else
			{
				// A hit on a damaged layer deals 25 to the root's MPCharacterParams, credited to
				// idOwner. The root's viewID goes along so each client can tint the effect.
				Transform transform = collision.gameObject.transform.root;
				transform.GetComponent<MPCharacterParams>().Damage(25, idOwner);

				photonView.RPC("RPCSpawnHitEffect", PhotonTargets.All, new object[] { collision.contacts[0].point, transform.GetComponent<PhotonView>().viewID });
			}
		}
	}

	[PunRPC]
	void RPCSpawnHitEffect(Vector2 pos, int viewID)
	{
		// Runs on every client. It spawns a pooled hit effect and tints it with the victim's
		// CharacterColor if one exists. Then it destroys that client's copy of the bullet.
		GameObject o = PoolManager.SpawnObject((GameObject)Resources.Load("Effects/PlayerHit"));

		o.transform.position = pos;
		// lastRotation is saved in the latest Update on this client, so the effect faces the way
		// the local copy was flying.
		o.transform.rotation = Quaternion.Euler(-lastRotation.eulerAngles.z, 90f, 0f);

		ParticleSystem.MainModule main = o.GetComponent<ParticleSystem>().main;
		CharacterColor cc = PhotonView.Find(viewID).GetComponent<CharacterColor>();
		if (cc != null)
		{
			main.startColor = cc.characterColor;
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Places sparks facing along the contact normal, flipped 180° about x. A zero-length circle
	/// cast of radius 1 finds nearby Explodables to fragment and explode.
	/// </summary>
	[PunRPC]
	void RPCDestroy(Vector2 pos, Vector2 norm)
	{
		GameObject o = PoolManager.SpawnObject((GameObject)Resources.Load("Effects/Sparks"));
		o.transform.position = pos;
		o.transform.rotation = Quaternion.LookRotation(norm);
		o.transform.rotation *= Quaternion.Euler(180f, 0f, 0f);

		RaycastHit2D[] hit = Physics2D.CircleCastAll(pos, 1, Vector2.up, 0);
		foreach (RaycastHit2D h in hit)
		{
			Explodable exp = h.transform.gameObject.GetComponent<Explodable>();
			if (exp != null)
			{
				exp.fragmentInEditor();
				exp.explode();
			}
		}
		Destroy(this.gameObject);
	}
}
/// <summary>
/// Lets living characters on triggerMask layers pick up the linked weapon. Only the master client
/// hands it over.
/// </summary>
public class MPPickupTrigger : MonoBehaviour
{
	[SerializeField]
	private LayerMask triggerMask;
	[SerializeField]
	private MPWeapon weapon;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (((triggerMask) & (1 << collision.gameObject.layer)) != 0)
		{
			MPCharacterParams characterParams = collision.gameObject.transform.root.GetComponent<MPCharacterParams>();
			// Objects without MPCharacterParams are not filtered out here. Only a character
			// flagged isDeath is ignored.
			if (characterParams != null && characterParams.isDeath)
				return;

			PhotonView player = collision.transform.root.GetComponent<PhotonView>();
			if (PhotonNetwork.isMasterClient)
			{
				weapon.WeaponSelected(player);
			}
		}
	}
}
/// <summary>
/// Local, non-networked rocket blast. Everything within radius 5 is checked for Explodables and
/// CharacterParams, and each character found takes 10 damage credited to owner.
/// </summary>
public class MPRocket : MonoBehaviour
{
	public LayerMask damagedLayers;
	public Nickname owner;

	private void OnCollisionEnter2D(Collision2D collision)
	{
		GameCamera.instance.Shake(20f);

		PoolManager.ReleaseObject(this.gameObject);
		Collider2D[] partsInExpZone = Physics2D.OverlapCircleAll(transform.position, 5f);

		GameObject o = PoolManager.SpawnObject((GameObject)Resources.Load("Effects/Explosion"));
		o.transform.position = transform.position;
		foreach (Collider2D c in partsInExpZone)
		{
			Explodable exp = c.gameObject.GetComponent<Explodable>();
			if(exp != null)
			{
				exp.fragmentInEditor();
				exp.explode();
			}
			Transform root = c.gameObject.transform.root;
			CharacterParams cp = root.GetComponent<CharacterParams>();
			if(cp != null)
			{
				cp.Damage(10, owner);
				GameObject hit = PoolManager.SpawnObject((GameObject)Resources.Load("Effects/PlayerHit"));
				hit.transform.position = c.transform.position;
				ParticleSystem.MainModule main = hit.GetComponent<ParticleSystem>().main;
				main.startColor = root.GetComponent<CharacterColor>().characterColor;
			}
		}

		// A second query runs after the explosions. Force 5000 goes only to colliders whose name
		// contains "piece".
		partsInExpZone = Physics2D.OverlapCircleAll(transform.position, 5f);
		foreach (Collider2D c in partsInExpZone)
		{
			if (c.name.Contains("piece"))
			{
				c.GetComponent<Rigidbody2D>().AddExplosionForce(5000f, transform.position, 5f);
			}
		}
	}
}
/// <summary>
/// Local pickup weapon built on Weapon and CharacterWeapons, not on the networked MPWeapon path.
/// </summary>
public class MPRocketLauncher : Weapon
{
	public int bullets;
	public float shootingSpeed;
	public float recoil;
	public float bulletSpeed;
	public Transform shootingPos;
	private float timerToShoot;
	private float timerToPickUp;
	private Rigidbody2D parentRb;

	[SerializeField]
	private ParticleSystem shootEffect;

	private void FixedUpdate()
	{
		// After a drop, pickup is re-enabled once 2 s of unscaled time have passed.
		if (!allowPickUp)
		{
			timerToPickUp += Time.fixedUnscaledDeltaTime;
			if (timerToPickUp > 2f)
			{
				pickUpTrigger.SetActive(true);
				allowPickUp = true;
			}
		}
		// The fire timer runs even while shooting is off. If it is already past shootingSpeed at
		// pickup, the first rocket fires on the next physics step.
		timerToShoot += Time.fixedUnscaledDeltaTime;
		if (timerToShoot >= shootingSpeed && allowShoot)
		{
			timerToShoot = 0f;
			this.Shoot();
		}
	}

	public void Shoot()
	{
		if (shootEffect != null)
		{
			shootEffect.Play();
		}
		GameObject o = PoolManager.SpawnObject((GameObject)Resources.Load("Weapons/Rocket"));
		o.transform.position = shootingPos.position;
		o.GetComponent<MPRocket>().owner = owner.GetComponent<Nickname>();

		Rigidbody2D rigid = o.GetComponent<Rigidbody2D>();
		Physics2D.IgnoreCollision(rigid.GetComponent<Collider2D>(), GetComponent<Collider2D>());
		// A negative x scale means the weapon is flipped, so the force goes along -right.
		if (transform.localScale.x > 0f)
		{
			rigid.AddForce(transform.right * bulletSpeed);
		}
		else
		{
			rigid.AddForce(-transform.right * bulletSpeed);
		}
		GameCamera.instance.Shake(2f);
		if (parentRb != null)
		{
			parentRb.AddForce(-transform.right * recoil);
		}

		Debug.Log(transform.rotation);
		rigid.transform.rotation = transform.rotation;
	}

	/// <summary>
	/// Refuses a player who already carries a weapon, and any pickup during the 2 s drop cooldown.
	/// </summary>
	public override void OnTrigger(GameObject player)
	{
		base.OnTrigger(player);
		if (!this.used && allowPickUp)
		{
			if(player.transform.root.GetComponent<CharacterWeapons>().usedWeapon)
			{
				return;
			}
			this.owner = player;
			CharacterParts parts = owner.transform.root.GetComponent<CharacterParts>();
			CharacterWeapons wrs = owner.transform.root.GetComponent<CharacterWeapons>();

			transform.position = parts.rightHandUpper.transform.position;
			transform.rotation = parts.rightHandUpper.transform.rotation;
			transform.rotation *= Quaternion.Euler(0f, 0f, -90f);

			transform.SetParent(parts.rightHandUpper.transform, true);
			transform.localPosition = offset;
			GetComponent<Rigidbody2D>().isKinematic = true;
			parentRb = parts.rightHandUpper;
			used = true;
			allowShoot = true;
			pickUpTrigger.SetActive(false);


			wrs.weapon = this;
			wrs.usedWeapon = true;
		}
	}

	[ContextMenu("Drop")]
	public override void DropWeapon()
	{
		GetComponent<Rigidbody2D>().isKinematic = false;
		transform.SetParent(null);
		GetComponent<Rigidbody2D>().AddForce(Vector2.up * 7000f);
		GetComponent<Rigidbody2D>().AddTorque(5000f);
		CharacterWeapons wrs = owner.transform.root.GetComponent<CharacterWeapons>();
		wrs.weapon = null;
		wrs.usedWeapon = false;
		allowPickUp = false;
		timerToPickUp = 0f;
		used = false;
		allowShoot = false;
		pickUpTrigger.SetActive(true);

		gameObject.layer = LayerMask.NameToLayer("Weapon");
		transform.SetParent(LevelChanger.instance.currentLevel.transform, true);
	}


}
/// <summary>
/// State shared by networked weapons. WeaponSelected does nothing here, and subclasses supply the
/// pickup behaviour.
/// </summary>
public class MPWeapon : Photon.MonoBehaviour
{
	public Vector3 offset;

	/// <summary>
	/// Set when the weapon is parented to a hand. It blocks both a second pickup and a repeat of
	/// ParentWeapon.
	/// </summary>
	public bool isUsed;

	public bool allowShoot;

	public GameObject pickUpTrigger;

	/// <summary>
	/// The holder's PhotonView. Its transform root is used to find the hand and the weapon slot.
	/// </summary>
	public PhotonView owner;
	public Rigidbody2D rb;

	public virtual void WeaponSelected(PhotonView player)
	{

	}
}
/// <summary>
/// Polls the saved money value once per second for as long as the object lives. It needs a Text
/// component on the same object.
/// </summary>
public class MoneyLabelUpdater : MonoBehaviour
{
	private Text moneyLabel;

	private void Start()
	{
		moneyLabel = GetComponent<Text>();
		StartCoroutine(IUpdateUI());
	}

	private IEnumerator IUpdateUI()
	{
		while (true)
		{
			// PlayerPrefs.GetInt returns 0 when "Money" has never been saved.
			moneyLabel.text = PlayerPrefs.GetInt("Money").ToString();
			yield return new WaitForSeconds(1f);
		}
	}
}
