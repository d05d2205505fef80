/*
 * Shows a health value on a floating text object and turns that text each frame to face the player
 * on the horizontal plane. Health drops when a layer-10 collider enters this trigger, and it
 * resets to 100 at zero or below.
 */
using UnityEngine.UI;
using UnityEngine;

public class Bot_Health : MonoBehaviour
{
    public float botHealth;
    public float bulletDamage;
    public GameObject botHealthText;
    public GameObject player;

    Bot_Spawner botSpawner;

    // Start is called before the first frame update
    void Start()
    {
        botHealthText.GetComponent<Text>().text = botHealth.ToString();

        botSpawner = GameObject.FindGameObjectWithTag("BotSpawner").GetComponent<Bot_Spawner>();

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 direction = botHealthText.transform.position - player.transform.position;

        // Zeroing y keeps the label upright; the Slerp then eases it toward that facing at a rate
        // scaled by frame time.
        direction.y = 0;

        Quaternion lookRotation = Quaternion.LookRotation(direction);

        botHealthText.transform.rotation = Quaternion.Slerp(botHealthText.transform.rotation, lookRotation, Time.deltaTime * 2.0f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 10)
        {
            botHealth -= bulletDamage;           
            botHealthText.GetComponent<Text>().text = botHealth.ToString();
        }

        // Checked on every trigger entry: for example, 30 health with 40 damage drops to -10 and
        // is then set straight to 100.
        if(botHealth <= 0)
        {
            botHealth = 100;
            botHealthText.GetComponent<Text>().text = botHealth.ToString();
        }
    }
}
