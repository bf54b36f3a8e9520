/*
 * Handles a tap on one list slot, which first plays sound effect 2. When list_check is "false", it
 * looks up its row in db_tamhum_list and gathers the unmet requirements into one message: a
 * missing mandrake given by check_mand_type and check_mand_id, and the number of missing entries
 * among check_tam_1 to check_tam_3. It shows that message with ViewMsg. Otherwise it passes the
 * row to the Tamhum_List clone in the scene to start it.
 */
using UnityEngine;

using OwlDataAssetComponent;
using Syderex.CodeExtensions;
using System.Collections.Generic;



public class Tamhum_Slot : MonoBehaviour
{
    /// <summary>
    /// list_id selects the db_tamhum_list row, and list_check is compared as the text "false", so
    /// any other value, null included, starts the entry directly.
    /// </summary>
    public string list_id;
    public string list_check;

    public void TamhumStart()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

        if (list_check == "false")
        {
            // Takes the first row that matches the id, so at least one matching row must exist.
            Dictionary<string, string> tamhum_temp_data = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", list_id)[0];

            string message = string.Empty;

            // 만드라고라 있는지 체크
            if (tamhum_temp_data["check_mand_type"] != "-" && tamhum_temp_data["check_mand_id"] != "-")
            {
                // NSR
                if (tamhum_temp_data["check_mand_type"] == "0")
                {
                    // The message is set only when the owned count of that mandrake is zero or
                    // less, and the template is filled with its title, name and number.
                    if (msystem.GetMandCount(tamhum_temp_data["check_mand_type"].ToInt(), tamhum_temp_data["check_mand_id"].ToInt()) <= 0)
                    {
                        Dictionary<string, string> temp_mand = msystem.GetMandrakeData(tamhum_temp_data["check_mand_type"], tamhum_temp_data["check_mand_id"]);
                        message = string.Format(msystem.TextLoad(227), temp_mand["character_title"], temp_mand["character_name"], temp_mand["no"]);
                    }
                }
                // NSN
                else if(tamhum_temp_data["check_mand_type"] == "1")
                {
                    if (msystem.GetMandCount(tamhum_temp_data["check_mand_type"].ToInt(), tamhum_temp_data["check_mand_id"].ToInt()) <= 0)
                    {
                        Dictionary<string, string> temp_mand = msystem.GetMandrakeData(tamhum_temp_data["check_mand_type"], tamhum_temp_data["check_mand_id"]);
                        message = string.Format(msystem.TextLoad(256), temp_mand["character_title"], temp_mand["character_name"], temp_mand["no"]);
                    }
                }
                // HR
                else
                {
                    if (msystem.GetMandCount(tamhum_temp_data["check_mand_type"].ToInt(), tamhum_temp_data["check_mand_id"].ToInt()) <= 0)
                    {
                        Dictionary<string, string> temp_mand = msystem.GetMandrakeData(tamhum_temp_data["check_mand_type"], tamhum_temp_data["check_mand_id"]);
                        message = string.Format(msystem.TextLoad(257), temp_mand["character_title"], temp_mand["character_name"], temp_mand["no"]);
                    }
                }
            }

            // 한움이 있는지 체크
            int tamhumCount = 0;

            // Each of the three check_tam fields counts once when it is set and LoadTamhumData
            // returns zero or less; for example, "5" with LoadTamhumData(5) = 0 and two "-" fields
            // gives 1.
            if (tamhum_temp_data["check_tam_1"] != "-" && msystem.LoadTamhumData(tamhum_temp_data["check_tam_1"].ToInt()) <= 0)
            {
                tamhumCount++;
            }

            if (tamhum_temp_data["check_tam_2"] != "-" && msystem.LoadTamhumData(tamhum_temp_data["check_tam_2"].ToInt()) <= 0)
            {
                tamhumCount++;
            }

            if (tamhum_temp_data["check_tam_3"] != "-" && msystem.LoadTamhumData(tamhum_temp_data["check_tam_3"].ToInt()) <= 0)
            {
                tamhumCount++;
            }
            
            if (tamhumCount > 0)
            {
                if(message == string.Empty)
                {
                    message += string.Format(msystem.TextLoad(228), tamhumCount);
                }
                else
                {
                    // Two blank-line breaks separate the mandrake text from the count line when
                    // both apply.
                    message = message + System.Environment.NewLine + System.Environment.NewLine + string.Format(msystem.TextLoad(228), tamhumCount);
                }
            }

            // The message is shown even when every requirement is met, and in that case it is
            // empty.
            GameObject.Find("mainControl").GetComponent<Main_Control>().ViewMsg(message, msystem.TextLoad(3), 0, string.Empty);
        }
        else
        {
            // Finds the list by its instantiated clone name and hands it the full row for this id.
            GameObject.Find("Tamhum_List(Clone)").GetComponent<Tamhum_List>().StartTamhum(OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", list_id)[0]);
        }
    }
}
