/*
 * Builds the scrolling list of mandrake compositions, with three recipes per list row.
 * SetListCombineMand filters the recipe rows, groups their indexes in threes in setList, sets the
 * dynamic list's capacity and draws the visible rows. The list controller calls SlotUpdateHandler
 * again as rows are reused. Each cell shows one of three things: the owned result, a
 * short-materials or can-combine state icon, or an empty outline that cannot be opened when the
 * ingredient mandrake is not owned.
 */
using Syderex.OwlNGUIExtensions;
using UnityEngine;
using System;
using System.Collections.Generic; 
using Syderex.CodeExtensions;

public class combine_list : MonoBehaviour
{
	public UIGrid List_Grid;
	public SysFontText List_Count;
	public OwlNGUIDynamicList ListController;
	
	private Dictionary<int, Dictionary<string,string>> getDB;

	private Dictionary<int, List<int>> setList;

	private void Start()
	{
		// OnListInitialised triggers the first build; OnDestroy removes both handlers.
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += SetListCombineMand;
	}

	private void OnDestroy()
	{
	    ListController.OnListItemUpdated -= SlotUpdateHandler; 
        ListController.OnListInitialised -= SetListCombineMand;
	}
	
	public void SetListCombineMand()
	{
		List_Count.Text = string.Format(msystem.TextLoad(376), msystem.GetMixMandrakeHaveCount(), msystem.GetMixMandrakeTotalCount());
		
		Dictionary<int, Dictionary<string,string>> tmpDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mand_list", "list_get", "1");

		
		
		// 저장 리스트
		getDB = new Dictionary<int, Dictionary<string,string>>();
		int count = 0;
		
		// Rows with get "0" are kept only if their composite result is already owned, rows with
		// "1" are always kept, and any other value is dropped. count keeps the keys contiguous
		// from 0.
		for(int i = 0; i < tmpDB.Count; ++i)
		{
			// 손에 넣은 재료를 갖지 못한 것과 있는것중 갖지 못한것을 걸러냄
			
			if(tmpDB[i]["get"] == "0")
			{
				if((msystem.GetMandCount(2, tmpDB[i]["result_id"].ToInt()))> 0)
				{
					getDB.Add(count, tmpDB[i]);
					++count;
				}
			}
			else if(tmpDB[i]["get"] == "1")
			{
				getDB.Add(count, tmpDB[i]);
				++count;
			}
		}
		
		
		setList = new Dictionary<int, List<int>>();
		
		List<int> tmpList = new List<int>();
		count = 0;
		// Groups filtered indexes in threes; for example, 7 rows give setList {0:[0,1,2],
		// 1:[3,4,5], 2:[6]}.
		for(int i = 0; i< getDB.Count; ++i)
		{
			tmpList.Add(i);
			if( i % 3 == 2)
			{
				setList.Add(count, tmpList);
				tmpList = new List<int>();
				++count;
			}
		}
		if(tmpList.Count > 0)
		{
			setList.Add(count, tmpList);
		}
		
		// One list item per group of three, so Capacity is the row count, not the recipe count.
		ListController.Capacity = setList.Count;
		
		ListController.RefreshListItems();
		
		ShowCombine();
	}
	
	
	private void ShowCombine()
	{
		// Only rows currently visible are drawn here; others are drawn when the controller reports
		// them.
		for(int i = 0; i < ListController.Capacity; ++i)
		{
			if(ListController.IsListItemVisible(i))
			{
				SlotUpdateHandler(ListController.GetListItemAt(i), i);
			}
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	public void SlotUpdateHandler(GameObject target, int i)
	{
		for(int j = 0; j < target.transform.childCount; ++j)
		{
			GameObject child = target.transform.GetChild(j).gameObject;
			
			// Every child is renamed to its row index.
			child.name = i.ToString();
			
			// The last row may hold only one or two recipes, so the remaining columns are hidden.
			if(j < setList[i].Count)
			{
				child.SetActive(true);
				tk2dBaseSprite cell_icon = child.transform.FindChild("0_icon").GetComponent<tk2dBaseSprite>();
				cell_icon.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_mand_list_mix", "sprite", getDB[setList[i][j]]["result_id"]));

				child.GetComponent<combine_list_slot>().item_id = getDB[setList[i][j]]["id"];
				
				// 현재 멘드라고라 보유 상황
				child.GetComponent<combine_list_slot>().touched = true;
				// An owned composite result hides the state icon and makes a tap open its details.
				if(msystem.GetMandCount(2, getDB[setList[i][j]]["result_id"].ToInt()) > 0)
				{
					child.GetComponent<combine_list_slot>().have_check = true;
					child.GetComponent<combine_list_slot>().mand_id = getDB[setList[i][j]]["result_id"].ToInt();

					child.transform.FindChild("state").gameObject.SetActive(false);
				}
				else
				{
					child.GetComponent<combine_list_slot>().have_check = false;

					switch(CheckComineListState(getDB[setList[i][j]]))
					{
						// 멘드라고라 없음
					case"mandrake_nai":
						child.transform.FindChild("state").gameObject.SetActive(false);
						child.GetComponent<combine_list_slot>().touched = false;
						
						// 멘드라고라 속성 확인
						if(msystem.GetMandrakeData("2", getDB[setList[i][j]]["result_id"])["attribute"] == "-")
						{		
							cell_icon.SetSprite("mandrake_n_empty");
						}
						else
						{
							cell_icon.SetSprite("mandrake_r_empty");
						}
						break;
						// 재료가 부족
					case"material_boojok":
						child.transform.FindChild("state").gameObject.SetActive(true);
						child.transform.FindChild("state").GetComponent<tk2dBaseSprite>().SetSprite("UI_mate_icon_1");
						break;
						// 합성 가능
					case"combine_dekiru":
						child.transform.FindChild("state").gameObject.SetActive(true);
						child.transform.FindChild("state").GetComponent<tk2dBaseSprite>().SetSprite("UI_mate_icon_2");
						break;
					}
				}
				
			}
			else
			{
				child.SetActive(false);
			}
		}
	}
	
	
	/// <summary>
	/// Checks ownership of the ingredient mandrake first, then mate1 to mate3 in order, returning
	/// at the first shortfall; "-" slots are skipped.
	/// </summary>
	private string CheckComineListState(Dictionary<string,string> a_data)
	{
		// 멘드라고라를 갖고 있으면
		if(msystem.GetMandCount(a_data["mand_type"].ToInt(), a_data["mand_id"].ToInt()) > 0)
		{
			if(a_data["mate1_id"] != "-" && (Memory.Instance.MaterialData.Get (a_data["mate1_id"].ToInt()) < a_data["mate1_cnt"].ToInt()))
			{
				return "material_boojok";
			}
			if(a_data["mate2_id"] != "-" && (Memory.Instance.MaterialData.Get (a_data["mate2_id"].ToInt()) < a_data["mate2_cnt"].ToInt()))
			{
				return "material_boojok";
			}
			if(a_data["mate3_id"] != "-" && (Memory.Instance.MaterialData.Get (a_data["mate3_id"].ToInt()) < a_data["mate3_cnt"].ToInt()))
			{
				return "material_boojok";
			}
			
			// 다 통과 했다면
			return "combine_dekiru";
		}
	
		// 멘드라고라를 갖지 않았다면
		return "mandrake_nai";
	}
	
}
