using UnityEngine;

public class NetPlayer : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Places a remote player directly at the received coordinates, with no interpolation.
    /// </summary>
    public void setPosition(float x, float y, float z)
    {
        transform.position = new Vector3(x, y, z);
    }
}
