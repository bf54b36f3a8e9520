/*
 * Declares a MonoBehaviour with no fields or methods, so attaching it adds an empty component.
 */
using UnityEngine;

public class CDPushServerManager : MonoBehaviour {


}
