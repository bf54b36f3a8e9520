/*
 * Declares a MonoBehaviour with no members; as a component it carries no behaviour.
 */
using UnityEngine;

public class CD_IAPHelper : MonoBehaviour {

}
