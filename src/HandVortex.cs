/*
 * A right mouse press plays a vortex animation and gathers Pullable objects around this object. It
 * drags them to a hand point and parents them to it, and after a pause turns each entry into one
 * ammo and destroys it. The isVortexing flag blocks a new pull until the coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HandVortex : MonoBehaviour
{
    public Transform vortexPoint;
    public Transform handPoint;

    public float lerpSpeed;
    public float sphereSize;

    public List<GameObject> pullableItems;

    public AmmoManager ammoManager;

    bool isVortexing;

    public GameObject[] Particles;

    public Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponentInChildren<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // The non-short-circuit & evaluates both sides but gives the same result as && for these
        // bools.
        if (Input.GetKeyDown(KeyCode.Mouse1) & !isVortexing)
        {
            StartCoroutine(HandVortexingPull());
        }
    }

    IEnumerator HandVortexingPull()
    {
        anim.SetBool("isVortexing", true);

        // Set before the first yield, so presses in later frames are ignored.
        isVortexing = true;

        DetectPullable(gameObject.transform.position, sphereSize);

        // lerpSpeed is used as the pull duration in seconds, as the move speed in units per second
        // and as the later wait; a value of 3 gives about 3 s of pulling at 3 units/s, then a
        // further 3 s wait.
        float timeRemaining = lerpSpeed;

        while (timeRemaining >= 0)
        {
            timeRemaining -= Time.deltaTime;

            foreach (GameObject item in pullableItems)
            {
                item.GetComponent<Rigidbody>().useGravity = false;

                // Turns off collisions within layer 9 project-wide, and nothing here turns them
                // back on.
                Physics.IgnoreLayerCollision(9, 9, true);

                item.transform.position = Vector3.MoveTowards(item.transform.position, handPoint.transform.position, lerpSpeed * Time.deltaTime);
                // Parenting makes the pulled items follow the hand as it moves.
                item.transform.parent = handPoint;
            }

            yield return null;
        }

        yield return new WaitForSeconds(lerpSpeed);

        // Adds one ammo for each list entry before the objects are destroyed.
        foreach (GameObject item in pullableItems)
        {
            ammoManager.UpdateAmmo();      
        }
      
        foreach (GameObject item in pullableItems)
        {         
            Destroy(item);
        }

        pullableItems.RemoveRange(0, pullableItems.Count);

        anim.SetBool("isVortexing", false);

        isVortexing = false;
    }

    /// <summary>
    /// Any collider in the sphere tagged Pullable adds its object, with no duplicate check.
    /// </summary>
    void DetectPullable(Vector3 center, float radius)
    {
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);
        int i = 0;

        while (i < hitColliders.Length)
        {
            if (hitColliders[i].gameObject.tag == "Pullable")
            {
                pullableItems.Add(hitColliders[i].gameObject);
            }
            i++;
        }
    }
}
