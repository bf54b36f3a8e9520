/*
 * Stores a target object, message name and tutorial id; when touched, plays a sound, sends that
 * message with the id to the target, then destroys itself.
 */
using System;
using UnityEngine;

public class Tutorial_Focus : MonoBehaviour
{

    private string get_send_tuto_id;

    private string get_send_msg;

    private GameObject get_send_obj;

    public void ShowFocus(GameObject send_obj, string send_msg, string send_tuto_id)
    {
        this.get_send_msg = send_msg;
        this.get_send_obj = send_obj;
        this.get_send_tuto_id = send_tuto_id;
    }

    private void TouchedFocus()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        // ShowFocus must run first, or the target is null here.
        this.get_send_obj.SendMessage(this.get_send_msg, this.get_send_tuto_id, SendMessageOptions.DontRequireReceiver);
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
