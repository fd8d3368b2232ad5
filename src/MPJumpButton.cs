/*
 * Turns a press on this UI element into a delayed jump of the local player's
 * MPCharacterController. The controller is found through MPGame.instance in a game scene,
 * otherwise through MPLobby.instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MPJumpButton : EventTrigger
{
    private EventTrigger button;
    MPCharacterController characterController;

    void Start()
    {
        if (MPGame.instance != null)
        {
            var player = MPGame.instance.player;
            characterController = player.GetComponent<MPCharacterController>();
        }
        else
        {
            var player = MPLobby.instance.player;
            characterController = player.GetComponent<MPCharacterController>();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // Start may have found no controller, so the lookup is repeated on press before DelayJump
        // is called.
        if (characterController == null)
        {
            if (MPGame.instance != null)
            {
                var player = MPGame.instance.player;
                characterController = player.GetComponent<MPCharacterController>();
            }
            else
            {
                var player = MPLobby.instance.player;
                characterController = player.GetComponent<MPCharacterController>();
            }
        }
        characterController.DelayJump();
    }
}
