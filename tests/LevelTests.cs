using UnityEngine;
using Xunit;

/// <summary>Plays the level that example/ builds through its line reader and reads the outcome off the real objects.</summary>
public class LevelTests
{
    static string AmmoText() => GameObject.FindGameObjectWithTag("AmmoManager").GetComponent<AmmoManager>().ammoUi.text;

    [Fact]
    public void Ammo_HAddsOneAndIRemovesOne()
    {
        Level.Start(false);
        Level.Play("1 H");
        Level.Play("1");
        Level.Play("1 H");
        Level.Play("1");
        Level.Play("1 I");
        Assert.Equal("Ammo:1", AmmoText());
    }
}
