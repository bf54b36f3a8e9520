/*
 * Fills a popup for one house block. It reads the block's row from db_house_block and shows its
 * name. It then walks four fixed grid slots filled from the mix_id_1 to mix_id_4 columns, showing
 * an owned mix mandrake's sprite or an empty sprite for an unowned one. It shows owned and total
 * counts and fires show_win. CloseWin hides the toggle stored by ShowHouseInfoMix, so
 * ShowHouseInfoMix must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;
using OwlAudioManagerComponent;
using Syderex.CodeExtensions;

public class House_Info_Mix : MonoBehaviour {
	public SysFontText Object_titleTxt;
	public SysFontText Object_CountTxt;
	public UIGrid Object_Mand_Grid;

	private GameObject get_Toggle;

	public void ShowHouseInfoMix( GameObject a_toggle, string a_id ){
		get_Toggle = a_toggle;

		Dictionary<int, Dictionary<string, string>> _mix = OwlDataAssetManager.Instance.FindData( "db_house_block", "id", a_id );
		Object_titleTxt.Text = _mix[0]["name"];

		Dictionary<int, Dictionary<string, string>> _m = msystem.MandrakeListCreate( a_id );

		int _total = 0;
		int _have = 0;
		// The grid needs at least four children; a column holding "-" hides its slot and leaves it
		// out of the total.
		for( int i = 0; i < 4; i++ ){
			GameObject _o = Object_Mand_Grid.transform.GetChild(i).gameObject;
			string _cID = _mix[0]["mix_id_"+(i+1).ToString() ];
			if( _cID != "-" ){
				_o.SetActive(true);
				tk2dBaseSprite _icon = _o.GetComponent<tk2dBaseSprite>();
				_icon.SetSprite( Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, 0 );
				int _count = msystem.GetMandCount( 2, _cID.ToInt() );
				if( _count > 0 ){
					_icon.SetSprite( msystem.LoadMandrakeSpriteName(2, _cID.ToInt() ) );
					_o.GetComponent<CollectionBook_Icon>().item_id = _cID.ToInt();
					_o.GetComponent<CollectionBook_Icon>().mandrake_id = _cID.ToInt();
					_o.GetComponent<CollectionBook_Icon>().mandrake_type = 2;
					_o.GetComponent<CollectionBook_Icon>().item_type = "mand";
					_o.GetComponent<CollectionBook_Icon>().touched = true;
					_have++;
				}else{
					_o.GetComponent<CollectionBook_Icon>().touched = false;
					_icon.SetSprite( "mandrake_n_empty" );
				}
				_total++;
			}else{
				_o.SetActive(false);
			}
		}
		Object_Mand_Grid.GetComponent<UIGrid>().repositionNow = true;
		// Centers the visible icons: three active slots move the grid to x = -100, and one leaves
		// it at 0.
		Object_Mand_Grid.transform.localPosition = new Vector3( (_total-1)*-50 ,0,0 );

		Object_CountTxt.Text = string.Format( msystem.TextLoad(376), _have, _total );

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}


	private void CloseWin(){
		get_Toggle.SetActive( false );
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}


}
