/*
 * Scrolls pooled trees and rail segments backward along z to suggest train motion. Awake fills
 * both pools and pre-places objects across the view. Update moves the active ones, returns those
 * past z -140 to their queue, adds a mirrored tree pair on a timer, and extends the rail until it
 * reaches z 140. Objects are reused through the queues and instantiated only when a pool is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class EnviromentSpawner : MonoBehaviour
{
    #region FIELDS
    #region PRIVATE
		#region CONSTS
			/// <summary>
			/// Seconds between tree pairs; at most one pair is added per frame.
			/// </summary>
			const float spawnFreq = 0.05f;
		#endregion

		#region STATIC
		#endregion

		#region NON-STATIC
		#endregion

		#region STRUCTS / ENUMS / INTERFACES
		#endregion

		#region TIMERS
			float spawnTimer;
		#endregion

		#region INSPECTOR ASSIGNED	
			#region PREFABS
				[Header("Prefabs")]
				public GameObject treePrefab;
				public GameObject railPrefab;

			#endregion

			#region SETTINGS
				[Header("Settings")]
				[SerializeField] float treeSpeed;
				[SerializeField] float trackSpeed;
				[SerializeField] float treePoolInitSize;
				[SerializeField] float railPoolInitSize;

			#endregion

			#region OBJ LINKS
				[Header("Obj Links")]
				[SerializeField] Transform treeParent;
				[SerializeField] Transform railParent;
				[SerializeField] Transform closePos;
				[SerializeField] Transform farPos;

			#endregion
		#endregion

		#region READONLY / CONSTANTS
			/// <summary>
			/// One rail segment's z length; consecutive segments are placed this far apart.
			/// </summary>
			readonly Vector3 railLength = new Vector3(0, 0, 1.75f); 
		#endregion

		#region COMPONENTS/GRAB ASIGNED
		#endregion
	#endregion
	#endregion

	#region OTHER							
		Vector3 treeSpawnVector;
				
		readonly List<Transform> treeActive = new List<Transform>();
		readonly Queue<Transform> treePool = new Queue<Transform>();

		readonly List<Transform> railActive = new List<Transform>();
		readonly Queue<Transform> railPool = new Queue<Transform>();

		
	#endregion

    #region METHODS
		void Awake()
		{
			spawnTimer = spawnFreq;
			// Random points along this vector, from closePos, give each tree's spawn position.
			treeSpawnVector = farPos.position - closePos.position;

			// Create the trees at the start for the pooling system
			for (int i = 0; i < treePoolInitSize; i++)
			{
				Transform tree = Instantiate(treePrefab, treeParent).transform;
				tree.gameObject.SetActive(false);
				treePool.Enqueue(tree);
			}
			// Pre-places pairs for the view. For example, treePoolInitSize 100 gives 40
			// iterations, 80 trees, at z from 140 down to 81.5.
			for (int i = 0; i < (treePoolInitSize - 20) / 2; i++)
			{
				// Because this is two trees, one directly opposite, we get half as many runs through the loop making enough for the view
				Vector3 wPos = closePos.position + UnityEngine.Random.value * treeSpawnVector;
				wPos.z = 140f - i * 1.5f;

				treeActive.Add(GetTree());
				treeActive[treeActive.Count-1].position = wPos;

				// negate to get otherside of train
				wPos.x = -wPos.x;

				treeActive.Add(GetTree());
				treeActive[treeActive.Count-1].position = wPos;
			}

			// Create the rails at the start for the pooling system
			Vector3 wRailPos = new Vector3(0, -1, 0);
			for (int i = 0; i < railPoolInitSize; i++)
			{
				Transform rail = Instantiate(railPrefab, railParent).transform;
				// Segments are laid from z -140 until 280 units are covered. With length 1.75 that
				// is indices 0 to 159, so 160 segments. Any extra segments go to the pool.
				if (i * railLength.z < 280)
				{
					wRailPos.z = -140 + i * railLength.z;
					rail.position = wRailPos;
					railActive.Add(rail);
				}
				else
				{
					rail.gameObject.SetActive(false);
					railPool.Enqueue(rail);
				}
				
			}
		}

		void Update()
		{
			// Walking backward means removal by PoolTree does not skip the next element.
			for (int i = treeActive.Count - 1; i >= 0; i--)// Backwards for pooling
			{
				if (treeActive[i].position.z < -140)
				{
					PoolTree(treeActive[i]);
				}
				else
				{
					// Translate defaults to local space, so each tree moves along its own back
					// direction.
					treeActive[i].Translate(-Vector3.forward * Time.deltaTime * treeSpeed);
				}
			}
			spawnTimer -= Time.deltaTime;
			// The timer stays around spawnFreq: it spawns once when it dips below, then adds
			// spawnFreq back.
			if (spawnTimer < spawnFreq)
			{
				spawnTimer += spawnFreq;
				// The per-frame pair spawns at closePos plus a random fraction of the close-to-far
				// vector.
				Vector3 wPos = closePos.position + UnityEngine.Random.value * treeSpawnVector;
				// Spawn two oposite sides of train trees
				treeActive.Add(GetTree());
				treeActive[treeActive.Count - 1].position = wPos;

				wPos.x = -wPos.x;
				treeActive.Add(GetTree());
				treeActive[treeActive.Count - 1].position = wPos;
			}

			// rail stuff
			for (int i = railActive.Count - 1; i >= 0; i--)// backwards for pooling
			{
				if (railActive[i].position.z < -140)
				{
					PoolRail(railActive[i]);
				}
				else
				{
					railActive[i].Translate(-Vector3.forward * Time.deltaTime * trackSpeed);
				}
			}
			// The last list entry is the farthest segment, because segments are appended in z
			// order and all move at the same speed. New segments chain from it until z 140 is
			// covered.
			if (railActive.Count > 0)
			{
				Vector3 lastRailPos = railActive[railActive.Count - 1].position;
				while (lastRailPos.z < 140)
				{
					railActive.Add(GetRail());
					railActive[railActive.Count - 1].position = lastRailPos + railLength;
					lastRailPos = railActive[railActive.Count - 1].position;
				}
			}
		}
		Transform GetTree()
		{
			// An empty pool instantiates a fresh tree instead of failing.
			if (treePool.Count == 0)
			{
				return Instantiate(treePrefab, treeParent).transform;
			}
			Transform t = treePool.Dequeue();
			t.gameObject.SetActive(true);
			return t;
		}
		void PoolTree(Transform tree)
		{
			// Removes from the active list before deactivating, so Update stops moving the tree.
			treeActive.Remove(tree);
			tree.gameObject.SetActive(false);
			treePool.Enqueue(tree);
		}

		Transform GetRail()
		{
			if (railPool.Count == 0)
			{
				return Instantiate(railPrefab, railParent).transform;
			}
			Transform t = railPool.Dequeue();
			t.gameObject.SetActive(true);
			return t;
		}
		void PoolRail(Transform rail)
		{
			railActive.Remove(rail);
			rail.gameObject.SetActive(false);
			railPool.Enqueue(rail);
		}
	#endregion
}
