/*
 * Keeps its GameObject alive across scene loads. It exposes the HttpRequesterManager and
 * EventManager children, and their components, through static fields for global access.
 */
using UnityEngine;

public class UnDisposableObjectsManager : MonoBehaviour
{
public static GameObject m_obj_HttpRequester;
public static GameObject m_obj_EventManager;

public static HttpRequester_ForStructure m_HttpRequester;
public static EventManager               m_EventManager;

void Awake()
{
	DontDestroyOnLoad( transform.gameObject );

	// The child names must match exactly, and Awake must run before any static field is used.
	m_obj_HttpRequester = transform.FindChild( "HttpRequesterManager" ).gameObject;
	m_obj_EventManager  = transform.FindChild( "EventManager"         ).gameObject;

	m_HttpRequester = m_obj_HttpRequester.GetComponent<HttpRequester_ForStructure>();
	m_EventManager  = m_obj_EventManager .GetComponent<EventManager              >();
}
}
