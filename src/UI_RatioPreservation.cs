/*
 * Defines a component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class UI_RatioPreservation : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
