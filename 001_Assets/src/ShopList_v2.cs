/*
 * Holds a second shop catalogue shape: unlike ShopList, its entries have no idx and add a
 * product_id beside iap_id, and the whole list carries a market_type.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class ShopList_v2
{
	public class ShopInfo
	{
		public int id;
		public string icon;
		public string description;
		public int get_type;
		public int get_value;
		public int price_type;
		public int price_value;
		public string iap_id;
		public string product_id;
		public int dc;
		public int show_new;
		public int price_ios;
		public int price_android;
		public int show;
	}

	public string m_Version;
	public int market_type;
	public List<ShopInfo> shopInfos;
}
