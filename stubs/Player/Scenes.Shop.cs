// Stands in for the Unity player's shop prefabs (bank, offers, received items, token packs): component types and named children only.
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void RegisterShop()
		{
			// The bank, with its lootbox, crystal and premium tabs (in that order).
			EngineHost.RegisterPrefab("PremiumShopScreen", () =>
			{
				var screen = SceneBuilder.Root("PremiumShopScreen");
				var shop = SceneBuilder.Add(screen, "DesertWars.PremiumShopScreen");
				SceneBuilder.SetArray(shop, "tabs",
					SceneBuilder.Add(SceneBuilder.Child(screen, "ChestsTab"), "DesertWars.TabElement"),
					SceneBuilder.Add(SceneBuilder.Child(screen, "CrystalsTab"), "DesertWars.TabElement"),
					SceneBuilder.Add(SceneBuilder.Child(screen, "PremiumTab"), "DesertWars.TabElement"));
				return screen;
			});

			// The offers, with one card template for each offer card name.
			EngineHost.RegisterPrefab("OffersScreen", () =>
			{
				var screen = SceneBuilder.Root("OffersScreen");
				var offers = SceneBuilder.Add(screen, "DesertWars.OffersScreen");
				SceneBuilder.SetArray(offers, "_offerItemPrefabs", OfferCards(screen));
				return screen;
			});

			// What a purchase brought; the offer card templates sit in the container.
			EngineHost.RegisterPrefab("ReceivedItemScreen", () =>
			{
				var screen = SceneBuilder.Root("ReceivedItemScreen");
				var received = SceneBuilder.Add(screen, "DesertWars.ReceivedItemScreen");
				var container = SceneBuilder.Child(screen, "_container");
				SceneBuilder.Link(received, "_container", container.AddComponent<RectTransform>());
				OfferCards(container);
				return screen;
			});

			// Three token packs for one item; the card template is a button, and the blur takes the rarity's colour.
			EngineHost.RegisterPrefab("TokenPacksScreen", () =>
			{
				var screen = SceneBuilder.Root("TokenPacksScreen");
				var packs = SceneBuilder.Add(screen, "TokenPacksScreen");
				var card = SceneBuilder.Child(SceneBuilder.Child(screen, "Packs"), "TokenPackItem");
				card.AddComponent<Button>();
				SceneBuilder.Link(packs, "prefab", SceneBuilder.Add(card, "TokenPackItem"));
				SceneBuilder.FillFromResources(packs, ("blurRarityColors", "RarityColors"));
				return screen;
			});
		}

		// The offer card templates, one for each offer card name (UI objects, so laid out by a RectTransform).
		private static Component[] OfferCards(GameObject parent)
		{
			var starter = SceneBuilder.Child(parent, "StarterOffer");
			var big = SceneBuilder.Child(parent, "BigOffer");
			starter.AddComponent<RectTransform>();
			big.AddComponent<RectTransform>();
			return new[] { SceneBuilder.Add(starter, "DesertWars.OfferScreenItem"), SceneBuilder.Add(big, "DesertWars.OfferScreenItem") };
		}
	}
}
