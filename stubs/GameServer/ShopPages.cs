// Stand-in for the game server's shop (its product list), the store receipt check, coupons and the video-ad rewards.
// The receipt check is the billing stand-in: it refuses every receipt unless a test's own call has marked it paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class Account
	{
		public SortedSet<string> Coupons = new SortedSet<string>();	// the coupons used
		public int AdsToday, AdsTotal;
		public DateTime AdsDay, AdsCooldownEnd;
	}

	public partial class GameServer
	{
		const string ShopVersion = "1";
		const int AdsPerDay = 3;

		// the products: id, icon, description, get_type (2 star, 1 coin, 140 watering can), get_value, price (cash), the store's product, dc, badge
		static readonly object[][] Products = {
			new object[] { 1, "shop_star_1", "10 stars", 2, 10, 100, "net.syrezo.mandrakeboys.star1", 0, 1 },
			new object[] { 2, "shop_star_2", "60 stars", 2, 60, 500, "net.syrezo.mandrakeboys.star2", 10, 3 },
			new object[] { 3, "shop_coin_1", "1000 coins", 1, 1000, 100, "net.syrezo.mandrakeboys.star3", 0, 0 },
			new object[] { 4, "shop_coin_2", "6000 coins", 1, 6000, 500, "net.syrezo.mandrakeboys.star4", 10, 2 },
			new object[] { 5, "shop_water_1", "5 watering cans", 140, 5, 100, "net.syrezo.mandrakeboys.star5", 0, 0 },
			new object[] { 6, "shop_water_2", "30 watering cans", 140, 30, 500, "net.syrezo.mandrakeboys.star6", 10, 2 } };

		// the coupons: serial -> reward (item type, id, count) and last day
		static readonly Dictionary<string, (int Type, int Id, int Count, DateTime Until)> CouponList = new Dictionary<string, (int, int, int, DateTime)> {
			{ "WELCOME", (1, 1, 500, DateTime.MaxValue) }, { "SPRING", (1, 2, 5, DateTime.MaxValue) }, { "SUMMER2014", (1, 2, 10, new DateTime(2014, 9, 1)) } };

		readonly HashSet<string> paidReceipts = new HashSet<string>(), usedReceipts = new HashSet<string>();

		// a test's own call: the store took this receipt's payment
		public void MarkPaid(string receipt)
		{
			lock (accounts) paidReceipts.Add(receipt);
		}

		string GetShopInfo_v2(Dictionary<string, string> form)
		{
			if (!accounts.Values.Any(a => a.UserKey.ToString() == Field(form, "UserKey"))) return Xml("error", "code", 502);
			return Xml("ShopList_v2", "m_Version", ShopVersion, "market_type", Field(form, "market_type"), "shopInfos", new Raw(string.Concat(Products.Select(p =>
				"<ShopInfo>" + Fields("id", p[0], "icon", p[1], "description", p[2], "get_type", p[3], "get_value", p[4], "price_type", 0, "price_value", p[5], "iap_id", p[6],
				"product_id", p[6], "dc", p[7], "show_new", p[8], "price_ios", p[5], "price_android", p[5], "show", 1) + "</ShopInfo>"))));
		}

		// the store's receipt for a product: refused (4) unless paid and not used before; then its merchandise is added
		string VerifyReceipt(Dictionary<string, string> form)
		{
			Account account = Player(form);
			string token = Field(form, "token") ?? "";
			object[] product = Products.FirstOrDefault(p => (string)p[6] == Field(form, "iap_id"));
			int result = account == null || product == null ? 2 : Field(form, "shop_version") != ShopVersion ? 3 : !paidReceipts.Contains(token) || usedReceipts.Contains(token) ? 4 : 0;
			if (result != 0) return Xml("PurchaseInfo", "m_Result", result);
			usedReceipts.Add(token);
			int type = (int)product[3], amount = (int)product[4];
			Grant(account, type == WateringCan ? 2 : 1, type, amount);
			string merchandise = type == 1 ? "COIN" : type == 2 ? "STAR" : "WATERINGCAN";
			return Xml("PurchaseInfo", "m_Result", 0, "m_PaymentType", "CASH", "m_PaymentAmount", product[5], "m_MerchandiseType", merchandise, "m_MerchandiseAmount", amount,
				"m_PaymentTypeName", "CASH", "m_MerchandiseTypeName", merchandise, "m_str_Product_ID", product[6]);
		}

		// 601 unknown, 604 expired, 605 used by this account; a good one sends its reward by mail
		string AcquireCouponReward(Dictionary<string, string> form)
		{
			Account account = Player(form);
			string serial = (Field(form, "coupon_serial") ?? "").Trim().ToUpperInvariant();
			(int Type, int Id, int Count, DateTime Until) coupon = default;
			int result = account == null ? 502 : !CouponList.TryGetValue(serial, out coupon) ? 601 : DateTime.Now > coupon.Until ? 604 : account.Coupons.Contains(serial) ? 605 : 0;
			if (result == 0) {
				account.Coupons.Add(serial);
				SendMail(account, coupon.Type, coupon.Id, coupon.Count, "Coupon " + serial, "Your coupon's reward.");
			}
			return Xml("AcquireCouponReward", "result", result);
		}

		// today's plays (AdsPerDay at most, counted again each day) and the cooldown after each
		static void AdsDay(Account account, DateTime now)
		{
			if (account.AdsDay != now.Date) {
				account.AdsDay = now.Date;
				account.AdsToday = 0;
			}
		}

		static object[] AdsState(Account account, DateTime now)
		{
			return new object[] { "playCount", account.AdsToday, "leftPlayCount", AdsPerDay - account.AdsToday, "playCountResetLeftTime", (int)(now.Date.AddDays(1) - now).TotalSeconds,
				"cooldownExpireLeftTime", (int)Math.Ceiling((account.AdsCooldownEnd - now).TotalSeconds), "totalPlayCount", account.AdsTotal };
		}

		string GetUnityAdsRewardSystemState(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("UnityAdsStateResponse", "result", 502);
			DateTime now = DateTime.Now;
			AdsDay(account, now);
			return Xml("UnityAdsStateResponse", new object[] { "result", 0 }.Concat(AdsState(account, now)).ToArray());
		}

		// the ad watched to its end: its reward (the client's pick) added; 641 none left today, 642 cooling down, 643 stale count
		string AcquireUnityAdsReward(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("UnityAdsRequestRewardResponse", "result", 502);
			DateTime now = DateTime.Now;
			AdsDay(account, now);
			int type = Int(Field(form, "rewardItemType")), id = Int(Field(form, "rewardItemID")), count = Int(Field(form, "rewardItemCount"));
			int result = account.AdsToday >= AdsPerDay ? 641 : now < account.AdsCooldownEnd ? 642 : Int(Field(form, "currentTotalPlayCount"), -1) != account.AdsTotal ? 643 : 0;
			if (result == 0) {
				Grant(account, type, id, count);
				account.AdsToday++;
				account.AdsTotal++;
				account.AdsCooldownEnd = now.AddSeconds(Int(Field(form, "cooldownInterval")));
			}
			return Xml("UnityAdsRequestRewardResponse", new object[] { "result", result, "rewardItemType", type, "rewardItemID", id, "rewardItemCount", count }.Concat(AdsState(account, now)).ToArray());
		}
	}
}
