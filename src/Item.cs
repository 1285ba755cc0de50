using UnityEngine;

//a loose item floating on the water
public class Item : MonoBehaviour
{
	public ItemType type;

	void Update()
	{
		//drift with the water current computed by ItemSystem
		if (ItemSystem.Singleton != null)
			transform.position += ItemSystem.Singleton.cd;
	}
}
