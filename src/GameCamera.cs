using UnityEngine;

public class GameCamera : MonoBehaviour 
{
	private Camera cam;
	/// <summary>
	/// savePos is the current shaken rest point; homePos is the fixed home it decays back to.
	/// </summary>
	private Vector3 savePos, homePos;
	public static GameCamera instance;
    public bool moveToPos;
    public Vector3 movePos;

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
		savePos = transform.position;
		homePos = savePos;
	}

	public void Update()
	{
        if(moveToPos)
        {
            transform.position = Vector3.Lerp(transform.position, movePos, Time.deltaTime * 5f);
        }
        else
        {
		    transform.position = Vector3.Lerp(transform.position, savePos, Time.deltaTime * 5f);
		    savePos = Vector3.Lerp(savePos, homePos, Time.deltaTime * 5f);
        }
	}

	public void Shake(float amount = 10f)
	{
		// Offsets the rest point by up to ±amount/2 on x and y; the camera chases it while it
		// eases home, giving a decaying shake.
		savePos += new Vector3(-0.5f + Random.value, -0.5f + Random.value, 0f) * amount;
	}
}
