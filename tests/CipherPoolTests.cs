/*
 * Exercises the TEA string cipher, two object pools and four scene helper components by driving
 * the real classes and checking the results. Scene tests begin with Play.Start or Scene.Reset and
 * then advance time with Play.Do or FrameLoop.Step before reading any state. Logged collects every
 * Debug line raised while an action runs, so the atlas tool's printed counts can be compared in
 * the order they were written.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CipherPoolTests
{
	static List<string> Logged(Action act)
	{
		List<string> lines = new List<string>();
		Action<string, string> add = (kind, text) => lines.Add(kind + ": " + text);
		// The finally block unsubscribes even when act throws, so the static event keeps no
		// handler that writes into a finished test's list.
		Debug.logged += add;
		try { act(); }
		finally { Debug.logged -= add; }
		return lines;
	}

	// 8 bytes fill a block; 13 are padded with zero bytes to 16, stripped on decrypt.
	[Theory]
	[InlineData("8 bytes.", 16)]
	[InlineData("Hello, world!", 32)]
	public void TeaDecryptsWhatItEncryptedOnlyWithTheSameKey(string text, int hexLength)
	{
		TEA tea = new TEA();
		string cipher = tea.Encrypt(text, "secret key");
		// Each ciphertext byte is written as two lowercase hex digits, so the expected length is
		// twice the padded byte count.
		Assert.Equal(hexLength, cipher.Length);
		Assert.Matches("^[0-9a-f]+$", cipher);
		Assert.Equal(text, tea.Decrypt(cipher, "secret key"));
		// A key that differs in its last character must neither recover the plaintext nor produce
		// the same ciphertext.
		Assert.NotEqual(text, tea.Decrypt(cipher, "secret kez"));
		Assert.NotEqual(cipher, tea.Encrypt(text, "secret kez"));
	}

	[Fact]
	public void TestPoolScreenGetsUntilExhaustedAndReleases()
	{
		Scene s = Play.Start();
		// Eleven requests go to a pool that the checks below show holds ten items, so the last GET
		// finds nothing free.
		for (int i = 0; i < 11; i++) Play.Do(s, "gui GET");
		Play.Do(s, "gui REL", "gui REL", "wait 0.1");
		// After the two releases, MAX stays at 10, USE falls from 10 to 8 and FRE rises to 2, read
		// after the 0.1 s wait.
		Assert.Equal(new[] { "MAX:10", "USE:8", "FRE:2" }, GUI.lastLabels);
		Transform parent = GameObject.FindGameObjectWithTag("PoolItemParent").transform;
		List<Transform> items = new List<Transform>();
		// Only clones of the test item are counted, so other children of the shared parent are
		// ignored.
		foreach (Transform t in parent) if (t.name == "TestPoolItem(Clone)") items.Add(t);
		Assert.Equal(10, items.Count);
		Assert.Equal(8, items.FindAll(t => t.gameObject.activeSelf).Count);
		// Active items stay within 5 units of x = 0, and released ones are parked at y = 1000.
		Assert.All(items, t => Assert.True(t.gameObject.activeSelf ? Mathf.Abs(t.position.x) <= 5f : t.position.y == 1000f));
	}

	[Fact]
	public void StaticModelPoolFetchesActivatesAndReleasesWithCounts()
	{
		Play.Start();
		StaticModel_Pool pool = new StaticModel_Pool();
		GameObject prefab = new GameObject("Model");
		prefab.isPrefab = true;
		// Three instances are built up front under the PoolItemParent-tagged object and stay
		// inactive until they are fetched.
		pool.initialise(3, prefab);
		Assert.All(pool.items, i => Assert.Equal("PoolItemParent", i.prefabInstance.transform.parent.tag));
		Assert.All(pool.items, i => Assert.False(i.prefabInstance.activeSelf));

		IPoolItem a = pool.fetch(), b = pool.fetch(), c = pool.fetch();
		// A fourth fetch on a fully used pool returns null and does not grow the pool.
		Assert.Null(pool.fetch());
		Assert.True(a.prefabInstance.activeSelf && b.inUse && c.inUse);
		Assert.Equal(3, pool.itemsUsed);
		Assert.Equal(0, pool.itemsFree);

		a.prefabInstance.transform.position = new Vector3(1, 2, 3);
		pool.release(a);
		// Index 1 is b, the second item fetched, and the release with null changes nothing, since
		// the free count is 2 and not 3.
		pool.release(1);
		pool.release(null);
		Assert.False(a.prefabInstance.activeSelf || a.inUse || b.prefabInstance.activeSelf || b.inUse);
		// Release moves the instance to (0, 1000, 0), which overwrites the (1, 2, 3) set above.
		Assert.Equal(new Vector3(0, 1000, 0), a.prefabInstance.transform.position);
		Assert.Equal(2, pool.itemsFree);
		// With both a and b free, fetch hands back a, the earlier item.
		Assert.Same(a, pool.fetch());
		pool.releaseAll();
		Assert.Equal(3, pool.itemsFree);
		Assert.All(pool.items, i => Assert.False(i.prefabInstance.activeSelf || i.inUse));
	}

	// ---- editor helpers: not in the game scene, so each test builds its few objects in an empty one

	static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		// Parenting is optional; with no parent, the object stays at the scene root.
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	[Fact]
	public void ChangeUIAtlasSwapsAndCountsAtlasesAndFonts()
	{
		Scene.Reset();
		UIAtlas oldAtlas = Make<UIAtlas>("OldAtlas"), newAtlas = Make<UIAtlas>("NewAtlas");
		UIFont oldFont = Make<UIFont>("OldFont"), newFont = Make<UIFont>("NewFont");
		UISprite[] sprites = { Make<UISprite>("S0"), Make<UISprite>("S1"), Make<UISprite>("S2") };
		UILabel[] labels = { Make<UILabel>("L0"), Make<UILabel>("L1") };
		// Two sprites and one label use the "from" resources, and one of each already uses the
		// "to" resources, which gives the 2/1 and 1/1 counts in the first log lines.
		sprites[0].atlas = sprites[1].atlas = oldAtlas;
		sprites[2].atlas = newAtlas;
		labels[0].font = oldFont;
		labels[1].font = newFont;
		ChangeUIAtlas tool = Make<ChangeUIAtlas>("Tool");
		tool.atlasClass = new AtlasClass { from = oldAtlas, to = newAtlas };
		tool.fontClass = new FontClass { from = oldFont, to = newFont };

		List<string> log = Logged(() => {
			// SendMessage calls each tool method by name, and repeating the checks after the
			// changes shows that every sprite and label has moved.
			foreach (string menu in new[] { "checkAtlas", "checkFont", "changeAtlas", "changeFonts", "checkAtlas", "checkFont" }) tool.SendMessage(menu);
		});
		Assert.Equal(new[] {
			"Log: OldAtlas Total:2", "Log: NewAtlas Total:1", "Log: OldFont Total:1", "Log: NewFont Total:1",
			"Log: Total Sprite:3", "Log: Using Target Atlas:2", "Log: Not using Target Atlas:1",
			"Log: Total Font:2", "Log: Using Target Font:1", "Log: Not using Target Font:1",
			"Log: NewAtlas Total:3", "Log: NewFont Total:2" }, log);
		Assert.All(sprites, sp => Assert.Same(newAtlas, sp.atlas));
		Assert.All(labels, l => Assert.Same(newFont, l.font));
	}

	[Fact]
	public void CameraSliderDragsTheCameraByTheScrollChangeTimesDragFactor()
	{
		Scene.Reset();
		UIDraggableCamera cam = Make<UIDraggableCamera>("Camera");
		CameraSlider slider = Make<CameraSlider>("Slider");
		slider.scrollBar = slider.gameObject.AddComponent<UIScrollBar>();
		slider.draggableCamera = cam;
		slider.dragFactor = 50f;
		slider.scrollBar.scrollValue = 0.5f;
		// This first frame takes 0.5 as the starting value that later changes are measured from.
		FrameLoop.Step(Program.FrameTime);

		slider.scrollBar.scrollValue = 0.6f;
		// A change of +0.1 times dragFactor 50 moves the camera 5 units down, so y = -5.
		Assert.Equal(-5f, cam.transform.localPosition.y, 3);
		slider.scrollBar.scrollValue = 0.2f;
		// From 0.6 to 0.2 is -0.4, and -0.4 times 50 moves it 20 units up, so y = -5 + 20 = 15;
		// each change is measured from the previous value.
		Assert.Equal(15f, cam.transform.localPosition.y, 3);
	}

	[Fact]
	public void LockRotationHoldsTheWorldRotationUnderATurningParent()
	{
		Scene.Reset();
		GameObject parent = new GameObject("Parent");
		LockRotation locked = Make<LockRotation>("Locked", parent);
		locked.targetRotation = new Vector3(0, 90, 0);
		for (int i = 0; i < 3; i++)
		{
			// Each pass turns the parent another 30° of yaw and 10° of roll, and after the frame
			// the child must again face world +x (a 90° yaw) with its up along world up.
			parent.transform.Rotate(0, 30, 10);
			FrameLoop.Step(Program.FrameTime);
			Assert.True(Vector3.Distance(Vector3.right, locked.transform.forward) < 1e-4f);
			Assert.True(Vector3.Distance(Vector3.up, locked.transform.up) < 1e-4f);
		}
	}

	[Fact]
	public void DontDestroyHelpersKeepTheirObjectsAcrossASceneLoad()
	{
		Scene.Reset();
		DontDestroy kept = Make<DontDestroy>("Kept");
		GameObject child = new GameObject("Child");
		child.transform.parent = kept.transform;
		DontDestroyOnLoad keptToo = Make<DontDestroyOnLoad>("KeptToo");
		GameObject other = new GameObject("Other");
		// A frame is stepped before the load so the components have started first.
		FrameLoop.Step(Program.FrameTime);

		FrameLoop.LoadScene();
		Assert.True(kept && child && keptToo);
		// Other has neither helper and is destroyed by the load, while Child survives with its
		// kept parent and can still be found by name.
		Assert.False(other);
		Assert.Same(child, GameObject.Find("Child"));
	}
}
