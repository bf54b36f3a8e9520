/*
 * Component whose Start and Update bodies are empty, so it adds no behavior.
 */
using UnityEngine;

public class HttpRequesterManager : MonoBehaviour
{
void Start()
{
}

void Update()
{
}
}
