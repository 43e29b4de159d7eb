using UnityEngine;

// This script is used to pass the corresponding custom function from Unity to visual novel maker

public class CE_CustomFunctions : MonoBehaviour
{
    public static CE_CustomFunctions core;

    /// <summary>
    /// Choices invoke methods here by name through functionsToInvoke, so those names must match a
    /// method on this class.
    /// </summary>
    public void example()
    {
        Debug.Log("I got invoked!");
    }

    private void Awake()
    {
        // declare a singleton
        if (core == null)
        {
            core = this;
        }
    }
}
