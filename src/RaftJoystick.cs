using UnityEngine;
using UnityEngine.EventSystems;

//on-screen movement stick: inputDir.x is sideways, inputDir.z forward, each -1..1
public class RaftJoystick : MonoBehaviour
{
	public static RaftJoystick Singleton;

	public static Vector3 inputDir;

	//pointer offset in pixels that gives full input
	public float radius = 100f;

	void Awake()
	{
		Singleton = this;
	}

	public void ResetJoystick()
	{
		inputDir = Vector3.zero;
	}

	public void OnDrag(BaseEventData evData)
	{
		PointerEventData data = evData as PointerEventData;
		if (data == null)
			return;
		Vector2 ofs = new Vector2(data.position.x - transform.position.x, data.position.y - transform.position.y) / radius;
		if (ofs.magnitude > 1f)
			ofs.Normalize();
		inputDir = new Vector3(ofs.x, 0, ofs.y);
	}

	public void OnPointerUp(BaseEventData evData)
	{
		ResetJoystick();
	}
}
