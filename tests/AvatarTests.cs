using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The avatar, the profile and the titles, driven from the sign-in by the player's taps: choosing the base model,
/// dressing and saving in AvatarScene, buying clothing, viewing a profile, changing and clearing the title.
/// </summary>
[Collection("Engine")]
public class AvatarTests
{
	/// <summary>
	/// Image reads each avatar picture from this folder as its name plus ".png".
	/// </summary>
	static readonly string AVATAR_IMAGES = Path.Combine(AppContext.BaseDirectory, "bucket", "avatar");

	static PlayerModel Player
	{
		// The current player is looked up on each read and not cached.
		get { return SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer; }
	}

	static void Tap(string name)
	{
		Commands.Execute("send \"" + name + "\" OnClick", Harness.RunFor);
		// The extra half second after each send lets the next step see the screen that the tap
		// opened.
		Harness.RunFor(0.5f);
	}

	/// <summary>The last call of the method that reached the stand-in, once one has.</summary>
	static GameServerRequest Sent(string service, string method)
	{
		// This returns at once if an earlier call of the same method was already recorded, with
		// whichever call is last at that moment.
		Harness.RunUntil(() => Last(service, method) != null);
		return Last(service, method);
	}

	/// <summary>The flat colour of one of the bucket's avatar images.</summary>
	static Color Image(string name)
	{
		// Only pixel (0,0) is ever read, so each bucket image is taken to be one flat colour.
		Texture2D texture = new Texture2D(1, 1);
		// An image that does not decode fails the test here rather than giving a default colour.
		Assert.True(texture.LoadImage(File.ReadAllBytes(Path.Combine(AVATAR_IMAGES, name + ".png"))));
		return texture.GetPixel(0, 0);
	}

	/// <summary>The base body with the clothing layers blended over it in the order given (by depth).</summary>
	static Color Look(string model, params string[] layers)
	{
		Color below = Image("avatar_base_" + model);
		foreach (string layer in layers)
		{
			Color over = Image(layer);
			// This is standard "over" compositing. Over an opaque body (below.a = 1), alpha is 1 -
			// (1 - over.a) * 0 = 1, so the result stays opaque whatever the layer's alpha.
			float alpha = 1 - (1 - over.a) * (1 - below.a);
			// The layer's share of the result. For example, a layer with alpha 0.5 and colour
			// (1,0,0) over an opaque (0,0,1) gives factor 0.5 and the colour (0.5,0,0.5,1).
			float factor = over.a / alpha;
			below = new Color(factor * over.r + (1 - factor) * below.r, factor * over.g + (1 - factor) * below.g, factor * over.b + (1 - factor) * below.b, alpha);
		}
		return below;
	}

	static bool Shows(UITexture widget, Color colour)
	{
		// A missing texture, or one that is not a Texture2D, counts as "not shown yet", so a
		// RunUntil built on this keeps waiting.
		Texture2D texture = widget.mainTexture as Texture2D;
		if (texture == null)
		{
			return false;
		}
		Color shown = texture.GetPixel(0, 0);
		// Indices 0 to 3 are r, g, b and a. The tolerance is half of one 8-bit step, so a blended
		// float still matches a pixel rounded to bytes, while values one 255th apart fail.
		for (int i = 0; i < 4; i++)
		{
			if (Math.Abs(shown[i] - colour[i]) >= 0.5f / 255f)
			{
				return false;
			}
		}
		return true;
	}

	static SortedSet<string> Ids(string commaList)
	{
		// Comparing as a set ignores order and duplicates: "b,a,a" and "a,b" both become {a, b}.
		return new SortedSet<string>(commaList.Split(','));
	}

	static void OpenProfile()
	{
		Harness.SignIn();
		Tap("More");
		Tap("Profile");
		// The profile fills its labels from the OtherPlayerInfo reply, so the wait covers both the
		// request and a filled name label.
		Harness.RunUntil(() => Last("Player", "OtherPlayerInfo") != null && Text("Panel Profile/nameLbl") != string.Empty);
	}

