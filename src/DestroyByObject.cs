using UnityEngine;

/// <summary>
/// Removes a projectile when it touches an Enemy, Boundary or Ground tagged trigger.
/// </summary>
public class DestroyByObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
       if(other.gameObject.tag == "Enemy" || other.gameObject.tag == "Boundary" || other.gameObject.tag == "Ground")
        {
            // Objects tagged Bullet are only deactivated so a pool can reuse them; anything else
            // is destroyed.
            if(gameObject.tag == "Bullet")
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
