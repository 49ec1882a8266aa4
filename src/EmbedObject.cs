/*
 * Empty singleton component that CzTimer uses to host its real-time coroutines.
 */
using UnityEngine;

public class EmbedObject : SingletonGameObject<EmbedObject>
{
    public void Start()
    {
    }
}
