/*
 * A pooled object counts as available while its GameObject is inactive, and MakeAvailable
 * deactivates it; subclasses can redefine both.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour
{
    private int age = 0;
    public int Age { get { return age; } set { age = value; } }

    public virtual bool IsAvailable()
    {
        return !gameObject.activeSelf;
    }

    public virtual void MakeAvailable()
    {
        gameObject.SetActive(false);
    }
}
