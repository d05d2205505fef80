/*
 * While the right mouse button is held, scans for Pullable objects near a detection point and
 * pulls the first queued one toward a hoover point. An object that reaches the point is destroyed
 * and adds one ammo. An object that drifts too far on the horizontal plane is dropped, and
 * releasing the button ends the pull.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hoover : MonoBehaviour
{
    public List<GameObject> pullableItems;

    bool moving;
    bool isFiring;

    public int counter;

    public float suckSpeed;
    public float detectArea;
    public float hooverSuckDistance;

    public Transform HooverPos;
    public Transform detectAreaPos;
    public AmmoManager ammoManager;
    // Start is called before the first frame update
    void Start()
    {
        ammoManager = GameObject.FindGameObjectWithTag("AmmoManager").GetComponent<AmmoManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // GetKey is true on every frame the button is held, so scanning and pulling run each
        // frame.
        isFiring = Input.GetKey(KeyCode.Mouse1);

        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
           
        }
        if (isFiring)
        {
            // The scan runs every frame and appends newly found objects to the end of the queue.
            DetectPullable(detectAreaPos.position, detectArea);

            HooverUp();
        }

        if(!isFiring)
        {
            // Releasing the button gives the queued items their gravity back and drops the queue.
            foreach (GameObject item in pullableItems)
            {
                item.GetComponent<Rigidbody>().useGravity = true;
            }

            pullableItems.Clear();
        }

    }

    public void HooverUp()
    {
        if (pullableItems.Count > 0)
        {

            pullableItems[0].GetComponent<Rigidbody>().useGravity = false;

            // With y zeroed, only horizontal distance counts, so a vertical gap never drops an
            // item.
            Vector3 direction = pullableItems[0].transform.position - HooverPos.transform.position;

            direction.y = 0;

            float distance = direction.magnitude;

            // An item at or beyond hooverSuckDistance gets gravity back and leaves the queue. The
            // next item is then pulled in the same frame, or the method returns if the queue is
            // empty.
            if (distance >= hooverSuckDistance)
            {
                pullableItems[0].GetComponent<Rigidbody>().useGravity = true;
                pullableItems.RemoveAt(0);

                if (pullableItems.Count == 0)
                {
                    return;
                }
            }

            pullableItems[0].transform.position = Vector3.MoveTowards(pullableItems[0].transform.position, HooverPos.transform.position, suckSpeed * Time.deltaTime);

            // MoveTowards returns the target itself once it is within one step; with suckSpeed 5
            // and a 0.02 s frame, the step is 0.1, so an item lands once it is under 0.1 away.
            if (pullableItems[0].transform.position == HooverPos.transform.position)
            {
                Destroy(pullableItems[0]);
                pullableItems.RemoveAt(0);

                ammoManager.UpdateAmmo();
            }
        }

    }
    void DetectPullable(Vector3 center, float radius)
    {
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);
        int i = 0;

        while (i < hitColliders.Length)
        {
            if (hitColliders[i].gameObject.tag == "Pullable")
            {

                // Returns at the first Pullable already queued, so colliders after it in the array
                // are not added this frame.
                if (pullableItems.Contains(hitColliders[i].gameObject) == true)
                {
                    return;
                }        
                pullableItems.Add(hitColliders[i].gameObject);
            }
            i++;
        }
    }
}
