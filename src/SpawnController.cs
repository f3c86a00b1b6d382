/*
 * At scene start, this places 14 randomly chosen medicine prefabs on the spawn points of two
 * floors, split 6/8, 7/7 or 8/6, and then creates the monster with every position used. Each
 * prefab leaves the shared list once placed, so the two floors never reuse one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnController : MonoBehaviour
{
	private float angleStep;
	int angles = 10;

	Transform GetObject (ref List<Object> objects)
	{
		// Needs at least one prefab left, and removes the chosen one so later calls cannot pick
		// it.
		int intRandom = Random.Range(0, objects.Count);
		GameObject instance = Instantiate(objects[intRandom]) as GameObject;
		// Copying the prefab name keeps the "(Clone)" suffix off the instance.
		instance.name = objects[intRandom].name;
		objects.RemoveAt(intRandom);
		return instance.transform;
	}

	/// <summary>
	/// Pops random spawn points until one lies at least distance from every used position or
	/// breaker picks are spent; with breaker 3, the third pick is taken even if too close.
	/// </summary>
	Transform GetSpawn(ref List<GameObject> spawns, ref List<Vector3> used, int breaker, float distance)
	{
		while(true)
		{
			int intRandom = Random.Range(0, spawns.Count);
			Transform spawn = spawns[intRandom].transform;
			Vector3 position = spawn.position;
			bool usable = true;
			for(int i = 0; i < used.Count; i++)
			{
				if((position - used[i]).magnitude < distance)
				{
					usable = false;
					break;
				}
			}
			spawns.RemoveAt(intRandom);
			breaker--;
			if(breaker == 0 || usable)
			{
				used.Add(position);
				return spawn;
			}
		}
	}

	void SetFloor(ref List<Vector3> positions, ref List<Object> objects, List<GameObject> spawns, int count)
	{
		// Seven objects give a spacing of about 42.9; 20 spawns over 7 objects allow 2 picks each,
		// by integer division.
		float distance = 300f / count;
		int breaker = spawns.Count / count;
		List<Vector3> used = new List<Vector3>();
		for(int i = 0; i < count; i++)
		{
			Transform obj = GetObject(ref objects);
			Transform spawn = GetSpawn(ref spawns, ref used, breaker, distance);
			// Spawns with other names leave the object unparented where it was instantiated.
			switch(spawn.name)
			{
				case "cupboard_A":
					if(Random.Range(0, 2) == 0)
					{
						spawn = spawn.FindChild("cupboard_drawer");
						obj.parent = spawn;
						obj.localPosition = new Vector3(0f, 0f, 0f);
						// Random yaw in steps of angleStep, 36 degrees with 10 angles.
						obj.localEulerAngles = new Vector3(angleStep * Random.Range(0, angles), -90f, -90f);
					}
					else
					{
						obj.parent = spawn;
						obj.localPosition = new Vector3(0f, 0.25f, -0.35f);
						obj.localEulerAngles = new Vector3(angleStep * Random.Range(0, angles), -90f, -90f);
					}
					break;
				case "desk_A":
					if(Random.Range(0, 2) == 0)
					{
						spawn = spawn.FindChild("desk_drawer");
						obj.parent = spawn;
						obj.localPosition = new Vector3(0f, 0f, 0f);
						obj.localEulerAngles = new Vector3(angleStep * Random.Range(0, angles), -90f, -90f);
					}
					else
					{
						obj.parent = spawn;
						obj.localPosition = new Vector3(-0.75f, 0.25f, -0.35f);
						obj.localEulerAngles = new Vector3(angleStep * Random.Range(0, angles), -90f, -90f);
					}
					break;
				case "locker_A":
					obj.parent = spawn;
					// A locker gets the object on its left or right side at random.
					obj.localPosition = new Vector3(Random.Range(0, 2) != 0 ? 0.39f : -0.39f, 0.25f, -0.35f);
					obj.localEulerAngles = new Vector3(angleStep * Random.Range(0, angles), -90f, -90f);
					break;
			}
		}
		// Adds this floor's positions to the shared list, so the monster receives both floors.
		for(int i = 0; i < used.Count; i++)
		{
			positions.Add(used[i]);
		}
	}

	void SetMonster(List<Vector3> positions)
	{
		Object obj = Resources.Load("Prefabs/Monster/ENEMY");
		GameObject instance = Instantiate(obj) as GameObject;
		instance.name = obj.name;
		instance.GetComponent<MonsterController>().Set(positions);
	}

	void Awake ()
	{
		// Must run before SetFloor, which uses angleStep for the yaw.
		angleStep = 360f / angles;
		List<Vector3> positions = new List<Vector3>();
		List<Object> objects = new List<Object>(Resources.LoadAll("Prefabs/Medicines"));

		int countShift = Random.Range(0, 2);
		int count3rd = Random.Range(0, 2) != 0 ? 7 - countShift : 7 + countShift;
		SetFloor(ref positions, ref objects, new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawn_3rd")), count3rd);
		SetFloor(ref positions, ref objects, new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawn_4th")), 14 - count3rd);

		SetMonster(positions);
	}
}
