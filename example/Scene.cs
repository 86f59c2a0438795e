// The host's scene: what the game's Unity scene and prefabs would hold, built with the stand-in engine.
// Placeholders stand in for the art (materials, icons, the mixer, the default cube mesh).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

public static class Scene
{
	// A fresh start: empty engine, Photon and statics, the layers, the assets, then the scene objects.
	public static void Load(string persistentDataPath)
	{
		// The engine, Photon, the resource registry and input are emptied before ResetStatics runs
		// the game's type initializers again. persistentDataPath is set before PlayerPrefs.Reload
		// is called.
		Engine.Reset();
		PhotonNetwork.Reset();
		PhotonServer.Reset();
		Resources.Clear();
		Input.Reset();
		ResetStatics(typeof(MainNetwork).Assembly);
		Application.persistentDataPath = persistentDataPath;
		PlayerPrefs.Reload();

		// Layers are named before any asset is built, because Prefab and Enemy look them up by
		// name: "ItemPushColl" gives 14 and "EnemyHitBox" gives 12.
		LayerMask.SetLayerName(10, "Lava");
		LayerMask.SetLayerName(12, "EnemyHitBox");
		LayerMask.SetLayerName(13, "EnemyProjectile");
		LayerMask.SetLayerName(14, "ItemPushColl");
		LayerMask.SetLayerName(31, "PlayerShotsBlock");

		// The flag is true only while BuildAssets makes the registered templates. It is false
		// again before BuildScene creates the live scene objects.
		Engine.BuildingAssets = true;
		BuildAssets();
		Engine.BuildingAssets = false;
		BuildScene();
	}

