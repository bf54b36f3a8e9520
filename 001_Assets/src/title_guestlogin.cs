/*
 * Declares title_guestlogin as a MonoBehaviour that has no fields or methods.
 */
using UnityEngine;

public class title_guestlogin : MonoBehaviour {
}