	/// <summary>From the profile's avatar button to AvatarScene, its first list built and the outfit shown.</summary>
	static void OpenAvatarScene()
	{
		OpenProfile();
		Tap("AvatarButton");
		// AvatarScene is a separate level. The wait lasts until it has loaded and its clothing
		// table has built row 000001.
		Harness.RunUntil(() => Application.loadedLevelName == "AvatarScene" && Commands.Find("clothingTable/000001") != null);
		// The outfit is listed by depth (shoes, pants, jacket, hair). Matching it means every
		// layer texture has loaded and been composed.
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("avatarRoot"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_jacket_canvas", "a_hair_short")));
	}

	static void OpenTitles()
	{
		OpenProfile();
		Tap("TitlesButton");
		Harness.RunUntil(() => Commands.Find("grid/titleCell") != null);
		// The worn title's icon: a change replaces it.
		Harness.RunUntil(() => Harness.Find<UITexture>("activeIcon").mainTexture != null);
	}

	[Fact]
	public void ChoosingAModelSendsChangeModelIdAndTheAvatarSceneShowsThatBody()
	{
		Harness.SignIn();
		// A player who has not chosen a model yet.
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"system_epoch\": \"2026-01-01 00:00:00\", \"player\": {\"user_id\": 10001, \"model_id\": \"\", \"clothing\": []}}");
		SingletonMonoBehaviour<PlayerManager>.Instance.RefreshStats();
		Harness.RunUntil(() => Player.ModelId == string.Empty);
		Tap("More");
		Tap("Profile");
		Tap("AvatarButton");

		Assert.NotNull(Commands.Find("Panel Avatar Selection/B"));
		Tap("Panel Avatar Selection/B");
		// The tapped model shows its shadow as the selection, and the other model has none.
		Assert.True(Harness.Find<Transform>("Panel Avatar Selection/B/shadow").gameObject.activeInHierarchy);
		Assert.Null(Commands.Find("Panel Avatar Selection/A/shadow"));
		Tap("Panel Avatar Selection/Confirm");

		// The model_id sent is the name of the model button that was tapped.
		Assert.Equal("B", Sent("Player", "ChangeModelId").Form["model_id"]);
		Harness.RunUntil(() => Application.loadedLevelName == "AvatarScene" && Commands.Find("clothingTable/000001") != null);
		Assert.Equal("B", Player.ModelId);
		// With an empty clothing list the avatar is just the base body image.
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("avatarRoot"), Image("avatar_base_B")));
		// The shop lists that model's clothing.
		Assert.Equal("Long Hair", Text("clothingTable/000001/itemNameLabel"));
	}

	[Fact]
	public void TryingOnChangesTheAvatarAndSaveSendsTheOwnedOutfitAndReturnsToTheProfile()
	{
		OpenAvatarScene();

		// A hat from the shop, not owned: it shows on the avatar and goes into the cart.
		Tap("clothingTable/000001");
		Assert.Equal("Fedora", Text("infoNameLabel"));
		Tap("itemOnBtn");
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("avatarRoot"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_jacket_canvas", "a_hair_short", "a_hat_fedora")));
		// The fedora is not owned, so its price of 300 goes into the cart.
		Assert.Equal("300", Text("cartCashLabel"));

		// Goggles from the closet, owned: worn.
		Tap("Closet");
		Tap("Accessories");
		Tap("clothingTable/000001");
		// An owned item's on button reads "Wear" rather than offering a try-on.
		Assert.Equal("Wear", Text("itemOnBtn/label"));
		Tap("itemOnBtn");
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("avatarRoot"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_jacket_canvas", "a_hair_short", "a_hat_fedora", "a_goggles_brass")));

		// The jacket taken off.
		Tap("Upper");
		Tap("clothingTable/000001");
		Assert.Equal("Canvas Jacket", Text("infoNameLabel"));
		Tap("itemOffBtn");
		// With the jacket off, the remaining layers blend straight over the pants.
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("avatarRoot"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_hair_short", "a_hat_fedora", "a_goggles_brass")));

		// Save keeps what is owned: the hat not bought is left out.
		Tap("Save");
		// Sent and expected ids are compared as sets, so the order of the comma list does not
		// matter. The unbought fedora and the removed jacket are both absent.
		Assert.Equal(Ids("a_hair_short,a_pants_cargo,a_shoes_boots,a_goggles_brass"), Ids(Sent("Avatar", "ChangeClothing").Form["clothing"]));
		// The wait covers MainScene being loaded, the loading being finished and the profile's
		// name label being back.
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Commands.Find("Panel Profile/nameLbl") != null);
		// The player's worn list, read as its comma text, matches exactly what was sent.
		Assert.Equal(Ids("a_hair_short,a_pants_cargo,a_shoes_boots,a_goggles_brass"), Ids(Player.WornClothing.ToString()));
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("Panel Profile/avatarFull"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_hair_short", "a_goggles_brass")));
	}

	[Fact]
	public void BuyingAnItemNotOwnedSendsItsIdAddsItToTheWardrobeAndTheSavedOutfit()
	{
		OpenAvatarScene();
		AvatarClothingModel fedora = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarClothingDict["a_hat_fedora"];
		// Wardrobe maps each clothing model to whether it is owned, and the fedora starts unowned.
		Assert.False(Player.Wardrobe[fedora]);

		Tap("clothingTable/000001");
		Tap("itemOnBtn");
		Tap("itemBuyBtn");
		Assert.Equal("a_hat_fedora", Sent("Market", "PurchaseClothing").Form["clothing_ids"]);
		// Ownership only changes once the PurchaseClothing reply has been handled.
		Harness.RunUntil(() => Player.Wardrobe[fedora]);
		Assert.Equal("2.1K", Text("currentCashLabel"));
		// The bought item leaves the cart, so the cart total drops back to zero.
		Assert.Equal("0", Text("cartCashLabel"));
		// Gone from the shop, in the closet.
		Assert.Equal("Hat [0]", Text("clothingTable/000000/placementLabel"));
		Tap("Closet");
		Assert.Equal("Fedora", Text("clothingTable/000001/itemNameLabel"));

		// Bought while tried on, so it is saved with the outfit.
		Tap("Save");
		// Checked with Contains, because the only claim here is that the bought hat joins the
		// saved outfit.
		Assert.Contains("a_hat_fedora", Ids(Sent("Avatar", "ChangeClothing").Form["clothing"]));
	}

	[Fact]
	public void TheCartTotalsWhatIsTriedOnResetEmptiesItAndBuyAllBuysIt()
	{
		OpenAvatarScene();
		Tap("clothingTable/000001");
		Tap("itemOnBtn");
		Assert.Equal("300", Text("cartCashLabel"));
		// The fedora costs cash only, so the gems total stays zero.
		Assert.Equal("0", Text("cartGemsLabel"));

		// Reset puts the saved outfit back on and empties the cart.
		Tap("Reset");
		Assert.Equal("0", Text("cartCashLabel"));
		// The hat is gone and the saved four layers are shown again.
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("avatarRoot"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_jacket_canvas", "a_hair_short")));

		Tap("clothingTable/000001");
		Tap("itemOnBtn");
		Tap("BuyAll");
		// The cart holds only the fedora, so BuyAll sends that single id.
		Assert.Equal("a_hat_fedora", Sent("Market", "PurchaseClothing").Form["clothing_ids"]);
		// The cart empties only after the purchase reply, hence the wait.
		Harness.RunUntil(() => Text("cartCashLabel") == "0");
	}

	[Fact]
	public void TheProfileShowsThePlayersStatsSkillsTitleHavenAndAvatar()
	{
		OpenProfile();

		// The signed-in player's own profile is requested with their own user id.
		Assert.Equal("10001", Last("Player", "OtherPlayerInfo").Form["user_id"]);
		Assert.Equal("Rowan Vale", Text("Panel Profile/nameLbl"));
		Assert.Equal("Novice Hunter", Text("Panel Profile/title"));
		Assert.Equal("Lantern Cafe", Text("Panel Profile/location"));
		Assert.Equal("4/7", Text("battlesWon"));
		Assert.Equal("3", Text("BoardsCleared"));
		Assert.Equal("1040", Text("rating"));
		Assert.Equal("42", Text("totaleFiendsKills"));
		Assert.Equal("5", Text("totalRiftsClosed"));
		Assert.Equal("2500", Text("networth"));
		// Hunt level 3 with 260 XP: levels 3 and 4 start at 200 and 360.
		Assert.Equal("Level: 3", Text("huntLevel"));
		// Progress is XP beyond the level's start over the span to the next level: 260 - 200 = 60
		// out of 360 - 200 = 160.
		Assert.Equal("60/160", Text("huntProgress"));
		Assert.Equal("+1.5% defense in hunts", Text("huntDamagePercentage"));
		// The slider shows the same fraction, 60/160 = 0.375, compared to three decimals.
		Assert.Equal(60f / 160f, Harness.Find<UISlider>("huntSkill").sliderValue, 3);
		Assert.Equal("Level: 2", Text("battleLevel"));
		Assert.NotNull(Commands.Find("Panel Profile/AvatarButton"));
		Harness.RunUntil(() => Harness.Find<UITexture>("titleIcon").mainTexture != null);
		// The title icon is a texture named after the title's image file.
		Assert.Equal("title_novice_hunter.png", Harness.Find<UITexture>("titleIcon").mainTexture.name);
		Harness.RunUntil(() => Shows(Harness.Find<UITexture>("Panel Profile/avatarFull"), Look("A", "a_shoes_boots", "a_pants_cargo", "a_jacket_canvas", "a_hair_short")));
	}

	[Fact]
	public void AnotherPlayersProfileComesFromOtherPlayerInfoWithoutTheAvatarButtonOrActiveItems()
	{
		OpenProfile();
		DDProfile profile = Harness.Find<DDProfile>("Panel Profile");
		Tap("Map");

		// As the player commands popup opens it: the player first, then the panel. Her figures are her own.
		profile.SetPlayer(BaseModelResponse<PlayerModel>.Get(10002));
		NavigationPanel.Navigate(profile.GetComponent<UIPanel>(), NavigationButton.NavigationType.SwitchToPanel);
		// Her name and battle count arrive with the reply, so the wait covers both.
		Harness.RunUntil(() => Text("Panel Profile/nameLbl") == "Ilsa Marr" && Text("battlesWon") == "8/12");

		Assert.Equal("10002", Last("Player", "OtherPlayerInfo").Form["user_id"]);
		Assert.Equal("Survivor", Text("Panel Profile/title"));
		Assert.Equal("Lantern Cafe", Text("Panel Profile/location"));
		Assert.Equal("5", Text("BoardsCleared"));
		Assert.Equal("1120", Text("rating"));
		Assert.Equal("Level: 3", Text("battleLevel"));
		Assert.Equal("10/160", Text("battleProgress"));
		// The half second lets the panel settle, so the missing button and grid are checked after
		// it has built, not before.
		Harness.RunFor(0.5f);
		Assert.Null(Commands.Find("Panel Profile/AvatarButton"));
		Assert.Null(Commands.Find("activeItemsGrid"));
		// The reply went to that player, not to the current one.
		Assert.Equal(4, Player.BattlesWon);
	}

	[Fact]
	public void ActiveItemsShowEachBuffAndItsTimeLeftOrExpired()
	{
		Harness.SignIn();
		// The charm runs out two hours and five minutes after local now. The drink's date is
		// already past, so it shows as expired.
		Harness.Server.SetReply("Player", "OtherPlayerInfo", 200, "{\"success\": true, \"system_epoch\": \"2026-01-01 00:00:00\", \"content\": {\"user_id\": \"{user_id}\", \"buffs\": [{\"item_id\": \"lucky_charm\", \"active_until\": \"" + DateTime.Now.AddHours(2).AddMinutes(5).ToString("yyyy-MM-dd HH:mm:ss") + "\"}, {\"item_id\": \"energy_drink\", \"active_until\": \"2025-01-01 00:00:00\"}]}}");
		Tap("More");
		Tap("Profile");
		Harness.RunUntil(() => Commands.Find("activeItemsGrid/activeItemPrefab") != null);
		Harness.RunFor(0.5f);

		// Both cells are collected whatever their order, and each is then picked by its name
		// label.
		List<DDProfileActiveItem> items = new List<DDProfileActiveItem>(Harness.Find<Transform>("activeItemsGrid").GetComponentsInChildren<DDProfileActiveItem>());
		Assert.Equal(2, items.Count);
		DDProfileActiveItem charm = items.Find(item => item.nameLabel.text == "Lucky Charm");
		DDProfileActiveItem drink = items.Find(item => item.nameLabel.text == "Energy Drink");
		// Two hours five minutes, less the few seconds the test has run, leaves 2:04:xx, which
		// starts with "2:0".
		Assert.StartsWith("2:0", charm.durationLabel.text);
		Assert.Equal("Expired", drink.durationLabel.text);
		// The icon texture loads on later frames, so the test waits for it.
		Harness.RunUntil(() => charm.iconTexture.mainTexture != null && charm.iconTexture.mainTexture.name == "itm_lucky_charm.png");
		Assert.Null(Commands.Find("activeItemsGrid/noActivePrefab"));

		// Once they are gone, the next visit says so instead.
		Harness.Server.SetReply("Player", "OtherPlayerInfo", 200, "{\"success\": true, \"system_epoch\": \"2026-01-01 00:00:00\", \"content\": {\"user_id\": \"{user_id}\", \"buffs\": []}}");
		// Leaving for the map and reopening the profile makes a new OtherPlayerInfo request, which
		// picks up the empty buffs reply.
		Tap("Map");
		Tap("More");
		Tap("Profile");
		Harness.RunUntil(() => Commands.Find("activeItemsGrid/noActivePrefab") != null);
		Harness.RunFor(0.5f);
		Assert.Equal("No active items", Text("activeItemsGrid/noActivePrefab"));
		Assert.Null(Commands.Find("activeItemsGrid/activeItemPrefab"));
	}

	[Fact]
	public void ATitleChosenSendsChangeTitleAndShowsOnTheProfile()
	{
		OpenTitles();
		Assert.Equal("Novice Hunter", Text("activeTitle"));
		// The player category first.
		Assert.Equal("Survivor", Text("grid/titleCell/titleLabel"));

		// Each category tab lists its own titles in the same grid.
		Tap("Panel Titles/Categories/Duel");
		Assert.Equal("Duelist", Text("grid/titleCell/titleLabel"));
		Tap("grid/titleCell");
		// Tapping the cell sends that title's id right away.
		Assert.Equal("duelist", Sent("Player", "ChangeTitle").Form["title_id"]);
		Harness.RunUntil(() => Text("activeTitle") == "Duelist");
		Assert.Equal("Duelist", Player.Title.Name);

		Tap("Panel Titles/Back");
		Harness.RunUntil(() => Text("Panel Profile/title") == "Duelist");
		Harness.RunUntil(() => Harness.Find<UITexture>("titleIcon").mainTexture != null && Harness.Find<UITexture>("titleIcon").mainTexture.name == "title_duelist.png");
	}

	[Fact]
	public void ClearingTheTitleSendsAnEmptyOneAndTheProfileShowsNone()
	{
		OpenTitles();

		Tap("Panel Titles/Clear");
		Assert.Equal(string.Empty, Sent("Player", "ChangeTitle").Form["title_id"]);
		Harness.RunUntil(() => Text("activeTitle") == "No Title");
		// With no title, the active icon falls back to the texture named iconBlock.
		Assert.Equal("iconBlock", Harness.Find<UITexture>("activeIcon").mainTexture.name);
		// The player's title becomes null, not an empty title.
		Assert.Null(Player.Title);

		Tap("Panel Titles/Back");
		// The wait needs the title label both present and empty.
		Harness.RunUntil(() => Commands.Find("Panel Profile/title") != null && Text("Panel Profile/title") == string.Empty);
		// Exactly two OtherPlayerInfo requests are made over the whole test. The first comes from
		// opening the profile, so coming back from the titles made only one more.
		Assert.Equal(2, Harness.Calls().FindAll(call => call == "Player/OtherPlayerInfo").Count);
	}
}
