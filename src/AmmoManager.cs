using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class AmmoManager : MonoBehaviour
{
    public Text ammoUi;

    public List<GameObject> ammoPool = new List<GameObject> ();
    public List<GameObject> ammoPrefabs = new List<GameObject> ();
 
    // Start is called before the first frame update
    void Start()
    {
        ammoUi.text = "Ammo:" + ammoPool.Count;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            UpdateAmmo();
        }

        if(Input.GetKeyDown(KeyCode.I))
        {
            DecreaseAmmo();
        }
    }

    public void UpdateAmmo()
    {
        // Integer Random.Range excludes the upper bound, so index runs from 0 to Count-1; with an
        // empty ammoPrefabs list the Add below throws.
        int index = Random.Range(0, ammoPrefabs.Count);

        ammoPool.Add(ammoPrefabs[index]);

        ammoUi.text = "Ammo:" + ammoPool.Count;
    }

    public void DecreaseAmmo()
    {
        // The guard means a call on an empty pool only refreshes the label.
        if (ammoPool.Count > 0)
        {
            ammoPool.RemoveAt(ammoPool.Count - 1);
        }

        ammoUi.text = "Ammo:" + ammoPool.Count;
    }
}
