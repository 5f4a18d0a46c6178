using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Remote textures: ResourceManager's bucket list, LoadFile from the bundled Resources, the content bucket's
/// stand-in and the disk cache, UploadTexture, and the layers that DynamicTextureCombiner blends into avatars.
/// </summary>
[Collection("Engine")]
public class TextureTests
{
	const string MON_THUMBS = "Textures/MonsterThumbs";
	const string MON_THUMB_PLACEHOLDER = "Textures/MonsterThumbs/Placeholder/mon_placeholder_thumb";

	static readonly string BUCKET = Path.Combine(AppContext.BaseDirectory, "bucket");

	/// <summary>
	/// A new start of the app whose hosts reach this server; a second start with keepPrefs keeps the data folder,
	/// and so the download cache.
	/// </summary>
	static ResourceManager Start(GameServer server, bool keepPrefs)
	{
		Harness.Start(keepPrefs);
		Environment.SetEnvironmentVariable("GAME_STANDIN_URL", server.BaseUrl);
		ResourceManager manager = SingletonMonoBehaviour<ResourceManager>.Instance;
		Harness.RunUntil(() => manager.FileListInitialized);
		return manager;
	}

	static void Stop(GameServer server)
	{
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_STANDIN_URL", null);
	}

	/// <summary>
	/// Loads the file as a screen does and runs frames until the final callback and a little past it; each
	/// callback's texture, and whether it was final.
	/// </summary>
	static List<KeyValuePair<Texture2D, bool>> Load(ResourceManager manager, string name, string placeholder, string localPath)
	{
		List<KeyValuePair<Texture2D, bool>> calls = new List<KeyValuePair<Texture2D, bool>>();
		manager.LoadFile(name, placeholder, localPath, (texture, data, final) => calls.Add(new KeyValuePair<Texture2D, bool>(texture, final)));
		Harness.RunUntil(() => calls.Exists(call => call.Value));
		Harness.RunFor(0.5f);
		return calls;
	}

	static Color FileColour(string file)
	{
		Texture2D texture = new Texture2D(1, 1);
		Assert.True(texture.LoadImage(File.ReadAllBytes(file)));
		return texture.GetPixel(0, 0);
	}

	static int Count(GameServer server, string call)
	{
		return new List<string>(server.Bucket.Requests).FindAll(c => c == call).Count;
	}

	/// <summary>Each channel within half a step of 8 bits.</summary>
	static bool Close(Color expected, Color actual)
	{
		for (int i = 0; i < 4; i++)
		{
			if (Math.Abs(expected[i] - actual[i]) >= 0.5f / 255f)
			{
				return false;
			}
		}
		return true;
	}

	static void AssertColour(Color expected, Color actual)
	{
		Assert.True(Close(expected, actual), "expected " + expected + ", got " + actual);
	}

	/// <summary>Alpha blending, "over": the layer over what lies below.</summary>
	static Color Over(Color below, Color layer)
	{
		float alpha = 1 - (1 - layer.a) * (1 - below.a);
		float factor = layer.a / alpha;
		return new Color(factor * layer.r + (1 - factor) * below.r, factor * layer.g + (1 - factor) * below.g, factor * layer.b + (1 - factor) * below.b, alpha);
	}

	[Fact]
	public void LoadFileFromResourcesAnswersTheBundledImageOnce()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			ResourceManager manager = Start(server, false);
			List<KeyValuePair<Texture2D, bool>> calls = Load(manager, "faction_umberwulf", string.Empty, "Textures/Factions");

