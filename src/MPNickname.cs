/*
 * Shows a floating name above each character's head. The local human writes its saved nickname to
 * Photon and sends it with its player ID by a buffered RPC, so later joiners get it too. The local
 * player's own name is white and all others are red. Bots are named from their first instantiation
 * value, e.g. "Bot 4".
 */
using UnityEngine;

public class MPNickname : Photon.MonoBehaviour
{
    private MPCharacterController charController;
    private CharacterParts charParts;
    [SerializeField] private TextMesh textMesh;
    public string nickName;

    void Awake()
    {
        charController = GetComponent<MPCharacterController>();
        charParts = GetComponent<CharacterParts>();
        nickName = PlayerPrefs.GetString("Nickname");

        if (photonView.isMine && !charController.isAI)
        {
            PhotonNetwork.player.NickName = nickName;

            textMesh.text = nickName;

            int id = PhotonNetwork.player.ID;

            textMesh.color = Color.white;

            var chColor = GetComponent<CharacterColor>();
            if (chColor != null)
            {
                GetComponent<CharacterColor>().SetColor(id);
            }

            photonView.RPC("RPCSetNickname", PhotonTargets.AllBuffered, nickName, id);
        }
        else
        {
            textMesh.color = Color.red;
        }

        if (charController.isAI)
        {
            nickName = "Bot " + (int)photonView.instantiationData[0];
            textMesh.text = nickName;
            textMesh.color = Color.red;
        }
    }

    public void Update()
    {
        // The text follows 3 units above the head every frame.
        textMesh.transform.position = charParts.head.transform.position + Vector3.up * 3;
    }

    public void Dead()
    {
        textMesh.text = "dead";
        textMesh.color = Color.red;
    }

    public void Reset()
    {
        textMesh.text = nickName;

        // Restores the colors Awake chose: red for bots and for characters owned by other clients.
        if (charController.isAI || !photonView.isMine)
        {
            textMesh.color = Color.red;
        }
        else
        {
            textMesh.color = Color.white;
        }
    }

    [PunRPC]
    public void RPCSetNickname(string _nickName, int id)
    {
        // The owner already set its own text and color in Awake, so only remote copies apply the
        // received values.
        if (!photonView.isMine)
        {
            nickName = _nickName;
            textMesh.text = nickName;

            if (GetComponent<CharacterColor>() != null)
            {
                GetComponent<CharacterColor>().SetColor(id);
            }
        }
    }
}
