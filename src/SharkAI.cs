using UnityEngine;

//the shark swims under the surface: it bites a swimmer and now and then attacks the raft's edge
public class SharkAI : MonoBehaviour
{
	static SharkAI shark;

	const float speed = 4f;
	//seconds between bites, between raft attacks, and of biting a raft piece until it breaks
	const float biteInterval = 2f, raftAttackInterval = 180f, raftBiteTime = 10f;

	float nextBite = 0;
	float nextRaftAttack = raftAttackInterval;
	Buildable target;
	bool announced;
	float biting;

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
		shark.target = null;
	}

	//a melee weapon used with the shark in reach scares it away
	public static bool scareAway(Vector3 from)
	{
		if (shark == null || Vector3.Distance(shark.transform.position, from) > 4f)
			return false;
		moveSharkSomewhereElse();
		return true;
	}

	void Update()
	{
		PlayerMovement player = PlayerMovement.Singleton;
		if (!MapSystem.bMapReady || player == null || !player.gameObject.activeInHierarchy)
			return;
		CoreGameplay core = CoreGameplay.Singleton;
		nextBite -= Time.deltaTime;
		nextRaftAttack -= Time.deltaTime;

		if (player.isInWater() && !core.IsSharkAttackPlayerDisabled)
		{
			if (swimTo(player.transform.position) && nextBite <= 0)
			{
				PlayerLifeFunctionsSystem.Singleton.onSharkDamage();
				nextBite = biteInterval;
			}
			return;
		}

		//a protection bought during an attack ends it
		if (core.IsSharkAttackRaftDisabled || target == null && nextRaftAttack > 0)
		{
			target = null;
			return;
		}
		if (target == null)
		{
			target = edgePiece();
			announced = false;
			biting = 0;
			if (target == null)
				return;
		}
		if (!swimTo(target.transform.position))
			return;
		if (!announced)
		{
			UIGamePlayMain.Singleton.OnSharkAttackingRaft();
			announced = true;
		}
		biting += Time.deltaTime;
		if (biting >= raftBiteTime)
		{
			NetworkManager.Singleton.onLocalPlayerDestroyedBuildable(target);
			BuildSystem.Singleton.deleteOnGrid(target.type, target.gridX, target.gridY, target.gridZ, target.rotIndex);
			moveSharkSomewhereElse();
			nextRaftAttack = raftAttackInterval;
		}
	}

	//swims toward p under the surface; true once close to it
	bool swimTo(Vector3 p)
	{
		Vector3 to = new Vector3(p.x, transform.position.y, p.z) - transform.position;
		if (to.magnitude < 1.5f)
			return true;
		transform.position += to.normalized * Mathf.Min(speed * Time.deltaTime, to.magnitude);
		return false;
	}

	//the raft piece on the sea nearest to the shark that has an open side
	Buildable edgePiece()
	{
		Buildable best = null;
		float bestDist = float.MaxValue;
		foreach (Buildable b in BuildSystem.Singleton.build)
		{
			float d = Vector3.Distance(b.transform.position, transform.position);
			if (b.gridY == 0 && d < bestDist && (free(b.gridX + 1, b.gridZ) || free(b.gridX - 1, b.gridZ) || free(b.gridX, b.gridZ + 1) || free(b.gridX, b.gridZ - 1)))
			{
				best = b;
				bestDist = d;
			}
		}
		return best;
	}

	static bool free(int x, int z)
	{
		return !BuildSystem.Singleton.build.Exists(b => b.gridY == 0 && b.gridX == x && b.gridZ == z);
	}
}