			// Not in the bucket: the bundled image is the final answer, with no later empty one.
			Assert.Single(calls);
			Assert.True(calls[0].Value);
			Assert.Equal("faction_umberwulf", calls[0].Key.name);
			AssertColour(FileColour(Path.Combine(Resources.Folder, "Textures/Factions/faction_umberwulf.png")), calls[0].Key.GetPixel(0, 0));
		}
		finally
		{
			Stop(server);
		}
	}

	[Fact]
	public void LoadFileDownloadsOnceIntoTheCacheAndServesItFromThereOnTheNextStart()
	{
		GameServer server = GameServer.Start(0);
		// Small pages, so the start pages through the listing by marker.
		server.Bucket.PageSize = 10;
		try
		{
			ResourceManager manager = Start(server, false);
			Assert.Equal(Directory.GetFiles(BUCKET, "*", SearchOption.AllDirectories).Length, manager.BucketList.size);

			// First the bundled placeholder, then the download.
			List<KeyValuePair<Texture2D, bool>> calls = Load(manager, "mon_ghoul_thumb.png", MON_THUMB_PLACEHOLDER, MON_THUMBS);
			Assert.Equal(2, calls.Count);
			Assert.False(calls[0].Value);
			AssertColour(FileColour(Path.Combine(Resources.Folder, MON_THUMB_PLACEHOLDER + ".png")), calls[0].Key.GetPixel(0, 0));
			Assert.True(calls[1].Value);
			Color ghoul = FileColour(Path.Combine(BUCKET, "1/mon_ghoul_thumb.png"));
			AssertColour(ghoul, calls[1].Key.GetPixel(3, 3));
			string cached = Path.Combine(Application.temporaryCachePath, "1", "mon_ghoul_thumb.png");
			Assert.True(File.Exists(cached));
			Assert.Equal(1, Count(server, "GET 1/mon_ghoul_thumb.png"));

			// The next start finds it fresh in the cache folder: one final answer, no download.
			manager = Start(server, true);
			calls = Load(manager, "mon_ghoul_thumb.png", MON_THUMB_PLACEHOLDER, MON_THUMBS);
			Assert.Single(calls);
			Assert.True(calls[0].Value);
			AssertColour(ghoul, calls[0].Key.GetPixel(0, 0));
			Assert.Equal(1, Count(server, "GET 1/mon_ghoul_thumb.png"));

			// A cached copy older than the bucket's is shown first, then downloaded again.
			File.SetLastWriteTime(cached, new DateTime(2000, 1, 1));
			manager = Start(server, true);
			calls = Load(manager, "mon_ghoul_thumb.png", MON_THUMB_PLACEHOLDER, MON_THUMBS);
			Assert.Equal(2, calls.Count);
			Assert.False(calls[0].Value);
			AssertColour(ghoul, calls[0].Key.GetPixel(0, 0));
			Assert.True(calls[1].Value);
			Assert.Equal(2, Count(server, "GET 1/mon_ghoul_thumb.png"));
			Assert.True(File.GetLastWriteTime(cached) > new DateTime(2000, 1, 1));
		}
		finally
		{
			Stop(server);
		}
	}

	[Fact]
	public void UploadTexturePutsAPngThatTheNextListingHolds()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			ResourceManager manager = Start(server, false);
			Color colour = new Color(0.2f, 0.4f, 0.6f, 1f);
			Texture2D texture = new Texture2D(2, 2);
			texture.name = "avatar_10001.png";
			texture.SetPixels(new Color[] { colour, colour, colour, colour });
			texture.Apply();
			Texture2D uploaded = null;
			manager.UploadTexture(texture, t => uploaded = t);
			Harness.RunUntil(() => uploaded != null);
			Assert.Equal(1, Count(server, "PUT customtextures/avatar_10001.png"));

			manager = Start(server, true);
			ResourceModel listed = null;
			for (int i = 0; i < manager.BucketList.size; i++)
			{
				if (manager.BucketList[i].Name == "avatar_10001.png")
				{
					listed = manager.BucketList[i];
				}
			}
			Assert.NotNull(listed);
			Assert.Equal("customtextures", listed.Location);
			List<KeyValuePair<Texture2D, bool>> calls = Load(manager, "avatar_10001.png", string.Empty, string.Empty);
			AssertColour(colour, calls[calls.Count - 1].Key.GetPixel(1, 1));
		}
		finally
		{
			Stop(server);
		}
	}

	[Fact]
	public void ThePackerCopiesADownloadedImageIntoItsGroupsAtlas()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			Start(server, false);
			UITexture icon = new GameObject("icon").AddComponent<UITexture>();
			SingletonMonoBehaviour<DynamicTexturePacker>.Instance.AddTexture(icon, "Textures/Market/itm_cobra_22.png", "MarketItem", "Textures/Market/Placeholder/itm_placeholder");

			// The placeholder takes the first cell of the group's atlas, the item the next; the widget shows its cell.
			Color cobra = FileColour(Path.Combine(BUCKET, "1/itm_cobra_22.png"));
			Func<Color> shown = () => ((Texture2D)icon.mainTexture).GetPixel((int)(icon.uvRect.x * 1024), (int)(icon.uvRect.y * 1024));
			Harness.RunUntil(() => icon.mainTexture != null && Close(cobra, shown()));
			Texture2D atlas = (Texture2D)icon.mainTexture;
			Assert.Equal("Atlas_MarketItem", atlas.name);
			Assert.Equal(new Rect(0, 4f / 1024, 4f / 1024, 4f / 1024), icon.uvRect);
			AssertColour(FileColour(Path.Combine(Resources.Folder, "Textures/Market/Placeholder/itm_placeholder.png")), atlas.GetPixel(0, 0));
		}
		finally
		{
			Stop(server);
		}
	}

	[Fact]
	public void CombineTexturesBlendsTwoLayers()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			Start(server, false);
			// A combine none of whose layers loads ends with no texture, and the next one still runs.
			List<KeyValuePair<Texture2D, bool>> missing = new List<KeyValuePair<Texture2D, bool>>();
			SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CombineTextures(new string[] { "no_such_layer.png" }, "avatar_silhouette_A.png",
				(texture, final) => missing.Add(new KeyValuePair<Texture2D, bool>(texture, final)));
			List<KeyValuePair<Texture2D, bool>> calls = new List<KeyValuePair<Texture2D, bool>>();
			SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CombineTextures(new string[] { "avatar_base_A.png", "a_jacket_canvas.png" }, "avatar_silhouette_A.png",
				(texture, final) => calls.Add(new KeyValuePair<Texture2D, bool>(texture, final)));
			Harness.RunUntil(() => calls.Exists(call => call.Value));
			Assert.Null(missing.Find(call => call.Value).Key);

			// The silhouette while the layers come, then the half-transparent jacket over the body.
			Assert.Equal(2, calls.Count);
			Assert.False(calls[0].Value);
			AssertColour(FileColour(Path.Combine(BUCKET, "avatar/avatar_silhouette_A.png")), calls[0].Key.GetPixel(0, 0));
			Assert.True(calls[1].Value);
			Color body = FileColour(Path.Combine(BUCKET, "avatar/avatar_base_A.png"));
			Color jacket = FileColour(Path.Combine(BUCKET, "avatar/a_jacket_canvas.png"));
			Assert.True(jacket.a > 0.4f && jacket.a < 0.6f);
			Texture2D combined = calls[1].Key;
			Assert.Equal(4, combined.width);
			foreach (Color pixel in combined.GetPixels())
			{
				AssertColour(Over(body, jacket), pixel);
			}
		}
		finally
		{
			Stop(server);
		}
	}

	[Fact]
	public void ThePlayersAvatarIsItsLayersBlended()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			Start(server, false);
			GameDataManager data = SingletonMonoBehaviour<GameDataManager>.Instance;
			Harness.Frames(1);
			Assert.True(data.GameDataReady);
			PlayerModel player = new PlayerModel();
			player.SerializeFrom(new WebServiceResponseModel("{\"user_id\":10001,\"model_id\":\"A\",\"clothing_worn\":\"a_hair_short,a_jacket_canvas,a_pants_cargo,a_shoes_boots\"}"), DateTime.Now);
			Texture2D full = null;
			Texture2D headshot = null;
			player.OnUpdateAvatarFull += (p, texture) => full = texture;
			player.OnUpdateAvatarHeadshot += (p, texture) => headshot = texture;
			player.GetAvatarFull();
			player.GetAvatarHeadshot();

			// The body, then the layers by depth: shoes, pants, jacket, hair; the headshot, cropped to the head, only
			// the layers it shows. The silhouette stands in until then.
			Color body = FileColour(Path.Combine(BUCKET, "avatar/avatar_base_A.png"));
			Color hair = FileColour(Path.Combine(BUCKET, "avatar/a_hair_short.png"));
			Color jacket = FileColour(Path.Combine(BUCKET, "avatar/a_jacket_canvas.png"));
			Color pants = FileColour(Path.Combine(BUCKET, "avatar/a_pants_cargo.png"));
			Color shoes = FileColour(Path.Combine(BUCKET, "avatar/a_shoes_boots.png"));
			Color fullColour = Over(Over(Over(Over(body, shoes), pants), jacket), hair);
			Color headshotColour = Over(Over(body, jacket), hair);
			Harness.RunUntil(() => full != null && Close(fullColour, full.GetPixel(2, 1)) && headshot != null && Close(headshotColour, headshot.GetPixel(1, 0)));
			Assert.Equal(4, full.width);
			Assert.Equal(4, full.height);
			Assert.Equal(2, headshot.width);
			Assert.Equal(1, headshot.height);

			player.ReleaseAvatarFull();
			player.ReleaseAvatarHeadshot();
			Harness.Frames(1);
			Assert.True(full == null);

			// A chat line's headshot is made the same way, from the look the line carries.
			AvatarImageModel look = new AvatarImageModel();
			look.SerializeFrom(new WebServiceResponseModel("{\"model_id\":\"B\",\"clothing_worn\":\"b_hair_long\"}"), DateTime.Now);
			Texture2D chat = null;
			SingletonMonoBehaviour<ChatManager>.Instance.GetChatAvatarTexture(look, texture => chat = texture);
			Color chatColour = Over(FileColour(Path.Combine(BUCKET, "avatar/avatar_base_B.png")), FileColour(Path.Combine(BUCKET, "avatar/b_hair_long.png")));
			Harness.RunUntil(() => chat != null && Close(chatColour, chat.GetPixel(0, 0)));
			Assert.Equal(2, chat.width);
		}
		finally
		{
			Stop(server);
		}
	}
}
