/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class CUIElement : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
