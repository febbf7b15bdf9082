/*
 * Instantiates a mirrored pair of trees at z 140 every spawnFreq seconds, moves all trees
 * backward, and destroys any past z -140. It uses no pooling.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TreeSpawner : MonoBehaviour
{
    public GameObject treePrefab;
    public Transform closePos;
    public Transform farPos;
    public float spawnFreq = 0.05f;
    public float treeSpeed;
    float lastSpawn;
    Vector3 wantedPos;
    Quaternion wantedRot;
    List<Transform> trees = new List<Transform>();
    List<Transform> treesToDestroy = new List<Transform>();
    void Update()
    {
        lastSpawn += Time.deltaTime;
        if (lastSpawn > spawnFreq)
        {
            // x is random between closePos.x and farPos.x, and the next pair member negates it for
            // the other side. Height and start depth are fixed.
            wantedPos = new Vector3(UnityEngine.Random.Range(closePos.position.x,farPos.position.x),-1.81f,140f);
            wantedRot = Quaternion.identity;
            trees.Add(Instantiate(treePrefab,wantedPos,wantedRot,transform).transform);
            wantedPos = new Vector3(-UnityEngine.Random.Range(closePos.position.x,farPos.position.x),-1.81f,140f);
            wantedRot = Quaternion.identity;
            trees.Add(Instantiate(treePrefab,wantedPos,wantedRot,transform).transform);
            lastSpawn = 0;
        }
        // Trees to remove are only collected here, because removing from trees inside its own
        // foreach would throw.
        foreach (Transform tree in trees)
        {
            tree.Translate(-Vector3.forward * Time.deltaTime * treeSpeed);
            if (tree.position.z < -140)
            {
                treesToDestroy.Add(tree);
            }
        }
        foreach (Transform tree in treesToDestroy)
        {
            trees.Remove(tree);
            Destroy(tree.gameObject);
        }
        // Starts a fresh, empty list for the next frame.
        treesToDestroy = new List<Transform>();
    }
}
