/*
 * Keeps its GameObject across scene loads by marking it in Awake.
 */
using UnityEngine;

public class DontDestory : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
