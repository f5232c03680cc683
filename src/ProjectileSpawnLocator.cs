using UnityEngine;


/*
 *Used to get the transform of the projectile spawn in the scene.
 */
public class ProjectileSpawnLocator : MonoBehaviour
{

    public static ProjectileSpawnLocator instance;
    /// <summary>
    /// Set in Start, so other scripts reading instance during Awake see null.
    /// </summary>
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
