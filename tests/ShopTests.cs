using System;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 39, 40, 41 and 24: the shop, purchases (unpaid unless a test marks one paid), coupons, video ads and the offerwall.
public class ShopTests : GameFixture
{
	// Job 39: the three tabs list the server's products of their kind
	[Theory]
	[InlineData("Button_0", "10 stars")]
	[InlineData("Button_1", "1000 coins")]
	[InlineData("Button_2", "5 watering cans")]
	public void ShopListsTheServersProducts(string tab, string first)
	{
		StartExisting();
		Host.Click("sceneControl", "Open_Shop_Store", "0");
		Host.Click("Shop_Store(Clone)", "ViewCate", tab);

		Shop_Store_Main shop = GameObject.Find("Shop_Store(Clone)").GetComponent<Shop_Store_Main>();
		Assert.Equal(first, shop.ItemListGrid.transform.GetChild(0).FindChild("item_text").GetComponent<SysFontText>().Text);
		// The grid has a third row, but it stays hidden.
		Assert.False(shop.ItemListGrid.transform.GetChild(2).gameObject.activeSelf);
	}

	// the list that doesn't come offers to ask again, instead of asking the server without end behind the loading screen
	[Fact]
	public void ShopListFailureOffersARetry()
	{
		StartExisting();
		// While the list request fails, the store is opened once. The retry below is made after
		// the failure ends.
		WhileFailing("GetShopInfo_v2", () => Host.Click("sceneControl", "Open_Shop_Store", "0"));
		Assert.Null(GameObject.Find("loading(Clone)"));
		Assert.Equal(msystem.TextLoad(278), GameObject.Find("confirm(Clone)").GetComponent<System_Confirm>().Label_Content.GetComponent<SysFontText>().Text);
		Host.Click("confirm(Clone)", "Confirm");
		Assert.Equal("10 stars", GameObject.Find("Shop_Store(Clone)").GetComponent<Shop_Store_Main>().ItemListGrid.transform.GetChild(0).FindChild("item_text").GetComponent<SysFontText>().Text);
	}

	// Job 40: a purchase goes to the store; the store's answer is a receipt that the server refuses unless it was paid
	[Theory]
	[InlineData(false, 10)]
	[InlineData(true, 20)]
	public void PurchaseIsCheckedByTheServer(bool paid, int stars)
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_Shop_Store", "0");
		Host.Click("Shop_Store(Clone)/ItemListGrid/0", "BuyItem");
		Assert.Contains("[android] com.unity3d.player.UnityPlayer.currentActivity.PurchaseIAP(\"net.syrezo.mandrakeboys.star1\")", Log);
		string receipt = "receipt-" + Guid.NewGuid().ToString("N");
		if (paid) Server.MarkPaid(receipt);
		Host.Click("script_bridge_IAP", "OnPurchaseSuccessed", receipt);		// the store's answer, as the device sends it

		// The account starts with 10 stars. A paid receipt adds 10, and a refused one adds none.
		Assert.Equal(stars, account.Currencies[2]);
		Assert.Equal(stars, msystem.LoadUserData()[2]);
		Assert.Equal("false", new LocalDataHandler().Read("SaveData"));
		if (!paid) Assert.Equal(msystem.TextLoad(38), AlertText());
	}

	[Fact]
	public void CancelledPurchaseSaysSo()
	{
		StartExisting();
		Host.Click("sceneControl", "Open_Shop_Store", "0");
		Host.Click("Shop_Store(Clone)/ItemListGrid/0", "BuyItem");
		Host.Click("script_bridge_IAP", "OnPurchaseFailed", "canceled");

		Assert.Equal(msystem.TextLoad(114), AlertText());
	}

	// Job 41: a good coupon's reward comes by mail; unknown, expired and used ones are refused
	[Theory]
	[InlineData("WELCOME", 298)]
	[InlineData("NOSUCH", 300)]
	[InlineData("SUMMER2014", 301)]
	public void CouponIsRedeemed(string serial, int text)
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_Menu_Panel");
		// A good coupon is entered twice. The second try must give 302, already used, and still
		// only one mail.
		for (int attempt = 0; attempt < (text == 298 ? 2 : 1); attempt++) {
			Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_Coupon");
			Host.TypeText("inputwin(Clone)/inputPanel", serial);
			Host.Click("inputwin(Clone)", "Confirm");
			Assert.Equal(msystem.TextLoad(attempt == 0 ? text : 302), AlertText());
			Host.Click("alert(Clone)", "CloseWin");
		}
		Assert.Equal(text == 298 ? 1 : 0, account.Mails.Count);
	}

	// Job 24: a video watched to its end is rewarded; the cooldown after it keeps the button away
	[Fact]
	public void VideoAdIsRewarded()
	{
		Account account = StartExisting();
		Host.Click("Garden_Dorongi", "OnClick_Dorong");
		Host.Click("Garden_DorongInfo(Clone)", "OnClick_Ads");
		Assert.Contains("[sdk] UnityAdsHelper.ShowAd()", Log);
		Host.Click("UnityAdsHelper", "HandleShowResult", "Finished");		// the ad service's answer

		Assert.Equal(1, account.AdsToday);
		// From 500 coins and 10 stars: 100 coins gives 610, one star gives 511.
		Assert.Contains(account.Currencies[1] + account.Currencies[2], new[] { 610, 511 });		// 100 coins or a star, as the client drew
		Assert.False(GameObject.Find("Garden_DorongInfo(Clone)").GetComponent<Garden_DorongInfo>().m_btn_ShowAds.activeSelf);
	}

	// the offerwall opens through the SDK; its closing refreshes the mail count
	[Fact]
	public void OfferwallOpensAndCloses()
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_Menu_Panel");
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_Adpopcorn");
		Assert.Contains("[sdk] IgaworksUnityPluginAOS.Adpopcorn.openOfferwall()", Log);
		// The mail arrives while the offerwall is open, so only the close callback can show it in
		// the count.
		Server.SendMail(account, 1, 2, 3, "Offerwall", "Three stars.");
		Host.Click("IgaworksUnityPluginAOS", "OnClosedOfferwallPageCallback", "closed");

		Assert.Equal("1", GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().label_mail_count.text);
	}
}