	// As a new process would have them: every static field of the game to its default, then its initializers again.
	static void ResetStatics(Assembly game)
	{
		// DeclaredOnly means each static field is visited once, by the type that declares it.
		foreach (Type t in game.GetTypes())
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			// Running the static constructor again reapplies field initializers, so
			// Cam.minOrthographicSize goes from 0 back to 36 and ChallengesManager.States gets a
			// new dictionary. Open generic types are skipped because their initializer cannot be
			// invoked without type arguments.
			if (t.TypeInitializer != null && !t.IsGenericTypeDefinition) t.TypeInitializer.Invoke(null, null);
		}
	}

	static void BuildAssets()
	{
		foreach (string m in new[] { "Blocks", "BG_Blocks", "Lava_Blocks", "OutlineBlocks", "Outline" })
			Resources.Register("Materials/" + m, new Material { name = m });
		Resources.Register("Audio/GlobalMixer", new AudioMixer());
		// An unregistered path under "ItemIcons/" gets a new 32x32 texture on every lookup. Any
		// other unknown path gets null.
		Resources.Fallback = path => path.StartsWith("ItemIcons/") ? new Texture2D(32, 32) : null;

		// The cube must be registered before any Prefab or Child call, since Child copies the
		// "defaultCube" mesh into every MeshFilter it creates.
		GameObject cube = new GameObject("defaultCube");
		cube.AddComponent<MeshFilter>().sharedMesh = CubeMesh();
		Resources.Register("defaultCube", cube);

		// Enemy HP starts at 6 for snake and 10 for worm; EnemyVars.Awake doubles it for a
		// stronger enemy.
		Prefab("Player", 0, typeof(PhotonView), typeof(PlayerStats), typeof(Player));
		Enemy("snake", 6);
		Enemy("worm", 10);
		GameObject explosion = Prefab("Explosion", 0, typeof(Explosion));
		// DmgRange is a GameObject field, which Prefab's automatic wiring does not cover, so its
		// child is made here.
		explosion.GetComponent<Explosion>().DmgRange = Child(explosion, "DmgRange").gameObject;
		Prefab("ClusterBomb", 0, typeof(ClusterBomb));
		Prefab("FastShots", 0, typeof(FastShots));
		Prefab("ElectricShots", 0, typeof(ElectricShots));
		Prefab("PoisonShots", 0, typeof(PoisonShots));
		Prefab("MagicStickEffect", 0, typeof(MagicStickEffect));
		Prefab("ChatMsg", 0, typeof(TextMesh), typeof(ChatMsg));
		GameObject coins = Prefab("MultCoins", LayerMask.NameToLayer("ItemPushColl"), typeof(PhotonView), typeof(BoxCollider), typeof(MultCoins));
		coins.GetComponent<BoxCollider>().size = new Vector3(1, 1, 10);
		Prefab("MultCoins_DropAnim", 0, typeof(MultCoins_DropAnim));
		Prefab("ItemNew", 0, typeof(PhotonView), typeof(ItemNew));

		// Prefab has already created children for the missile's unset renderer and particle
		// fields. These lines link their transforms, hide the optional shot renderers and stop the
		// particle systems from playing on awake.
		Missile missile = Prefab("Missile", 0, typeof(Missile)).GetComponent<Missile>();
		missile._ParticleTrail_Transform = missile._ParticleTrail.transform;
		missile._ParticleTrail.gameObject.AddComponent<Missile_ParticleTrail>().Parent = missile.transform;
		missile.SomersaultShots_Transform = missile.SomersaultShots_Renderer.transform;
		missile.PiercingShots_Renderer.enabled = false;
		missile.ShieldedShots_Renderer.enabled = false;
		missile.SomersaultShots_Renderer.enabled = false;
		missile._ParticleSnowFlake.playOnAwake = false;
		missile.MoneyDamage_Particles.playOnAwake = false;
		Missile_Explosion explo = Prefab("Missile_Explosion", 0, typeof(Missile_Explosion)).GetComponent<Missile_Explosion>();
		explo.Explo_Transform = Child(explo.gameObject, "Explo", typeof(MeshFilter), typeof(MeshRenderer));
		explo.ParticleCrit.playOnAwake = false;

		foreach (string plain in new[] { "ChestSmall", "ChestMedium", "ChestLarge", "TNT", "JumpyMagicStick" })
			Prefab(plain, 0, typeof(PhotonView));
		foreach (string particles in new[] { "ExplodeOnKillParticles", "EnemyWaveGlitchParticles", "ShotsBlockEff" })
			Prefab(particles, 0, typeof(ParticleSystem));
		foreach (string sound in new[] { "Audio/Audio_EnemyHit", "Audio/Audio_EnemyCritHit", "Audio/Audio_ExtraEnemyWave" })
			Prefab(sound, 0, typeof(AudioSource));
	}

	// A prefab: its components, and a child object for each unset public renderer, sound, particle,
	// animation or text field of its behaviours, as the prefab's wiring would hold them.
	static GameObject Prefab(string path, int layer, params Type[] components)
	{
		// The object is named after the last path segment, so "Audio/Audio_EnemyHit" becomes
		// "Audio_EnemyHit". It is still registered under the full path.
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.layer = layer;
		foreach (Type t in components) go.AddComponent(t);
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type ft = f.FieldType;
				bool wired = typeof(Renderer).IsAssignableFrom(ft) || ft == typeof(AudioSource) || ft == typeof(ParticleSystem) || ft == typeof(Animation) || ft == typeof(TextMesh);
				// Fields that already hold an object, such as ones set in Awake, keep their value.
				if (!wired || f.GetValue(mb) as UnityEngine.Object != null) continue;
				// A field typed as the abstract Renderer gets a MeshRenderer, while a more
				// specific renderer type is made as itself. Every renderer child also gets a
				// MeshFilter, which Child fills with the cube mesh.
				Type made = ft == typeof(Renderer) ? typeof(MeshRenderer) : ft;
				// Each child is named after its field, so a field called _ParticleTrail gets a
				// child "_ParticleTrail".
				Transform child = typeof(Renderer).IsAssignableFrom(ft) ? Child(go, f.Name, typeof(MeshFilter), made) : Child(go, f.Name, made);
				f.SetValue(mb, child.GetComponent(made));
			}
		Resources.Register(path, go);
		return go;
	}

	static void Enemy(string name, float hp)
	{
		GameObject go = Prefab(name, 0, typeof(PhotonView), typeof(EnemyVars));
		go.GetComponent<EnemyVars>().HP = hp;
		// The body is drawn at 2x2. The hit box on the EnemyHitBox layer has the same 2x2
		// footprint and is 10 deep along z.
		Child(go, "Body", typeof(MeshFilter), typeof(MeshRenderer)).localScale = new Vector3(2, 2, 1);
		Transform hitBox = Child(go, "HitBox", typeof(BoxCollider), typeof(HitBox));
		hitBox.gameObject.layer = LayerMask.NameToLayer("EnemyHitBox");
		hitBox.GetComponent<BoxCollider>().size = new Vector3(2, 2, 10);
	}

	static Transform Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// With worldPositionStays false the child keeps an identity local transform, so it sits
		// exactly on its parent.
		go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		MeshFilter mf = go.GetComponent<MeshFilter>();
		// Every MeshFilter shares the one cube mesh. This lookup depends on "defaultCube" already
		// being registered, which is why the cube itself is built without Child.
		if (mf != null) mf.sharedMesh = Resources.Load<GameObject>("defaultCube").GetComponent<MeshFilter>().sharedMesh;
		return go.transform;
	}

	static Mesh CubeMesh()
	{
		List<Vector3> verts = new List<Vector3>(), normals = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> tris = new List<int>();
		foreach (Vector3 n in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
		{
			// For face normal n, a and b span the face: a is up for the x faces and right for the
			// others, and b = n × a. For n = right, a = up and b = forward.
			Vector3 a = n.x != 0 ? Vector3.up : Vector3.right, b = Vector3.Cross(n, a);
			int start = verts.Count;
			foreach (Vector2 c in new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) })
			{
				// Corners lie at ±0.5, forming a unit cube around the origin. For example, n =
				// right and c = (-1,-1) give (1,-1,-1)·0.5 = (0.5,-0.5,-0.5).
				verts.Add((n + a * c.x + b * c.y) * 0.5f);
				normals.Add(n);
				// The UV maps c from -1..1 to 0..1, so (-1,-1) becomes (0,0) and (1,1) becomes
				// (1,1).
				uvs.Add((c + Vector2.one) * 0.5f);
			}
			// Each face is split into two triangles that share corners 0 and 2 of its quad.
			tris.AddRange(new[] { start, start + 2, start + 1, start, start + 3, start + 2 });
		}
		Mesh m = new Mesh { name = "Cube" };
		m.SetVertices(verts); m.SetNormals(normals); m.SetUVs(0, uvs); m.SetTriangles(tris, 0);
		return m;
	}

	static void BuildScene()
	{
		GameObject camera = new GameObject("MainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		Cam cam = camera.AddComponent<Cam>();
		// AddComponent on an active object runs Cam.Awake at once, while Blur is still unset. That
		// is why the static _Blur is set again here.
		cam.Blur = Child(camera, "Blur", typeof(Behaviour)).GetComponent<Behaviour>();
		Cam._Blur = cam.Blur;

		new GameObject("MouseCursor");
		new GameObject("InputManager").AddComponent<MyInputManager>();
		new GameObject("ChallengesManager").AddComponent<ChallengesManager>();
		new GameObject("Audio_ButtonClick").AddComponent<AudioSource>();
		new GameObject("ItemList").AddComponent<ItemList>();
		Texture whitePixel = new Texture2D(1, 1);
		new GameObject("IngameGui").AddComponent<IngameGui>().whitePixel = whitePixel;

		GameObject music = new GameObject("Music");
		music.AddComponent<Music>().Tracks = Enumerable.Range(0, 3).Select(i => Child(music, "Track" + i, typeof(AudioSource)).GetComponent<AudioSource>()).ToArray();

		GameObject joystick = new GameObject("MobileJoystick");
		// The object stays inactive while MobileJoystick's references are filled, so its Awake and
		// OnEnable run only after they are set. The menu and network objects below follow the same
		// pattern.
		joystick.SetActive(false);
		MobileJoystick mj = joystick.AddComponent<MobileJoystick>();
		mj._MainCamera = camera.GetComponent<Camera>();
		mj.Joystick = Child(joystick, "Joystick");
		mj.JoystickPad = Child(joystick, "JoystickPad");
		joystick.SetActive(true);

		GameObject menuObject = new GameObject("MainMenu");
		menuObject.SetActive(false);
		MainMenu menu = menuObject.AddComponent<MainMenu>();
		menu.whitePixel = whitePixel;
		menu.BoxShadow = new Texture2D(1, 8);
		menu.BoxShadowB = new Texture2D(8, 1);
		menuObject.SetActive(true);

		GameObject network = new GameObject("MainNetwork");
		network.SetActive(false);
		// The Players and LoadedLevels children and the view ID 1 all exist before MainNetwork is
		// added and the object is activated.
		new GameObject("Players").transform.SetParent(network.transform, false);
		GameObject levels = new GameObject("LoadedLevels");
		levels.transform.SetParent(network.transform, false);
		levels.AddComponent<LevelMaster>();
		network.AddComponent<PhotonView>().viewID = 1;
		MainNetwork main = network.AddComponent<MainNetwork>();
		main.MainCamera_Transform = camera.transform;
		main.ZoneUnlockMsg = new GameObject("ZoneUnlockMsg");
		main.whitePixel = whitePixel;
		network.SetActive(true);
	}
}
