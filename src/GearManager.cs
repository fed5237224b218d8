/*
 * Holds the uniform, boots and ball gear arrays set in the inspector. On Awake it gives each item
 * an id equal to its array index, then marks as owned every index listed in DataSaveManager's
 * unlock lists. The getters hand out items by id and return null for an id out of range.
 */
using UnityEngine;

public class GearManager : MonoBehaviour
{
    public Gear[] uniforms;
    public Gear[] boots;
    public Gear[] balls;

    public void Awake()
    {
        // Ids match array positions, so the saved unlock indices and the getters' ids refer to the
        // same items.
        for(int i = 0; i < uniforms.Length; i++)
        {
            uniforms[i].SetId(i);
        }
        for (int i = 0; i < boots.Length; i++)
        {
            boots[i].SetId(i);
        }
        for (int i = 0; i < balls.Length; i++)
        {
            balls[i].SetId(i);
        }

        LoadUnlockedGear();
    }

    private void LoadUnlockedGear()
    {
        // Each saved index must be within its array; an out-of-range index throws, and a repeated
        // index just sets owned again.
        for(int i = 0; i < DataSaveManager.uniformsUnlocked.Count; i++)
        {
            uniforms[DataSaveManager.uniformsUnlocked[i]].SetOwned();
        }
        for (int i = 0; i < DataSaveManager.bootsUnlocked.Count; i++)
        {
            boots[DataSaveManager.bootsUnlocked[i]].SetOwned();
        }
        for (int i = 0; i < DataSaveManager.ballsUnlocked.Count; i++)
        {
            balls[DataSaveManager.ballsUnlocked[i]].SetOwned();
        }
    }

    public void GetUniform(int id, out Gear uniform)
    {
        // Defaults to null, so callers must check for null when the id is below 0 or past the end.
        uniform = null;
        if (id < uniforms.Length && id >= 0)
        {
            uniform = uniforms[id];
        }
    }

    public void GetBoots(int id, out Gear boots)
    {
        boots = null;
        if (id < this.boots.Length && id >= 0)
        {
            boots = this.boots[id];
        }
    }

    public void GetBall(int id, out Gear ball)
    {
        ball = null;
        if (id < balls.Length && id >= 0)
        {
            ball = balls[id];
        }
    }
}
