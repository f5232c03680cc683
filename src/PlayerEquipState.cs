using UnityEngine;

/// <summary>
/// Holds no state and does nothing per frame; equipped items are tracked by StoreManager instead.
/// </summary>
public class PlayerEquipState : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
