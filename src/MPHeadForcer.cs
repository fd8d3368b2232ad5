/*
 * Holds a body part up with an upward force that grows as the ground below gets closer. Each
 * physics step it casts a ray down up to height units against the character's world layers. The
 * force is headForce times 1 minus hit distance over height, e.g. height 4 and a hit 1 unit below
 * give 0.75 × 3000 = 2250. With no hit, no force is applied.
 */
using UnityEngine;

public class MPHeadForcer : MonoBehaviour
{
    [SerializeField] private Gradient gradient = new Gradient();
    [SerializeField] private float headForce = 3000f;
    [SerializeField] private float height = 4f;
    private RaycastHit2D hit;
    private MPCharacterParams characterParams;
    private Rigidbody2D rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        characterParams = transform.root.GetComponent<MPCharacterParams>();
    }
   
    private void FixedUpdate()
    {
        hit = Physics2D.Raycast(transform.position, Vector2.down, height, characterParams.worldLayers);
        if (hit.collider)
        {
            float lerp = Vector3.Distance(transform.position, hit.point) / height;
            Debug.DrawLine(transform.position, hit.point, gradient.Evaluate(lerp));
            rb.AddForce(Vector3.up * (1 - lerp) * headForce);
        }
        else
        {
            Debug.DrawLine(transform.position, transform.position + Vector3.down * 10, Color.white);
        }
    }
}
