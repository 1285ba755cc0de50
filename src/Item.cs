using UnityEngine;

//a loose item floating on the water
public class Item : MonoBehaviour
{
	public ItemType type;

	void Update()
	{
		//drift with the water current computed by ItemSystem
		if (ItemSystem.Singleton == null)
			return;
		transform.position += ItemSystem.Singleton.frameDrift;

		//an item that has drifted well past the raft is gone
		if (transform.position.z > BuildSystem.Singleton.maxZ + 50)
		{
			ItemSystem.Singleton.removeItemFromList(gameObject);
			Destroy(gameObject);
		}
	}
}
