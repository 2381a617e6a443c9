// The scene's shop part: the new shop (main page, category list, detail page), item effects and the
// items shown on the creature, the item shop that ShopController.Buy serves (its functions, buttons,
// food packs and detail box), in-app purchase, ads, the money labels and badges, and the warnings.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void Shop()
		{
			// The new shop: category buttons with their new-item marks and affordable badges.
			Add<UIRoot>("Shop");
			var shop = Add<NewShopController>("Shop/NewShop");
			Add<ShopMainPage>("Shop/NewShop/MainPage");
			var categories = new Dictionary<string, string> { { "ProgPack", "OnFoodpackButtonPressed" }, { "Crystal", "OnCrystalButtonPressed" },
				{ "Necklace", "OnNecklaceButtonPressed" }, { "Costume", "OnOthersButtonPressed" }, { "IAP", "OnIAPButtonPressed" } };
			foreach (var category in categories)
			{
				var button = "Shop/NewShop/MainPage/" + category.Key;
				Add<UILabel>(button);
				Add<LocalizedText>(button).TextID = "Shop_Category_" + category.Key;
				Button(button, shop, category.Value);
				Add<UILabel>(button + "/NewItem/Root/Mark").text = "NEW";
				if (category.Key == "IAP") continue;
				var badge = Add<NewItemHint>(button + "/Badge");
				badge.categoryNameList = new List<string> { category.Key };
				badge.NumberLabel = Add<UILabel>(button + "/Badge");
			}
			Add<UILabel>("Shop/NewShop/MoneyLabel");
			Add<MoneyLabel>("Shop/NewShop/MoneyLabel");

			// The category list: its grid is a column that scrolls up and down; old buttons wait on the
			// dock while the grid is rebuilt.
			const string scroll = "Shop/NewShop/SubPage/ScrollView";
			var list = Add<ShopScrollViewController>(scroll);
			Add<UIPanel>(scroll + "/Grid");
			var scrollView = Add<UIScrollView>(scroll + "/Grid");
			scrollView.movement = UIScrollView.Movement.Vertical;
			Add<UIDragScrollView>(scroll).scrollView = scrollView;
			Add<UIGrid>(scroll + "/Grid").arrangement = UIGrid.Arrangement.Vertical;
			Add<UIPanel>(scroll + "/TempDock");
			list.tempDock = Add<UIGrid>(scroll + "/TempDock").transform;
			list.newHintTweenSync = Add<UITweenSync>(scroll);
			View("Shop/DetailPage", "Shop/NewShop");
			Add<ItemEffectManager>("Shop/ItemEffect");
			foreach (var category in new[] { "Costume", "Crystal", "ProgPack", "IAP" })
			{
				Add<BoxCollider>("Shop/Redirect/" + category);
				Set(Add<RedirectToShopButton>("Shop/Redirect/" + category), "toCategory", System.Enum.Parse(typeof(NewShopData.EShopCategory), category));
			}

			// The item shop: ShopController.Buy broadcasts an item's type to its function object.
			var itemShop = Add<ShopController>("Shop/ItemShop");
			Add<MaxGrowingSlot>("Shop/ItemShop/Function/SLOT_UP");
			Add<MaxLength>("Shop/ItemShop/Function/LENGTH_UP");
			Add<MatureNow>("Shop/ItemShop/Function/MATURE_NOW");
			Add<UIPanel>("Shop/ItemShop/Items");
			Add<UIGrid>("Shop/ItemShop/Items/Grid");
			Add<ShopButtonController>("Shop/ItemShop/Items").DraggableBG = Add<BoxCollider>("Shop/ItemShop/Items/DraggableBG");
			Add<UIPanel>("Shop/ItemShop/FoodPacks");
			Add<FoodPackButtonController>("Shop/ItemShop/FoodPacks")._grid = Add<UIGrid>("Shop/ItemShop/FoodPacks/Grid");
			Add<EnterShopButton>("Shop/ItemShop/EnterShopButton");
			Button("Shop/ItemShop/EnterShopButton", itemShop, "EnterShopUI");
			Add<UILabel>("Shop/ItemShop/EnterShopButton/ItemCountLabel");
			const string box = "Shop/ItemShop/DetailBox";
			var detailBox = Add<ShopItemDetailBox>(box);
			Add<UIPanel>(box + "/BG").sortingOrder = 10;
			Off(box + "/BG");
			Add<UI2DSprite>(box + "/BG/Pic");
			Add<UILabel>(box + "/BG/Price");
			Add<UI2DSprite>(box + "/BG/Price/Currency");
			foreach (var label in new[] { "Duration", "Name", "Description" }) Add<UILabel>(box + "/BG/" + label);
			foreach (var button in new[] { "OK", "Cancel" })
			{
				Add<UILabel>(box + "/BG/" + button).text = button;
				Button(box + "/BG/" + button, detailBox, "On" + button + "ButtonPressed");
			}

			// Purchases, ads and the warnings.
			Add<IAPManager>("Shop/IAP");
			Add<IAPScrollViewController>("Shop/IAP/ScrollView");
			Add<ADController>("Shop/Ads");
			// ADMob writes to the tools' DebugLabel in its Start: made last, so that the label starts first.
			Link(() => Add<ADMob>("Shop/Ads/ADMob"));
			var warning = Add<WarningController>("Shop/Warning");
			warning.isEnabled = true;
			Add<UILabel>("Shop/Warning/Label");
			Add<TweenAlpha>("Shop/Warning/Label").enabled = false;
			Add<UI2DSprite>("Shop/Warning/Icons/Slot");
			Add<UI2DSprite>("Shop/Warning/Icons/Length");

			// What the creature wears: the item docks by category, the hat and the glasses on its head.
			Add<ItemDockController>("Bribelix/ItemDock");
			Obj("Bribelix/ItemDock/Crystal");
			Obj("Bribelix/ItemDock/Necklace");
			Link(() =>
			{
				var head = Find("Bribelix/HeadParts");
				var equip = head.GetComponent<BribelixEquip>() ?? head.AddComponent<BribelixEquip>();
				equip.hatDock = Obj("Bribelix/HeadParts/HatDock");
				equip.glassDock = Obj("Bribelix/HeadParts/GlassDock");
			});
		}
	}
}
