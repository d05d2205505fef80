using UnityEngine;

/// <summary>
/// Throws a vacuum grenade when any configured key is released.
/// </summary>
public class ThrowGrenade : MonoBehaviour
{
	[SerializeField] private KeyCode[] Throw;
 	
	public GameObject SpawnPoint;
 	
	public Rigidbody PrefabVacuumGrenade;
 	
	[Space]
 	
	public float throwSpeed = 10;

    // Start is called before the first frame update
    void Start()
    {
        
		
    }

    // Update is called once per frame
    void Update()
    {

		
		for (int i = 0; i < Throw.Length; i++)
		{
			if(Input.GetKeyUp(Throw[i]))
			{
				Rigidbody VacuumClone;
				
            	VacuumClone =  Instantiate(PrefabVacuumGrenade, SpawnPoint.transform.position , transform.rotation);
				// TransformDirection turns spawn-local forward into world space, so the throw
				// follows the spawn point's facing at throwSpeed.
				VacuumClone.velocity = SpawnPoint.transform.TransformDirection(Vector3.forward * throwSpeed);
				
				Debug.Log("GrenadeThrow");
			}
		}
    }
}
