/*
 * Switches a character's ragdoll between simulated and frozen. Start gathers every child
 * Rigidbody2D and Collider2D. In the "MPLobby" scene it leaves physics on; elsewhere it freezes
 * the body and sends it to a spawn point. While frozen, Update eases the root toward the stored
 * move position, and MPGame calls EnablePhysics through its PlayersState when the round starts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MPPhysicsController : Photon.MonoBehaviour
{    
    [SerializeField] private bool isBot;    
    [SerializeField] public bool autoDisablePhysics;
    private List<Rigidbody2D> rbs = new List<Rigidbody2D>();
    private List<Collider2D> cols = new List<Collider2D>();
    private Vector3 movePosition = Vector3.zero;    
    private bool physicsState = true;

    void Start ()
    {
        rbs.AddRange(GetComponentsInChildren<Rigidbody2D>());
        cols.AddRange(GetComponentsInChildren<Collider2D>());
        if (SceneManager.GetActiveScene().name == "MPLobby")
        {
            PlayersState(true);
        }
        else
        {
            PlayersState(false);
        }
    }
	
	public void DisablePhysics()
    {
        Debug.Log("DisablePhysics");
        // Character control is turned off together with the bodies.
        GetComponent<MPCharacterController>().enabled = false;
        foreach (var item in rbs)
        {
            item.simulated = false;
            // physicsState only changes inside these loops, so with no Rigidbody2D found it keeps
            // its last value.
            physicsState = false;
            item.velocity = Vector2.zero;
        }
        foreach (var item in cols)
        {
            item.enabled = false;
        }
    }    

    public void EnablePhysics()
    {
        GetComponent<MPCharacterController>().enabled = true;
        foreach (var item in rbs)
        {
            item.simulated = true;
            physicsState = true;
        }
        foreach (var item in cols)
        {
            item.enabled = true;
        }
    }

    public void Move(Vector3 movePos)
    {
        movePosition = movePos;
    }

    public void Update()
    {
        if (!physicsState)
        {
            // Covers 5 × deltaTime of the remaining gap each frame, slowing as it closes in.
            transform.position = Vector3.Lerp(transform.position, movePosition, Time.deltaTime * 5);
        }
    }

    public void PlayersState(bool actived)
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;

        int playerID = 0;

        if (!isBot)
        {
            playerID = photonView.ownerId;
        }
        else
        {
            playerID = (int)photonView.instantiationData[0];
        }

        if (!actived)
        {
            DisablePhysics();

            Debug.Log("Player ID " + playerID);
            // Owner 1 takes spawn point 0. Bot data 4 with four points takes point 3, and larger
            // values wrap around.
            Vector3 startPos = MPGame.instance.currentLevel.spawnPoints[(playerID-1) % MPGame.instance.currentLevel.spawnPoints.Length].position;
            Move(startPos);
            gameObject.GetComponent<CharacterParts>().Reset();
        }
        else
        {
            EnablePhysics();
            gameObject.GetComponent<CharacterParts>().StopReset();
        }
    }

    
}
