/*
 * Picks the nearest living "Player"-tagged object other than itself as a target and aims at that
 * character's head. While usedWeapon is set, each physics step pushes the upper right arm toward
 * the target and pushes the upper spine the other way. The target is dropped once its
 * MPCharacterParams reports death, and GetTarget runs on every physics step while no target is
 * held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MPCharacterWeapons : MonoBehaviour
{
    private CharacterParts charParts;

    private MPCharacterController charControll;

	public bool usedWeapon;

	public MPWeapon weapon;

	public bool findWeapon;

    public Transform target;

    private Stick androidJoystickAim;

    public MPCharacterParams targetParams;

    private List<GameObject> players = new List<GameObject>();

    private float findTimer;

    void Start ()
	{
		charParts = GetComponent<CharacterParts>();
        charControll = GetComponent<MPCharacterController>();
    }
	
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        if (target != null)
        {
            Gizmos.DrawLine(charParts.head.position, target.position);
        }
    }

	public void FixedUpdate ()
	{
		if(usedWeapon && target != null)
		{
            // Unit vector from the upper right hand toward the target. The arm force is applied
            // one unit below the hand along its local up axis, and the spine gets a slightly
            // larger push in the opposite direction.
            Vector3 dir = -(charParts.rightHandUpper.transform.position - target.transform.position).normalized;
            charParts.rightHandUpper.AddForceAtPosition(dir * 250, charParts.rightHandUpper.transform.position - charParts.rightHandUpper.transform.up);

            charParts.spineUpper.AddForce(-dir * 255);
        }

        if(targetParams!=null && targetParams.isDeath)
        {
            targetParams = null;
            target = null;        
        }

        if (target == null)
        {
            GetTarget();
        }
    }

    private void GetTarget()
    {
        players.Clear();
        players.AddRange(GameObject.FindGameObjectsWithTag("Player"));
        var selfObj = players.Find(x => x == gameObject);
        if(selfObj != null) { players.Remove(selfObj); }

        players.RemoveAll(x => x.GetComponent<MPCharacterParams>().isDeath);

        // If no candidate remains, FindClosest returns null, reading its transform throws, and the
        // empty catch leaves target null so the next FixedUpdate searches again. On success,
        // targetParams keeps the root MPCharacterParams for the death check, and target is then
        // narrowed to the head.
        try
        {
            target = FindClosest(players).transform;
            targetParams = target.GetComponent<MPCharacterParams>();
            target = target.GetComponent<CharacterParts>().head.transform;
        }
        catch (Exception) { }
    }

    public GameObject FindClosest(List<GameObject> objs)
    {
        // Objects farther than this starting distance are never picked, and on a tie the earlier
        // list entry is kept.
        float mindist = 1000000000;
        GameObject first = null;

        for (int i = 0; i < objs.Count; i++)
        {
            float dist = Vector3.Distance(transform.position, objs[i].transform.position);
            if (dist < mindist)
            {
                mindist = dist;
                first = objs[i];
            }
        }

        return first;
    }
}
