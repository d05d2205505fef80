/*
 * Creates amountToPool inactive copies of one prefab up front and hands out an inactive copy on
 * request. When every copy is active, it creates a new one if shouldExpand is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler SharedInstance;

    public List<GameObject> pooledObjects;

    public GameObject objectToPool;

    public int amountToPool;

    public bool shouldExpand = true;

    private void Awake()
    {
        // The most recently woken instance becomes SharedInstance.
        SharedInstance = this;
    }

    void Start()
    {     
        // Rebuilds the list, replacing anything assigned in the Inspector.
        pooledObjects = new List<GameObject>();
        for(int i = 0; i < amountToPool; i++)
        {
            GameObject obj = Instantiate(objectToPool);
            obj.SetActive(false);
            pooledObjects.Add(obj);
        }
    }

    public GameObject GetPooledObject()
    {
        for(int i =0; i < pooledObjects.Count; i++)
        {
            // The returned object is still inactive, so the caller must activate it, or the next
            // call returns the same object.
            if(!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        if(shouldExpand)
        {
            GameObject obj = Instantiate(objectToPool);
            obj.SetActive(false);
            pooledObjects.Add(obj);
            return obj;
        }

        // Returns null when every copy is active and shouldExpand is false.
        return null;
    }

   
    void Update()
    {
        
    }
}
