/*
 * Holds the seed currently shown in the shop's detail panel and forwards frame updates and button
 * handlers to it. ShowInfo hides the banner, builds the Seed subclass that matches the seed and
 * asks it to fill the panel. Until ShowInfo has run, m_CurrentSeed is null and the button handlers
 * throw.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class Shop_PotList_Detail : MonoBehaviour {

	//=== Property ========================================================

	public GameObject Parent_panel;

	public GameObject mandlist_grid;

	public GameObject buy_seed_btn;
	public GameObject buy_seed_price_icon;
	public GameObject buy_seed_price_value;

	public GameObject random_seeding_btn;
	public GameObject random_seeding_price_icon;
	public GameObject random_seeding_price_value;

	public GameObject have_label_1;
	public GameObject have_label_2;
	public GameObject m_Complete;

	public tk2dBaseSprite seed_grade;

	//=== Local =========================================================

	private Seed m_CurrentSeed;

	//=== Function ======================================================

	void Update() {
		// Forwarding each frame lets the seed's countdown text tick.
		if( m_CurrentSeed != null )
			m_CurrentSeed.Update();
	}
		
	public void ShowInfo( int arg_PotID, string arg_SeedID, bool arg_Event = false) {
		
		Parent_panel.GetComponent<Shop_PotList_Main>().HideBanner();
		m_CurrentSeed = GetProperSeed(this.gameObject, arg_PotID, arg_SeedID, arg_Event );
		m_CurrentSeed.ShowInfo();
	}

	public void ShowSeedingBtn() {
		random_seeding_btn.SetActive( true );
	}

	public void CloseSeedingBtn() {
		random_seeding_btn.SetActive( false );
	}

	void BuyItem() {
		m_CurrentSeed.BuyItem();
	}

	/// <summary>
	/// Confirming continues into the same purchase path as the buy button.
	/// </summary>
	public void OnOkContinueToPlant() {
		m_CurrentSeed.BuyItem();
	}

	public void OnCancelContinueToPlant() {
		
	}

	void PlantSeed() {
		m_CurrentSeed.PlantSeed();
	}

	void PlantSeedError() {	
		m_CurrentSeed.PlantSeedError();
	}

	//=== Help Function ====================================================

	private Seed GetProperSeed( GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event ) {
	
		// The event flag decides first. Otherwise a seed whose row has item_id "0" is random, and
		// every other seed is normal.
		if( arg_Event ) {
			Veltalor.DebuggingUtility.Log( "SeedType ==> Event" );
			return new EventSeed( arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event );
		}

		if( IsItRandomSeed(arg_SeedID.ToInt()) == true )
			return new RandomSeed( arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event );

		return new NormalSeed( arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event );
	}

	private bool IsItRandomSeed( int arg_SeedID ) {
		
		// Takes the first row with this id; an id with no row throws.
		var	tmp_dic_Seed = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "id", arg_SeedID.ToString() ) [0];
		
		if( tmp_dic_Seed["item_id"] == "0" )
			return true;
		
		return false;
	}
}
