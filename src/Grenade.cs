/*
 * Runs a timed sequence on a thrown grenade. After a delay it freezes in place, and after a second
 * delay it spawns a particle effect and collects Pullable-tagged objects within a radius. For
 * grenadeCountdown seconds it moves them toward the effect each frame, then waits once more.
 * Finally it credits one ammo per collected entry and destroys the objects, the effect and itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grenade : MonoBehaviour
{
	public float grenadeStarttime = 10f;
 
	public float grenadeLifetime = 10f;
 
	public float grenadeEndtime = 10f;
 
	public float grenadeCountdown = 10f;

	public float forceSpeed;
	public float dist;
	public int maxRange;
	
	Rigidbody rb;
	
	[Space]
	
	public float grenadeRadius = 10f;

    [Space]
    public GameObject Particles;

    public List<GameObject> pullableItems;

    public AmmoManager ammoManager;

    bool isPullable;

    GameObject Player;

	// Start is called before the first frame update
	void Start()
    {
		rb = GetComponent<Rigidbody>();

        Player = GameObject.FindGameObjectWithTag("Player");

        ammoManager = GameObject.FindGameObjectWithTag("AmmoManager").GetComponent<AmmoManager>();

        // The grenade's whole lifetime runs in this one coroutine; Update does nothing.
        StartCoroutine(VacuumGrenade());
    }

    // Update is called once per frame
    void Update()
    {
       
    }

	public IEnumerator VacuumGrenade()
	{
		yield return new WaitForSeconds (grenadeStarttime);
		
		// Freezes position and X/Z rotation while leaving Y rotation free.
		rb.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		
		yield return new WaitForSeconds(grenadeLifetime);

        GameObject Clone;

        // The effect sits 2 units above the grenade, and the items are pulled toward it.
        Clone = Instantiate(Particles, new Vector3(transform.position.x, transform.position.y + 2, transform.position.z), transform.rotation);

        DetectPullable(gameObject.transform.position, grenadeRadius);

        float timeRemaining = grenadeCountdown;
        // Each pass subtracts one frame's time and yields once, so the loop lasts about
        // grenadeCountdown seconds; MoveTowards never overshoots, so items stop at the target.
        while (timeRemaining >= 0)
        {
            timeRemaining -= Time.deltaTime;

            foreach (GameObject item in pullableItems)
            {
                item.GetComponent<Rigidbody>().useGravity = false;

                item.transform.position = Vector3.MoveTowards(item.transform.position, Clone.transform.position, forceSpeed * Time.deltaTime);
            }

            yield return null;
        }

		Debug.Log("Grenade attack");

		yield return new WaitForSeconds(grenadeEndtime);

        // Calls UpdateAmmo once for each entry in the list.
        foreach (GameObject item in pullableItems)
        {
            ammoManager.UpdateAmmo();
        }

        foreach (GameObject item in pullableItems)
        {
            Destroy(item);
        }

        Destroy(Clone);

        // Empties the list once its objects are destroyed.
        pullableItems.RemoveRange(0, pullableItems.Count);

        Destroy(gameObject);
	}

	void DetectPullable(Vector3 center , float radius)
    {
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);
        int i = 0;

        while (i < hitColliders.Length)
        {
            // The list is not checked for duplicates, so an object with several colliders in range
            // is added once per collider.
            if (hitColliders[i].gameObject.tag == "Pullable")
            {
                pullableItems.Add(hitColliders[i].gameObject);              
            }
            i++;
        }
    }
}
