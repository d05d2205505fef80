/*
 * Fires the newest entry of the AmmoManager pool as a physics projectile when any configured key
 * is pressed. A shot needs ammo and an elapsed cooldown, and afterwards that entry is removed from
 * the pool.
 */
using UnityEngine;

public class FireBullet : MonoBehaviour
{
    public GameObject SpawnPoint;
    [SerializeField] private KeyCode[] Fire;
    public float speed = 100;
    public float fireRate = 1;
    float nextFire;

    AmmoManager ammoManager;

    // Start is called before the first frame update
    void Start()
    {
        ammoManager = GameObject.FindGameObjectWithTag("AmmoManager").GetComponent<AmmoManager>();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < Fire.Length; i++)
        {
            if (Input.GetKeyDown(Fire[i]))
            {
                Debug.Log("trigger");
                // Both gates must pass, and a press during cooldown is dropped, not queued; with
                // fireRate 1 and a shot at time 5, presses do nothing until time passes 6.
                if (ammoManager.ammoPool.Count > 0)
                {
                    if (Time.time > nextFire)
                    {
                        nextFire = Time.time + fireRate;

                        Trigger();
                    }
                }
            }
        }
    }

    public void Trigger()
    {
        // Collisions between layers 10 and 11 are turned off project-wide from the first shot
        // onward.
        Physics.IgnoreLayerCollision(10, 11, true);

        GameObject BulletClone;

        // Spawns the last pool entry, the same one DecreaseAmmo removes below.
        BulletClone = Instantiate(ammoManager.ammoPool[ammoManager.ammoPool.Count-1], SpawnPoint.transform.position, SpawnPoint.transform.rotation);

        BulletClone.GetComponent<Rigidbody>().AddForce(SpawnPoint.transform.forward * speed, ForceMode.Force);

        ammoManager.DecreaseAmmo();
    }
}
