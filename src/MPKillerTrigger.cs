/*
 * On the master client only, damages characters whose colliders on triggerMask layers enter this
 * trigger. Killer mode deals 9999; otherwise it deals 40 and pushes the touching part's
 * Rigidbody2D up by 1500.
 */
using UnityEngine;

public class MPKillerTrigger : MonoBehaviour
{
    [SerializeField] private LayerMask triggerMask;
    [SerializeField] private bool killer = true;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Shift binds tighter than &, so this tests the collider's layer bit against the mask.
        if (PhotonNetwork.isMasterClient && (1 << collision.gameObject.layer & triggerMask) != 0)
        {
            if (killer)
                collision.transform.root.gameObject.GetComponent<MPCharacterParams>().Damage(9999, MPCharacterParams.noPlayer);
            else
            {
                collision.transform.root.gameObject.GetComponent<MPCharacterParams>().Damage(40, MPCharacterParams.noPlayer);
                var rb = collision.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    rb.AddForce(Vector2.up * 1500);
                }
            }
        }

    }
}
