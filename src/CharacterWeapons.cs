/*
 * Steers a character's aim and chooses what it goes after. Each physics step, when usedWeapon is
 * set and a target exists, the right upper arm is pushed toward the target and the upper spine is
 * pushed the opposite way. An unarmed computer player hunting a weapon gives up after three
 * seconds. When the target's CharacterParams reports death, or no target is held, GetTarget
 * rescans tagged objects and picks the nearest living opponent's head. An unarmed computer player
 * may instead pick the nearest unused weapon.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterWeapons : MonoBehaviour 
{
	private CharacterParts charParts;
	private CharacterController charControll;

	public bool usedWeapon;
	public Weapon weapon;

    public bool findWeapon;
    public bool useAimJoystick;

	public Transform target;
    private Stick androidJoystickAim;
	public CharacterParams targetParams;

	void Start()
	{
        androidJoystickAim = GameController.instance.androidJoystickAim;
		charParts = GetComponent<CharacterParts>();
		charControll = GetComponent<CharacterController>();
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		if (target != null)
		{
			Gizmos.DrawLine(charParts.head.position, target.position);
		}
	}

    private float findTimer;
	public void FixedUpdate()
	{
		if(charControll.isAI)
		{
			if(usedWeapon)
			{
				if(target != null)
				{
					// dir points from the arm to the target. Applying it at a point offset from
					// the arm's position by transform.up turns the arm toward the target, while
					// the opposite force on the upper spine pushes the torso away from it.
					Vector3 dir = -(charParts.rightHandUpper.transform.position - target.transform.position).normalized;
					charParts.rightHandUpper.AddForceAtPosition(dir * 250f, charParts.rightHandUpper.transform.position - charParts.rightHandUpper.transform.up);
					charParts.spineUpper.AddForce(-dir * 255f);
				}
			}
            else if(findWeapon)
            {
                // findTimer only advances while a weapon is being hunted. After 3 s the hunt is
                // dropped, and the null target makes GetTarget choose again further down in this
                // same step.
                findTimer += Time.deltaTime;
                if(findTimer >= 3f)
                {
                    findTimer = 0f;
                    target = null;
                    findWeapon = false;
                }
            }
		}
		else
		{
			if(usedWeapon)
            {
                if(!useAimJoystick)
                {
                    if(target != null)
                    {
                        Vector3 dir = -(charParts.rightHandUpper.transform.position - target.transform.position).normalized;
                        charParts.rightHandUpper.AddForceAtPosition(dir * 250f, charParts.rightHandUpper.transform.position - charParts.rightHandUpper.transform.up);
                        charParts.spineUpper.AddForce(-dir * 255f);
                    }
                }
                else if(target != null)
                {
                    Vector3 dir = -(charParts.rightHandUpper.transform.position - target.transform.position).normalized;
                        charParts.rightHandUpper.AddForceAtPosition(dir * 250f, charParts.rightHandUpper.transform.position - charParts.rightHandUpper.transform.up);
                        charParts.spineUpper.AddForce(-dir * 255f);
                }
			}
			else
			{
			}
		}

		// A dead target is dropped so that the null check below picks a new one in this same step.
		if(targetParams != null)
		{
			if(targetParams.isDeath)
			{
				targetParams = null;
				target = null;
			}
		}

		if(target == null)
		{
			GetTarget();
		}
	}

    private List<GameObject> players, weapons, unusedWeapons;

	private void GetTarget()
	{
        // The lists are rebuilt on every call, so the scan reflects the objects tagged at that
        // moment.
        unusedWeapons = new List<GameObject>();

		players = new List<GameObject>();
		weapons = new List<GameObject>();

		players.AddRange(GameObject.FindGameObjectsWithTag("Player"));
		weapons.AddRange(GameObject.FindGameObjectsWithTag("Weapon"));

        for(int i = 0; i < weapons.Count; i++)
        {
            var w = weapons[i].GetComponent<Weapon>();
            if(!w.used)
            {
                unusedWeapons.Add(weapons[i]);
            }
        }

		// Removes this character from the candidates so it never targets itself.
		var plr = players.Find(x => x == this.gameObject);
		if(plr != null)
		{
			players.Remove(plr);
		}

		players.RemoveAll(x => x.GetComponent<CharacterParams>().isDeath);

		// With no living opponent, the target stays null and the scan repeats on the next step.
		if(players.Count == 0) return;
		if(charControll.isAI)
		{
			if(usedWeapon)
			{
                target = FindClosest(players).transform;
                targetParams = target.GetComponent<CharacterParams>();
                // targetParams keeps the character's state for the death check, while target
                // switches to the head body so that aim forces point at the head.
                target = target.GetComponent<CharacterParts>().head.transform;
			}
			else
			{
                // Range(0, 10) yields 0 to 9, so an unarmed computer player goes for a weapon half
                // the time, while one is unused.
                if(Random.Range(0, 10) >= 5 && unusedWeapons.Count > 0)
                {
                    target = FindClosest(unusedWeapons).transform;
                    findWeapon = true;
                }
                else
                {
				    target = FindClosest(players).transform;
                    targetParams = target.GetComponent<CharacterParams>();
                    target = target.GetComponent<CharacterParts>().head.transform;
                }
			}
		}
		else
		{
			try
			{
				target = FindClosest(players).transform;
                targetParams = target.GetComponent<CharacterParams>();
                target = target.GetComponent<CharacterParts>().head.transform;
			}
			catch(System.Exception)
			{
			}
		}
	}

	/// <summary>
	/// Находит ближайший к герою GameObject из множества
	/// </summary>
	public GameObject FindClosest(List<GameObject> objs)
	{
		// Starting at 1e9 means the first object is taken. An empty list returns null, and on
		// equal distances the earlier object wins because the test is strict.
		float nearestDistance = 1e9f;
		GameObject closest = null;
		for (int i = 0; i < objs.Count; i++)
		{
			float distance = Vector3.Distance(transform.position, objs[i].transform.position);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				closest = objs[i];
			}
		}
		return closest;
	}
}
