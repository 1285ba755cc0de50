/*
 * Drives a first-person player each frame. It reads touch input in one of three control modes
 * (split-screen touch sticks, an on-screen joystick, or an arrow controller) and turns it into
 * yaw/pitch angles and a move vector. Each frame it then picks one of three ways to move: a timed
 * push away from a ladder, ladder climbing, or normal walking and jumping, and passes the result
 * to the CharacterController. Collision callbacks record the floor type for footstep sounds and
 * push loose rigidbodies, while trigger callbacks track the ladders the player stands in.
 * enablePlayerMovement must run before Update, because it fetches the controller that Update and
 * isInWater use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{

	/// <summary>
	/// Assigned in Awake; a later instance overwrites it.
	/// </summary>
	public static PlayerMovement Singleton = null;
	CharacterController ch;
	public Camera c;
	/// <summary>
	/// At 0 the camera is placed exactly at the player's origin every frame.
	/// </summary>
	float camOfsUp = 0;
	Vector3 moveDir = Vector3.zero;
	/// <summary>
	/// Jump velocity kept across frames: set on takeoff, gravity added each airborne frame, zeroed
	/// on the ground when no jump is requested.
	/// </summary>
	Vector3 velocityJ = Vector3.zero;
	/// <summary>
	/// Set when an air jump is used and cleared on landing, so at most one air jump happens per
	/// airborne stretch.
	/// </summary>
	bool doubleJump = false;
	/// <summary>
	/// Cleared at the end of every Update, so a press acts for exactly one frame.
	/// </summary>
	public bool jump = false;

	bool doubleJumpingEnabled = false;

	private void Awake()
	{
		Singleton = this;
	}

	public float GetDistToWater()
	{

		// Returns the camera's world height measured from y = 0.
		return c.transform.position.y;

	}


	float walkSpeed_withItem = 2.8f;
	float walkSpeed_withoutItem = 3.5f;
	float swimSpeed = 0.75f;
	bool jumpingEnabled = true;

	float jumpSpeed = 13.0f;

	public bool isInWater()
	{
		// Below y = 0.5 always counts as water, and a grounded controller never does. Otherwise a
		// 1-unit downward ray against layers 10 and 11 decides, and a miss means water. For
		// example, airborne at y = 3 with nothing within 1 unit below returns true, so swim speed
		// applies.
		if (this.transform.position.y < 0.5f)
			return true;

		if (ch.isGrounded)
			return false;

		Ray ray = new Ray(this.transform.position, Vector3.down);

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1f, (1 << 10) | (1 << 11)))
		{

		}

		if (hit.collider == null)
			return true;
		else
			return false;

	}

	public void enablePlayerMovement()
	{
		this.gameObject.active = true;
		c.gameObject.active = true;
		// Update and isInWater use ch, so this must run first.
		ch = this.GetComponent<CharacterController>();

		// The stick graphics stay hidden until a left-half touch begins.
		movePad.enabled = false;
		moveOutline.enabled = false;
	}

	void Start()
	{

		// Copies the stored sensitivity into the shared value that getFixedSens reads.
		UIGamePlayMain.GlobalSensivity = DataSystem.GetPlayerSensivity();



	}



	public void setPlayerPosition(Vector3 v)
	{
		this.transform.position = v;
		// Kept in step so pozition matches the new spot before the next LateUpdate.
		pozition = v;

	}

	public Image jumpButton;
	public Image moveOutline;
	public Image movePad;
	float movementOriginX;
	float movementOriginY;

	public Rect RectTransformToScreenSpace(RectTransform transform)
	{
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		// Flips y with Screen.height - y, so the rectangle has a top-left origin, and it uses the
		// transform's position as its corner.
		return new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
	}

	int lFingerID = -1, rFingerID = -1;
	Vector2 lFingerCenter;
	Vector2 mDiff = Vector2.zero;
	Vector2 lFingerInput = Vector2.zero;
	Vector2 rFingerInput = Vector2.zero;
	GroundType groundType;
	float timeNotGrounded = 0;

	public void setRotY(float f)
	{
		rotY = f;
	}
	public void setRotX(float f)
	{
		rotX = f;
	}
	public float getRotX()
	{
		return rotX;
	}
	public float getRotY()
	{
		return rotY;
	}
	private float getFixedSens()
	{
		// Maps sensitivity s to (s + 0.1) / 1.1: 1 gives 1.0, and 0 gives about 0.09, so look
		// input never stops entirely for s >= 0.
		return (UIGamePlayMain.GlobalSensivity + 0.1f) / 1.1f;
	}

	float rotX = 0;
	float rotY = 0;
	public float pushPower = 2.0f;

	float jmpTime = 0;
	float jmpTimeS = 0;
	Vector3 jmpVel = Vector3.zero;

	public Vector3 pozition;

	private void OnCollisionEnter(Collision collision)
	{
		
		 
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// A dot above 0.9 means the surface is within about 26 degrees of flat, so walls never
		// change groundType.
		if ((Vector3.Dot(hit.normal, Vector3.up) > 0.9) ) {
			if (hit.gameObject.GetComponent<Buildable>())
			{
				groundType = GroundType.WoodRaft;
			}
			else if (hit.gameObject.name.CompareTo("GroundCollisionPlane")==0)
			{
				groundType = GroundType.Water;
			}
			else
			{
				groundType = GroundType.WoodRaft;
			}
		}

		Rigidbody body = hit.collider.attachedRigidbody;

		if (body == null || body.isKinematic)
			return;

		// Objects pushed downward (below the player) are left alone.
		if (hit.moveDirection.y < -0.3f)
			return;

		Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
		// Replaces the body's velocity with the horizontal push instead of adding to it.
		body.velocity = pushDir * pushPower;
	}

	bool isLadder(GameObject go)
	{
		if (go == null)
			return false;

		Buildable b = go.GetComponent<Buildable>();
		if (b == null)
			return false;

		if (b.type == BuildableType.Ladder)
			return true;

		return false;
	}

	/// <summary>
	/// Ladder triggers the player is inside. Entries whose object was destroyed compare equal to
	/// null and are pruned in Update.
	/// </summary>
	List<GameObject> ladders = new List<GameObject>();

	void OnTriggerExit(Collider other)
	{

		if( isLadder(other.gameObject))
		{

			ladders.Remove(other.gameObject);
		}

	}

	void OnTriggerEnter(Collider other)
	{
		

		if (isLadder(other.gameObject))
		{

			ladders.Add(other.gameObject);
		}

	}

	void Update()
	{

		int controlingMode = UIGamePlayMain.Singleton.GetControllingMode();

		c.transform.position = this.transform.position + (this.transform.up * camOfsUp);
		moveDir = Vector3.zero;

		if (controlingMode == 0)
		{
			if (UIGamePlayMain.IsInfMouseDownSafe)
			{
				for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch t = Input.touches[i];
					// A new touch goes to the jump button, to the left half (move stick centered
					// at the touch) or to the right half (look finger).
					if (t.phase == TouchPhase.Began)
					{
						if (RectTransformUtility.RectangleContainsScreenPoint(jumpButton.rectTransform, t.position))
						{
							jump = true;
						}
						else if (t.position.x < Screen.width / 2)
						{


							lFingerID = t.fingerId;
							lFingerCenter = t.position;


							movePad.enabled = true;
							moveOutline.enabled = true;
							movePad.transform.position = new Vector3(t.position.x, t.position.y);
							moveOutline.transform.position = new Vector3(t.position.x, t.position.y);


						}
						else
						{
							rFingerID = t.fingerId;

						}
					}
					else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
					{
						// A move finger that drifts onto the right half stops updating and keeps
						// its last input.
						if (t.position.x < Screen.width / 2)
						{
							if (lFingerID == t.fingerId)
							{

								// Offset in pixels scaled so moveStickDiff pixels means full
								// deflection: 50 px gives 0.5 and 250 px clamps to 1.0. The pad is
								// drawn at the outline plus input times 100 px.
								mDiff = t.position - lFingerCenter;
								float diff = mDiff.magnitude;
								diff = diff * 100f;
								diff /= moveStickDiff;
								if (diff > 100.0f)
									diff = 100.0f;
								lFingerInput = mDiff.normalized;
								lFingerInput *= diff;
								lFingerInput /= 100.0f;
								movePad.transform.position = new Vector3(moveOutline.transform.position.x + lFingerInput.x * 100, moveOutline.transform.position.y + lFingerInput.y * 100);

							}
						}
						else
						{
							if (rFingerID == t.fingerId)
							{
								// Look input is the finger's movement in this frame, so a still
								// finger stops the turn.
								rFingerInput = t.deltaPosition * Time.smoothDeltaTime;
							}
						}
					}
					else if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
					{
						if (t.fingerId == lFingerID)
						{
							movePad.transform.position = moveOutline.transform.position;
							movePad.enabled = false;
							moveOutline.enabled = false;
							lFingerID = -1;
							lFingerInput = new Vector2(0, 0);
						}
						if (t.fingerId == rFingerID)
						{
							rFingerID = -1;
							rFingerInput = new Vector2(0, 0);
						}
					}
				}

				rotX += rFingerInput.x * 50f * getFixedSens();
				rotY += rFingerInput.y * 50f * getFixedSens();

				
				moveDir = transform.TransformDirection(new Vector3(lFingerInput.x, 0, lFingerInput.y));
			}
			else
			{
				// With no valid press, both sticks are dropped so no stale input remains.
				movePad.transform.position = moveOutline.transform.position;
				movePad.enabled = false;
				moveOutline.enabled = false;
				lFingerID = -1;
				lFingerInput = new Vector2(0, 0);
				rFingerID = -1;
				rFingerInput = new Vector2(0, 0);

			}
		}
		else if (controlingMode == 1)
		{
			if (Input.touchCount >= 1)
			{
				// The shared drag delta is zeroed after reading, so each delta turns the view only
				// once.
				rFingerInput = UIGamePlayMain.dragDeltaTapDet * Time.smoothDeltaTime;
				UIGamePlayMain.dragDeltaTapDet = Vector2.zero;
				rotX += rFingerInput.x * 50f * getFixedSens();
				rotY += rFingerInput.y * 50f * getFixedSens();
			}
			else
			{
				RaftJoystick.Singleton.ResetJoystick();
			}
		}
		else if (controlingMode == 2)
		{

			if (Input.touchCount >= 1)
			{
				rFingerInput = UIGamePlayMain.dragDeltaTapDet * Time.smoothDeltaTime;
				UIGamePlayMain.dragDeltaTapDet = Vector2.zero;
				rotX += rFingerInput.x * 50f * getFixedSens();
				rotY += rFingerInput.y * 50f * getFixedSens();
			}
			else
			{
				ArrayController.Singleton.Reset();
			}
		}


		// Wraps the angle by one step of 360 per frame.
		if (rotX > 180)
		{
			rotX -= 360;

		}
		else if (rotX < -180)
		{
			rotX += 360;
		}


		
		if (rotY > 180)
		{
			rotY -= 360;

		}
		else if (rotY < -180)
		{
			rotY += 360;
		}
		
		

		if (controlingMode == 1)
		{
			moveDir = transform.TransformDirection(new Vector3(RaftJoystick.inputDir.x, 0, RaftJoystick.inputDir.z));
		}

		if (controlingMode == 2)
		{
			// Arrow-controller axes are swapped: moveVec.y is sideways and moveVec.x is forward.
			moveDir = transform.TransformDirection(new Vector3(ArrayController.moveVec.y, 0, ArrayController.moveVec.x));
		}

		Transform camTr = Camera.main.transform;

		rotY = Mathf.Clamp(rotY, minimumY, maximumY);

		// At 60 fps this is 0.1, a tenth of the way to the target each frame; at 30 fps it is 0.2,
		// which keeps turn speed steady in time.
		float slerp = slerpSpeed * 60 * Time.deltaTime;

		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, rotX, 0), slerp);

		camTr.localRotation = Quaternion.Slerp(camTr.localRotation, Quaternion.Euler(-rotY, rotX, 0), slerp);

		if (jmpTime > 0)
		{
			jmpTime -= Time.deltaTime;

		}


		float speed;

		// A magnitude under 0.1 counts as standing still, and the speed then stays 0 for the
		// footstep check.
		if (moveDir.sqrMagnitude > 0.01f)
		{
			if (isInWater())
			{
				speed = swimSpeed;
			}
			else if (PlayerSystem.Singleton != null && PlayerSystem.Singleton.getActiveItem() == ItemType.None)
			{
				speed = walkSpeed_withoutItem;
			}
			else
			{
				speed = walkSpeed_withItem;
			}
			moveDir *= speed;
		}
		else
		{
			speed = 0;
		}

		bool isGravity = true;

		for (int i = 0; i < ladders.Count; ++i)
		{

			if (ladders[i] == null)
			{
				ladders.RemoveAt(i);
				// Steps back so the element that shifted into slot i is not skipped.
				--i;
			}
		}

		if (jmpTime > 0)
		{
			// The push fades with the square of the remaining time. At jmpTime 0.25 of 0.5, escale
			// is 0.5 and the backward speed is 5 × 0.25 = 1.25, plus a constant 1 downward.
			float escale = jmpTime / jmpTimeS;
			isGravity = false;
			moveDir = jmpVel * escale * escale * 5 - Vector3.up * 1;

			if (ch.isGrounded)
			{
				jmpTime = 0;
			}
		}
		else if (ladders.Count > 0)
		{
			Vector3 cf = this.transform.forward;
			cf.y = 0;
			cf.Normalize();
			GameObject ladder = ladders[0];


			// When this is negative, sideways input is mirrored against the ladder's right axis.
			float pos_scale = Vector3.Dot(ladder.transform.right, cf);




			float up_input;
			float right_input;
			if (controlingMode == 0)
			{
				up_input = lFingerInput.y;
				right_input = lFingerInput.x;
			}
			else if(controlingMode == 2)
			{
				up_input = ArrayController.moveVec.x;
				right_input = ArrayController.moveVec.y;
			}
			else
			{
				up_input = RaftJoystick.inputDir.z;
				right_input = RaftJoystick.inputDir.x;
			}

			// Scaling to unit length makes climbing speed 1 whatever the stick deflection; zero
			// input stays zero.
			float len = up_input * up_input + right_input * right_input;

			if (len != 0)
			{
				len = Mathf.Sqrt(len);
				up_input = up_input / len;
				right_input = right_input / len;
			}

			if (pos_scale < 0)
			{
				right_input *= -1;
			}

			bool isFakeGround = false;
			// With a single ladder, being 0.8 above its mesh top counts as standing on it: normal
			// movement is flattened to horizontal at its full length, with no gravity. The ladder
			// needs a MeshRenderer.
			if (ladders.Count == 1)
			{
				GameObject obj = ladders[0];
				var renderer = obj.GetComponent<MeshRenderer>();

				Bounds bounds = renderer.bounds;


				float posy = bounds.max.y + 0.8f;

				if (posy < this.transform.position.y)
				{
					isFakeGround = true;
				}
			}

			if (isFakeGround)
			{
				isGravity = false;

				float len0 = moveDir.magnitude;
				moveDir.y = 0;
				moveDir.Normalize();
				moveDir *= len0;



			}
			else
			{

				// Pushing down while grounded keeps the ordinary walk vector with gravity, so the
				// player steps off the ladder's foot.
				if (ch.isGrounded && up_input < 0)
				{

				}
				else
				{






					moveDir = Vector3.up * up_input + ladder.transform.right * right_input;



					if (Mathf.Abs(up_input) > 0.1f || Mathf.Abs(right_input) > 0.1f)
					{
						SoundSystem.Singleton.OnPlayerWalking(GroundType.WoodRaft, 1.0f);
					}



					isGravity = false;



				}
			}

			if (jump)
			{
				// A ladder jump starts the 0.5 s push backward from where the player faces.
				jmpTimeS = jmpTime = 0.5f;
				jmpVel = transform.forward * -1;
			}
		}
		else
	   {
			if (ch.isGrounded)
			{
				doubleJump = false;
				if(jump && jumpingEnabled)
				{
					// Takeoff keeps a third of the current velocity plus jumpSpeed 13 upward.
					velocityJ = ch.velocity;
					velocityJ /= 3.0f;
					velocityJ.y = jumpSpeed;
				}
				else
				{
					velocityJ = new Vector3(0, 0, 0);
				}
			}
			else
			{

				if(!doubleJump && jump && doubleJumpingEnabled)
				{
					velocityJ = ch.velocity;
					velocityJ /= 3.0f;
					velocityJ.y = jumpSpeed;
					doubleJump = true;
				}

				// This is on top of the constant Physics.gravity added below.
				velocityJ.y += Physics.gravity.y * Time.smoothDeltaTime;

			}
			moveDir += velocityJ;
		}

		if (isGravity)
		{
			moveDir += Physics.gravity;
		}

		// The global gravity is saved and restored right after Move, so the project setting ends
		// up unchanged.
		Vector3 oldGravity = Vector3.zero;
		if (!isGravity)
		{
			oldGravity = Physics.gravity;
			Physics.gravity = Vector3.zero;
		}

		// Move takes a displacement, so the per-second vector is scaled by frame time.
		ch.Move(moveDir * Time.smoothDeltaTime);


		if (!isGravity)
		{
			Physics.gravity = oldGravity;
		}

	   
		if (ch.isGrounded)
		{
			// More than 0.05 s airborne plays a landing sound. Otherwise walking above 0.5 plays
			// steps, and swim speed 0.75 also qualifies.
			if(timeNotGrounded > 0.05f)
			{
				//player hits the ground after falling for some time
				SoundSystem.Singleton.OnPlayerLanded(groundType);
			}
			else if(speed > 0.5f)
			{
				SoundSystem.Singleton.OnPlayerWalking(groundType, speed);
			}
			timeNotGrounded = 0;
		}
		else
		{
			timeNotGrounded += Time.deltaTime;
		}

		jump = false;
	}

	float slerpSpeed = 0.1f;

	float minimumY = -80f;
	float maximumY = 80F;
	/// <summary>
	/// Pixels of finger travel for full stick deflection.
	/// </summary>
	float moveStickDiff = 100;

	void LateUpdate()
	{
		UpdatePozition();
	}

	private void UpdatePozition()
	{
		// In water pozition is left alone, so it holds the last dry camera position.
		if(!isInWater())
			pozition = c.transform.position;

	}
}
