/*
 * Creates a copy of the bot prefab at this object's position and rotation each time SpawnBot is
 * called.
 */
using UnityEngine;

public class Bot_Spawner : MonoBehaviour
{
    public GameObject bot;

    public void SpawnBot()
    {
        Instantiate(bot, transform.position , transform.rotation);   
    }
}
