using UnityEngine;

/// <summary>
/// The controls panel shows only while Tab is held.
/// </summary>
public class Control_UI : MonoBehaviour
{
	
	public GameObject controlsUI;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			controlsUI.SetActive(true);
		}
		if (Input.GetKeyUp(KeyCode.Tab))
		{
			controlsUI.SetActive(false);
		}
    }
}
