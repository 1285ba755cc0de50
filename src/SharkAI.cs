using UnityEngine;

public class SharkAI : MonoBehaviour
{
	static SharkAI shark;

	void Awake()
	{
		shark = this;
	}

	//puts the shark 30-50 units from the raft (built around the origin) at a random angle, under the surface
	public static void moveSharkSomewhereElse()
	{
		if (shark == null)
			return;
		float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
		float dist = Random.Range(30f, 50f);
		shark.transform.position = new Vector3(Mathf.Cos(angle) * dist, -1.5f, Mathf.Sin(angle) * dist);
	}
}
