/*
 * Unity's part: the game's scenes built in code from the real classes, with blank placeholder
 * sprites and sounds and the files in src/Data. One small helper per kind of object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scenes
{
    public const string PostShader = "Hidden/PostFX";
    /// <summary>
    /// Each constant is used two ways: as a GameObject layer number, and shifted into a mask with 1
    /// &lt;&lt; n. For example Walls, which is 8, gives mask 256 and Enemies, which is 10, gives
    /// 1024.
    /// </summary>
    public const int Walls = 8, PlayerLayer = 9, Enemies = 10, PlayerBullets = 11, EnemyBullets = 12, BloodBags = 13;
    // The one mixer asset that the menu and the arena's music share.
    static AudioMixer s_Mixer;

    // The scenes in build order, the known shader and the layer collision matrix.
    public static void Register()
    {
        // Registered before any scene is built, so the PostProcessingRuntime made in Arena can be
        // given this shader name.
        Shader.Add(PostShader);
        // Created once and shared by MenuPlayerPrefs in Menu and MusicManager in Arena. A scene
        // builder that ran before Register would pass null.
        s_Mixer = new AudioMixer();
        // Player bullets pass through each other, the player's hurtbox layer and enemy bullets,
        // and enemy bullets pass through each other. Layer pairs not listed here keep whatever
        // collision setting they already had.
        Physics2D.IgnoreLayerCollision(PlayerBullets, PlayerBullets);
        Physics2D.IgnoreLayerCollision(PlayerBullets, PlayerLayer);
        Physics2D.IgnoreLayerCollision(PlayerBullets, EnemyBullets);
        Physics2D.IgnoreLayerCollision(EnemyBullets, EnemyBullets);
        // These names must match the strings used elsewhere: "Menu" loaded by Program,
        // "HedgeMaze0CS" by the play button, "HedgeMaze0" by the cut scene's m_NextScene, and
        // "Endless" by the endless and retry buttons.
        Engine.AddScene("Menu", Menu);
        Engine.AddScene("HedgeMaze0CS", CutScene);
        // Both arenas share one builder. The flag chooses WaveManager or EndlessWave and the scene
        // the retry button reloads.
        Engine.AddScene("HedgeMaze0", () => Arena(false));
        Engine.AddScene("Endless", () => Arena(true));
    }

    // ---- helpers ----

    // A child stands at its parent's place, moved by x and y.
    public static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        // With no parent the object stays at the root; the test uses Unity's implicit bool on
        // GameObject.
        if (parent) go.transform.parent = parent.transform;
        // Set after parenting, so x and y are offsets from the parent; at the root they are world
        // coordinates, e.g. Obj("KilledFrom", null, -8f, -4f) stands at (-8, -4, 0).
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Fields come in name and value pairs, e.g. "text", text. The new component is returned, so
    /// these calls nest as field values inside other Add calls.
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        return Engine.Set(go.AddComponent<T>(), fields);
    }

    public static Sprite Sprite(string name) { return new Sprite { name = name }; }
    /// <summary>
    /// Numbering starts at 1, so Sprites("Splatter", 3) gives Splatter1, Splatter2 and Splatter3.
    /// </summary>
    public static Sprite[] Sprites(string name, int count) { return Enumerable.Range(1, count).Select(i => Sprite(name + i)).ToArray(); }
    public static AudioClip Clip(string name, float length = 0.5f) { return new AudioClip { name = name, length = length }; }
    /// <summary>
    /// Each clip gets Clip's default length of half a second; count defaults to two.
    /// </summary>
    public static AudioClip[] Clips(string name, int count = 2) { return Enumerable.Range(1, count).Select(i => Clip(name + i)).ToArray(); }
    /// <summary>
    /// Reads the file from a Data folder beside the program's base directory while the scene is
    /// built. A missing file makes File.ReadAllText throw, which stops that scene's construction.
    /// </summary>
    public static TextAsset Data(string file) { return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file))); }
    /// <summary>
    /// A straight line from (0, 0) to (1, 1), so on that range the output equals the input.
    /// </summary>
    public static AnimationCurve Rising() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

    /// <summary>
    /// The text starts empty unless given.
    /// </summary>
    public static Text Label(string name, GameObject parent, string text = "") { return Add<Text>(Obj(name, parent), "text", text); }
    public static Image Bar(string name, GameObject parent, float fill = 0f) { return Add<Image>(Obj(name, parent), "fillAmount", fill); }

    public static GameObject Hidden(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        // The object starts inactive and stays that way until some component switches it on.
        go.SetActive(false);
        return go;
    }

    public static SpriteRenderer Look(GameObject go, string sprite)
    {
        return Add<SpriteRenderer>(go, "sprite", Sprite(sprite));
    }

    // A visual child with a sprite and an animator.
    public static GameObject Visual(GameObject parent, string sprite)
    {
        // Enemy calls this before adding any other child, so the visual is child 0; EyeFollow in
        // EnemyPrefabs depends on that through GetChild(0). Chase and Attack find this Animator
        // with GetComponentInChildren, so it must exist before they run.
        GameObject v = Obj("Visual", parent);
        Look(v, sprite);
        v.AddComponent<Animator>();
        return v;
    }

    // What every scene holds: the global singletons and the sound effects.
    public static void Globals()
    {
        // One PlayerVariation is made per MainCharacters enum name, in enum order, each on a
        // prefab of that name.
        var characters = new List<PlayerVariation>();
        foreach (string name in Enum.GetNames(typeof(PlayerVariation.MainCharacters)))
        {
            // Penetrate is true only for "Penny" and Explode only for "Explodo". Each character
            // also gets its own frenzy bullet prefab, named with a "FrenzyBullet" suffix, dealing
            // 2 damage.
            characters.Add(Add<PlayerVariation>(Engine.Prefab(name), "m_AnimatorOverride", new AnimatorOverrideController { name = name },
                "m_FrenzyIntervalMult", 0.5f, "m_FrenzyBullet", Bullet(name + "FrenzyBullet", Projectile.ProjTypes.player, 2f),
                "Penetrate", name == "Penny", "Explode", name == "Explodo"));
        }
        Add<GlobalVars>(Obj("GlobalVars"), "m_Characters", characters);
        Add<LevelManager>(Obj("LevelManager"), "m_StatScene", "Menu");
        Add<SFX>(Obj("SFX"), "m_LightGunClips", Clips("LightGun"), "m_MediumGunClips", Clips("MediumGun"), "m_HeavyGunClips", Clips("HeavyGun"),
            "m_PlayerBulletBursts", Clips("Burst"), "m_SmallEnemyDeaths", Clips("EnemyDeath"), "m_Teleports", Clips("Teleport"),
            "m_BloodDrips", Clips("BloodDrip"), "m_BloodSplats", Clips("BloodSplat"));
        // The AudioSource is added first, so it already sits on the object when SoundEffects is
        // added.
        Obj("SoundEffects").AddComponent<AudioSource>().gameObject.AddComponent<SoundEffects>();
    }

    public static MusicDTO[] Songs()
    {
        // Each call makes new song prefabs, so Menu and Arena each hold their own two copies
        // rather than shared ones.
        return new[] { Song("Artist A", "Song A"), Song("Artist B", "Song B") };
    }

    static MusicDTO Song(string artist, string song)
    {
        // Intro clips last four seconds and loop clips eight.
        return Add<MusicDTO>(Engine.Prefab(song), "ArtistName", artist, "SongName", song, "MusicIntro", Clip(song + " intro", 4f), "MusicLoop", Clip(song + " loop", 8f));
    }

    public static Camera MainCamera(GameObject parent)
    {
        GameObject go = Obj("MainCamera", parent);
        // The "MainCamera" tag is what Unity's Camera.main looks for.
        go.tag = "MainCamera";
        // Sets the world position, not the local one, so the camera sits at depth -10 even under
        // Arena's rig.
        go.transform.position = new Vector3(0f, 0f, -10f);
        return go.AddComponent<Camera>();
    }

    // ---- Menu ----

    static void Menu()
    {
        // Every scene builder starts with Globals, so the singletons exist in each scene.
        Globals();
        Obj("StartUp").AddComponent<MenuStartUp>();
        Obj("Login").AddComponent<PlayFabLogin>();
        Camera camera = MainCamera(null);
        camera.gameObject.AddComponent<AudioSource>();
        Add<MenuCameraMove>(camera.gameObject, "m_MoveSmooth", Rising(), "m_Speed", 10f, "m_MoveSFX", Clip("Whoosh"));
        // The two view points sit at the camera's depth of -10, with the options view 20 units to
        // the right.
        Obj("MainView").transform.position = new Vector3(0f, 0f, -10f);
        Obj("OptionsView").transform.position = new Vector3(20f, 0f, -10f);

        GameObject canvas = Obj("Canvas");
        GameObject main = Obj("MainPanel", canvas);
        GameObject options = Hidden("OptionsPanel", canvas);
        GameObject loadingBar = Hidden("LoadingBar", canvas);
        // The options and back buttons switch the two panels in opposite directions; OptionsPanel
        // starts hidden, so MainPanel shows first.
        Add<MenuSetOnOff>(Obj("OptionsButton", main), "toTurnOff", new[] { main }, "toTurnOn", new[] { options });
        Add<MenuSetOnOff>(Obj("BackButton", options), "toTurnOff", new[] { options }, "toTurnOn", new[] { main });

        GameObject play = Obj("PlayButton", main);
        Add<MenuHoverSound>(play, "m_HoverSFX", Clip("Hover"), "m_HoverSoundMinimumInterval", 0.1f);
        // Play leads to the cut scene and uses a loading bar that starts hidden with an empty
        // fill.
        Add<MenuLoadScene>(play, "m_LevelName", "HedgeMaze0CS", "m_LoadingBarObject", loadingBar, "m_LoadingBarImage", Bar("LoadingFill", loadingBar));
        // The endless button is given no loading bar fields.
        Add<MenuLoadScene>(Obj("EndlessButton", main), "m_LevelName", "Endless");
        Obj("QuitButton", main).AddComponent<MenuQuit>();
        Add<MenuOpenLink>(Obj("LinkButton", main), "m_URL", "https://example.com/game");

        GameObject settings = Obj("Settings", canvas);
        settings.AddComponent<AudioSource>();
        Add<MenuPlayerPrefs>(settings, "mShakeIntensityText", Label("ShakeText", options), "mDecalAmountText", Label("DecalText", options),
            "mCharacterModelSprite", Add<SpriteRenderer>(Obj("CharacterModel", options)), "mCharacterSprites", Sprites("Character", 4),
            "mArenaText", Label("ArenaText", options), "m_AudioMixer", s_Mixer, "m_MaxMusicVolume", 0f, "m_MaxSFXVolume", 0f,
            "m_MusicText", Label("MusicText", options), "m_SFXText", Label("SFXText", options), "mVolumeResponseCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f),
            "mNeonText", Label("NeonText", options), "m_DownSFX", Clip("Down"), "m_UpSFX", Clip("Up"), "m_CycleSFX", Clip("Cycle"));

        foreach (MusicDTO song in Songs())
        {
            // Spaces are removed from the song name, so "Song A" gives SongAToggle, with labels
            // SongAToggleButton and SongAToggleLabel.
            GameObject toggle = Obj(song.SongName.Replace(" ", "") + "Toggle", options);
            toggle.AddComponent<AudioSource>();
            Add<MenuToggleSong>(toggle, "m_Song", song, "m_ButtonText", Label(toggle.name + "Button", options), "m_LabelText", Label(toggle.name + "Label", options),
                "m_OnColor", Color.white, "m_OffColor", new Color(0.4f, 0.4f, 0.4f), "m_OnSFX", Clip("On"), "m_OffSFX", Clip("Off"));
        }
    }

    // ---- HedgeMaze0CS ----

    static void CutScene()
    {
        Globals();
        MainCamera(null);
        GameObject canvas = Obj("Canvas");
        // Three hidden images, one for each of the three dialogue lines and the three voice clips;
        // each image shows a sprite of its own name.
        GameObject[] images = Enumerable.Range(1, 3).Select(i => Hidden("Image" + i, canvas)).ToArray();
        foreach (GameObject image in images) Look(image, image.name);
        GameObject cut = Obj("CutScene");
        cut.AddComponent<AudioSource>();
        // m_NextScene must equal the name registered for the arena in Register.
        Add<CutScene>(cut, "m_DialogueLines", new[] { "The maze woke up.", "Something is inside.", "Go." }, "m_AccompanyingImages", images,
            "m_SoundClips", Clips("Voice", 3), "m_TypingInterval", 0.05f, "m_DialogueText", Label("Dialogue", canvas), "m_NextScene", "HedgeMaze0");
    }

    // ---- HedgeMaze0 and Endless ----

    public static GameObject Bullet(string name, Projectile.ProjTypes type, float damage)
    {
        // The type decides the layer: player bullets go on layer 11 and every other type on layer
        // 12, which sets the collision rules made in Register.
        bool player = type == Projectile.ProjTypes.player;
        GameObject b = Engine.Prefab(name);
        b.layer = player ? PlayerBullets : EnemyBullets;
        b.AddComponent<Rigidbody2D>();
        Add<CircleCollider2D>(b, "radius", 0.15f, "isTrigger", true);
        GameObject visual = Visual(b, name);
        visual.AddComponent<TrailRenderer>();
        // Masks are 1024 for enemies and 256 for walls. Each Bullet call also builds its own
        // 0.3-second Burst effect prefab.
        Add<Projectile>(b, "m_Type", type, "m_Speed", 600f, "m_Damage", damage, "m_MaxDistance", 30f, "m_VisualObject", visual,
            "m_Explosion", Effect("Burst", 0.3f), "m_ExplosionRadius", 1f, "m_EnemyLayers", 1 << Enemies, "m_InstaBlockLayers", 1 << Walls);
        return b;
    }

    // A short-lived effect: particles that pause, then the object goes (it counts as a decal while it lives).
    public static GameObject Effect(string name, float life)
    {
        // With life 0.5, the particles pause at 0.25 seconds and the object despawns at 0.5.
        GameObject e = Engine.Prefab(name);
        ParticleSystem particles = e.AddComponent<ParticleSystem>();
        Add<PauseParticles>(e, "m_Particles", new[] { particles }, "m_Delay", life / 2f);
        Add<DespawnAfterDelay>(e, "m_Delay", life);
        return e;
    }

    static GameObject Splatter()
    {
        GameObject s = Engine.Prefab("Splatter");
        Add<SpriteRenderer>(s);
        // Picks one of three splatter sprites after 0.1 seconds; the splatter despawns after 30
        // seconds.
        Add<PickRandomSprite>(s, "m_Sprites", Sprites("Splatter", 3), "m_TurnOnDelay", 0.1f);
        Add<DespawnAfterDelay>(s, "m_Delay", 30f);
        return s;
    }

    static GameObject BloodDrop()
    {
        GameObject d = Engine.Prefab("BloodDrop");
        // An animation event calls "Land" half a second into the animation.
        Add<Animator>(d, "events", new[] { new AnimationEvent { time = 0.5f, functionName = "Land" } });
        GameObject splotch = Obj("Splotch", d);
        Look(splotch, "Drop");
        Add<AddForceOnSpawn>(d, "m_Speed", new Vector2(100f, 200f), "m_VisualPosition", splotch.transform, "m_Splotches", Sprites("Splotch", 3));
        return d;
    }

    static GameObject Corpse()
    {
        GameObject c = Engine.Prefab("Corpse");
        Add<SpriteRenderer>(c);
        Add<ChooseRandomSprite>(c, "m_PossibleSprites", Sprites("Corpse", 3));
        Add<PixelAlign>(c, "m_AlignType", 1);
        return c;
    }

    // An enemy: body, collider and health; its behaviours are added by the caller.
    public static GameObject Enemy(string name, float health, float radius, Image bossBar = null)
    {
        // Only the boss passes a bar; the other enemies get null for m_HealthBar.
        GameObject e = Engine.Prefab(name);
        e.layer = Enemies;
        e.AddComponent<Rigidbody2D>();
        e.AddComponent<AudioSource>();
        Add<CircleCollider2D>(e, "radius", radius);
        Visual(e, name);
        // Each Enemy call makes fresh Hurt, BloodDrop, Splatter and Corpse prefabs; m_Container
        // points back at the enemy itself.
        Add<EnemyHealth>(e, "m_MaxHealth", health, "m_HurtSpawn", Effect("Hurt", 0.5f), "m_MinSplatters", 1, "m_MaxSplatters", 2, "m_Walls", 1 << Walls,
            "m_DeathSpawns", new[] { BloodDrop() }, "m_PossibleBloodSplatters", new[] { Splatter() }, "m_Corpse", Corpse(),
            "m_FrenzyScale", 1f, "m_Container", e, "m_HealthBar", bossBar, "m_ScoreValue", 100f);
        return e;
    }

    static Pursue Chase(GameObject e, float speed, float near, float far)
    {
        // Near and far are packed into one Vector2; the Shooter, for example, gets (4, 7).
        return Add<Pursue>(e, "m_Speed", speed, "m_TurnSpeed", 0.5f, "m_TargetDistanceRange", new Vector2(near, far), "AlwaysPursueIfCantSee", true,
            "m_Walls", 1 << Walls, "m_TickRate", 0.2f, "anim", e.GetComponentInChildren<Animator>());
    }

    static RadiusAttack Attack(GameObject e, bool dies)
    {
        // The trigger and damage radii are both 1.5. Only the Eye passes true for dies.
        return Add<RadiusAttack>(e, "m_DieWhenAttacking", dies, "m_TriggerDistance", 1.5f, "m_DamageRadius", 1.5f, "m_Windup", 0.5f, "m_Cooldown", 1f,
            "m_AttackCentre", e.transform, "m_TriggerCentre", e.transform, "anim", e.GetComponentInChildren<Animator>());
    }

    static SequencedBulletFirer Firer(GameObject e, params BulletSeqPreloader.BulletSeqs[] sequences)
    {
        // Sequences are chosen by enum value; their data comes from the files that
        // BulletSeqPreloader is given in Arena.
        return Add<SequencedBulletFirer>(e, "m_BulletSequences", sequences, "m_FiringSounds", Clips("Volley"));
    }

    static Dictionary<string, GameObject> EnemyPrefabs()
    {
        GameObject pursuer = Enemy("Pursuer", 2f, 0.4f);
        Chase(pursuer, 2.5f, 0.5f, 1.2f);
        Attack(pursuer, false);

        GameObject shooter = Enemy("Shooter", 2f, 0.4f);
        Chase(shooter, 2f, 4f, 7f);
        Add<ProjectileGun>(shooter, "m_Type", Projectile.ProjTypes.selfAimReg, "projectiles", new GameObject[3], "origin", shooter.transform, "m_SfxType", SFX.SFXTypes.MediumGun);
        Add<IntervalShoot>(shooter, "m_Windup", 0.5f, "m_BulletInterval", 0.2f, "m_Cooldown", 1f, "m_CanShootAgain", 2f, "m_CheckForPlayerInterval", 0.5f,
            "m_BlocksSight", 1 << Walls, "anim", shooter.GetComponentInChildren<Animator>());

        GameObject turret = Enemy("Turret", 4f, 0.5f);
        Firer(turret, BulletSeqPreloader.BulletSeqs.FourWay, BulletSeqPreloader.BulletSeqs.EightWay);

        GameObject eye = Enemy("Eye", 1f, 0.4f);
        Chase(eye, 3f, 0f, 0.5f);
        Attack(eye, true);
        Add<EyeFollow>(eye.transform.GetChild(0).gameObject, "m_PossibleSprites", Sprites("Eye", 8));

        // The bar is built at the root because Enemy needs the Image before the boss exists. It is
        // then moved under the boss so it travels with it.
        GameObject bossBar = Obj("BossBar");
        GameObject boss = Enemy("Boss", 30f, 1f, Bar("BossFill", bossBar, 1f));
        bossBar.transform.parent = boss.transform;
        Chase(boss, 1.5f, 3f, 6f);
        Firer(boss, BulletSeqPreloader.BulletSeqs.RedAndYellow, BulletSeqPreloader.BulletSeqs.MechHorseSpiral);

        GameObject horse = Enemy("MechHorse", 6f, 0.6f);
        Chase(horse, 2f, 0.5f, 1.2f);
        Attack(horse, false);
        // The firer is returned by Firer, so a second Engine.Set adds one more field after it is
        // created.
        Engine.Set(Firer(horse, BulletSeqPreloader.BulletSeqs.MechHorseSwitch, BulletSeqPreloader.BulletSeqs.MechHorseSpiral), "m_TriggeredBullets", true);

        GameObject marker = Engine.Prefab("Marker");
        Look(marker, "Marker");
        marker.AddComponent<TurnOffSprite>();

        // These keys are the ones WaveManager and EndlessWave are filled from in Arena; renaming
        // one means changing the lookups there.
        return new Dictionary<string, GameObject> { { "emptySpawn", marker }, { "basicPursue", pursuer }, { "basicRanged", shooter }, { "turretA", turret }, { "eyeBomb", eye },
            { "mechHorseA", horse }, { "demonHeadA", boss } };
    }

    static GameObject Spawner(string name, GameObject[] oneOf, GameObject[] allOf, int repeat, int credits)
    {
        GameObject s = Engine.Prefab(name);
        Add<SpriteRenderer>(s);
        // Spawners wait 1 second, then use 2 seconds between spawns after that.
        Add<ThingSpawner>(s, "m_SpawnOneOf", oneOf, "m_SpawnAllOf", allOf, "m_Repeat", repeat, "m_PostInitInterval", 2f, "m_Delay", 1f, "m_SpawnCredits", credits);
        return s;
    }

    static void Wall(GameObject parent, float x, float y, float width, float height)
    {
        // Walls sit on the Walls layer, which every wall mask in this file targets.
        GameObject w = Obj("Wall", parent, x, y, Walls);
        Add<BoxCollider2D>(w, "size", new Vector2(width, height));
    }

    static void Arena(bool endless)
    {
        Globals();
        Add<PostProcessingRuntime>(Obj("PostProcessing"), "m_ShaderName", PostShader);
        GameObject walls = Obj("Walls");
        // The top wall's centre is at y 11 and it is 6 high, so its inner edge is at y 8; the side
        // walls' inner edges are at x ±12. That leaves an open area from -12 to 12 by -8 to 8, the
        // same box the grid covers.
        Wall(walls, 0f, 11f, 36f, 6f);
        Wall(walls, 0f, -11f, 36f, 6f);
        Wall(walls, -15f, 0f, 6f, 28f);
        Wall(walls, 15f, 0f, 6f, 28f);
        // A one-by-four pillar inside the arena at x 6.
        Wall(walls, 6f, 0f, 1f, 4f);

        GameObject canvas = Obj("Canvas");
        GameObject popup = Engine.Prefab("Popup");
        // One popup prefab is shared by ScoreManager and PowerUps.
        Add<ScorePopup>(popup, "m_Text", popup.AddComponent<Text>(), "m_DisplayTime", 1f);

        // the player
        GameObject player = Obj("Player");
        player.AddComponent<AudioSource>();
        GameObject sprite = Visual(player, "Player");
        // PlayerHealth later gets this trail through GetComponent, so it must be added here first.
        Add<TrailRenderer>(player);
        // The crosshair stays at the root, not under the player.
        GameObject crosshair = Obj("Crosshair");
        GameObject gun = Obj("Gun", player);
        Look(gun, "Gun");
        gun.AddComponent<AudioSource>();
        ProjectileGun gunScript = Add<ProjectileGun>(gun, "m_Type", Projectile.ProjTypes.player, "projectiles", new[] { Bullet("PlayerBullet", Projectile.ProjTypes.player, 1f) },
            "force", 1200f, "origin", gun.transform, "m_SfxType", SFX.SFXTypes.LightGun, "m_FrenziedSfxType", SFX.SFXTypes.HeavyGun, "m_KickBackAmount", 0.1f);
        Add<Gravity>(player, "m_HalfBounds", new Vector2(0.4f, 0.5f), "m_Inset", 0.05f, "m_GroundLayers", 1 << Walls, "m_WallLayers", 1 << Walls, "m_CeilingLayers", 1 << Walls,
            "m_ThrustForce", 60f, "m_SpaceDrag", 4f, "m_OverHeatDrag", 8f, "m_FiringBonusDrag", 2f, "m_AudioFadeTime", 0.5f);
        // Three charge icons match m_TeleportCharges of 3 and the three Charge clips; each icon
        // gets its own shaker.
        GameObject[] charges = Enumerable.Range(1, 3).Select(i => Obj("TeleCharge" + i, canvas)).ToArray();
        GameObject frenziedBG = Hidden("FrenziedBG", canvas);
        Aim aim = Add<Aim>(player, "crosshair", crosshair, "crosshairDistance", 3f, "m_FireInterval", 0.15f, "m_BleedingFireInterval", 0.1f,
            "m_MaxAmmo", 10, "m_TeleportDistance", 4f, "m_TeleportDamageOvershoot", 1f, "m_TeleportIFrameWindow", 0.3f,
            "m_EnemyLayers", 1 << Enemies, "m_BloodBagLayers", 1 << BloodBags, "m_WallLayers", 1 << Walls,
            "m_TeleportCharges", 3, "m_TeleportRecharge", 1.5f, "m_TeleChargeIcons", charges, "m_TeleIconShakes", charges.Select(Shaker).ToArray(),
            "m_TeleIconNoises", Clips("Charge", 3), "m_DashGhosts", Enumerable.Range(1, 3).Select(i => Ghost("DashGhost" + i)).ToArray(),
            "m_TeleportSFX", Clip("Teleport"), "m_TeleportSquish", Clip("Squish"), "m_TeleMultiBlip", Clip("MultiBlip"), "m_Weapon", gun,
            "anim", sprite.GetComponent<Animator>(), "m_AmmoText", Label("Ammo", canvas, "10"), "m_WeaponOverHeatBar", Bar("OverheatBar", canvas),
            "m_WeaponOverHeatBackground", Hidden("OverheatBG", canvas), "m_CooldownTime", 2f, "m_HeatAudio", Obj("HeatAudio").AddComponent<AudioSource>(),
            "m_HeatVolumeCurve", Rising(), "m_HeatCutoffCurve", Rising(), "m_ExhaustedPopup", Hidden("ExhaustedPopup", canvas), "m_ExhaustedPopupInterval", 0.5f,
            "m_FrenzyGracePeriod", 1f, "m_FrenzyDropRate", 0.05f, "m_FrenziedDropRate", 0.1f, "m_FrenzyBoostAmount", 0.25f, "m_FrenziedBoostAmount", 0.1f,
            "m_FrenzyBar", Bar("FrenzyBar", canvas), "m_FrenziedBar", Bar("FrenziedBar", canvas), "m_FrenziedBG", frenziedBG,
            "m_FrenzyBarShake", Shaker(frenziedBG), "m_FrenzyStartParticles", new[] { player.AddComponent<ParticleSystem>() }, "m_FrenzyStartSFX", Clip("Frenzy"),
            "m_SpriteObject", sprite);
        // The hurtbox is on PlayerLayer, which Register sets player bullets to ignore.
        // PlayerHealth lives on the hurtbox, not on the player root.
        GameObject hurtbox = Obj("Hurtbox", player, 0f, 0f, PlayerLayer);
        Add<CircleCollider2D>(hurtbox, "radius", 0.3f);
        GameObject bleedTime = Hidden("BleedTimePopup", canvas);
        Text bleedTimeText = bleedTime.AddComponent<Text>();
        PlayerHealth health = Add<PlayerHealth>(hurtbox, "m_MaxHealth", 1000000f, "m_HurtSpawn", Effect("PlayerHurt", 0.5f), "m_Corpse", Corpse(),
            "m_DangerTime", 5f, "m_DangerTimeReduction", 1f, "m_InvulnerableTime", 1f, "m_ExtraHitTimePenalty", 1f,
            "m_BleedTimePopup", Add<ScorePopup>(bleedTime, "m_Text", bleedTimeText, "m_DisplayTime", 1f), "m_DangerBarBG", Hidden("DangerBarBG", canvas),
            "m_DangerBar", Bar("DangerBar", canvas), "m_SpriteRenderer", sprite.GetComponent<SpriteRenderer>(), "m_FlashInteval", 0.1f,
            "m_BleedParticles", hurtbox.AddComponent<ParticleSystem>(), "m_BurstParticles", Obj("Burst", player).AddComponent<ParticleSystem>(),
            "m_BleedPopup", Hidden("BleedPopup", canvas), "m_BleedTimeText", Label("BleedTime", canvas), "m_BleedPopupTimeShake", Shaker(bleedTime),
            "m_BleedPopupInterval", 0.5f, "m_BloodBagPop", Obj("BloodBagPop", player).AddComponent<ParticleSystem>(), "m_BloodBagSFX", Clip("BloodBag"),
            "m_TrailRenderer", player.GetComponent<TrailRenderer>(), "m_BleedTrailColor", Color.red, "m_Anim", sprite.GetComponent<Animator>());

        // the camera
        GameObject rig = Obj("CameraRig");
        GameObject loading = Obj("LoadingScreen", canvas);
        loading.AddComponent<Animator>();
        Camera camera = MainCamera(rig);
        // The camera is clamped to between -6 and 6 in x and between -4 and 4 in y.
        Add<CameraFollow>(rig, "m_Anchor", player, "m_AimPoint", crosshair, "m_FollowAimRatio", 0.25f, "m_LoadingScreen", loading,
            "horizontalBound", 1f, "verticleBound", 1f, "minX", -6f, "maxX", 6f, "minY", -4f, "maxY", 4f, "cameraSpeed", 0.1f,
            "shakeSpeed", 10f, "cam", camera.gameObject, "cameraComponent", camera);

        // the music
        GameObject music = Obj("Music");
        GameObject secondary = Obj("MusicSecondary", music);
        // Two AudioSources, one on the music object and one on its secondary child.
        MusicManager musicManager = Add<MusicManager>(music, "m_Music", s_Mixer, "m_LowCutValues", new Vector2(10f, 22000f), "m_HighCutValues", new Vector2(22000f, 500f),
            "m_Songs", Songs(), "m_Audios", new[] { music.AddComponent<AudioSource>(), secondary.AddComponent<AudioSource>() }, "m_SecondaryAudioSource", secondary,
            "m_ArtistName", Label("Artist", canvas), "m_SongName", Label("Song", canvas));

        // the managers
        GameObject managers = Obj("Managers");
        managers.AddComponent<AudioSource>();
        DecalManager decals = managers.AddComponent<DecalManager>();
        // Four bullet prefabs, one per enemy projectile type, each with its own container.
        ProjectilePool pool = Add<ProjectilePool>(managers, "m_SelfAimedReg", Bullet("AimedBullet", Projectile.ProjTypes.selfAimReg, 1f),
            "m_SelfAimedHeat", Bullet("AimedHeatBullet", Projectile.ProjTypes.selfAimHeat, 1f), "m_SelfPropelledReg", Bullet("Bullet", Projectile.ProjTypes.selfPropReg, 1f),
            "m_SelfPropelledHeat", Bullet("HeatBullet", Projectile.ProjTypes.selfPropHeat, 1f), "m_SelfAimedRegContainer", Obj("AimedBullets").transform,
            "m_SelfAimedHeatContainer", Obj("AimedHeatBullets").transform, "m_SelfPropelledRegContainer", Obj("Bullets").transform,
            "m_SelfPropelledHeatContainer", Obj("HeatBullets").transform);
        var sequences = new List<object>();
        // Each enum name becomes a field name and a file name, so FourWay fills m_FourWayFile from
        // Data/FourWay.txt. Every enum member therefore needs a matching file.
        foreach (string seq in Enum.GetNames(typeof(BulletSeqPreloader.BulletSeqs))) sequences.AddRange(new object[] { "m_" + seq + "File", Data(seq + ".txt") });
        BulletSeqPreloader preloader = Add<BulletSeqPreloader>(managers, sequences.ToArray());
        ScoreManager score = Add<ScoreManager>(managers, "m_ScoreText", Label("Score", canvas, "0"), "m_ScorePopup", popup, "m_MultiplierStep", 0.1f);
        PowerUps powerUps = Add<PowerUps>(managers, "m_FeatsToActivate", 3, "m_Popup", popup);
        GameObject killed = Hidden("KilledBackground", canvas);
        GameObject item = Engine.Prefab("KilledItem");
        Add<SpriteRenderer>(item);
        // The item prefab that the post-game display spawns; Program's screen print finds these
        // items and reads their sprites.
        item.AddComponent<EnemiesKilledDisplayItem>();
        GameObject killerText = Label("KillerText", canvas, "Killed by").gameObject;
        killerText.SetActive(false);
        GameObject display = Obj("PostGame");
        display.AddComponent<AudioSource>();
        // Killed items are laid out between (-8, -4) and (8, 4), and the killer is placed at (0,
        // -5).
        EnemiesKilledDisplay killedDisplay = Add<EnemiesKilledDisplay>(display, "m_KilledBoundsBottomLeft", Obj("KilledFrom", null, -8f, -4f).transform,
            "m_KilledBoundsTopRight", Obj("KilledTo", null, 8f, 4f).transform, "m_KillerPos", Obj("KillerPos", null, 0f, -5f).transform, "m_DisplayItem", item,
            "m_KilledInterval", 0.2f, "m_KillerDelay", 0.5f, "m_LeaderboardDelay", 1f, "m_MaxDisplayTime", 3f, "m_KilledBackground", killed,
            "m_KillerText", killerText, "m_EnemyKilledSFX", Clip("Killed"), "m_EnemyKillerSFX", Clip("Killer"));
        GameObject leaderboard = Hidden("LeaderboardPanel", canvas);
        Add<PlayFabManager>(Obj("PlayFab"), "m_StatisticName", "HighScore", "m_LeaderboardSize", 10, "m_LeaderboardPanel", leaderboard,
            "m_LeaderboardText", Label("Leaderboard", leaderboard));
        GameObject retry = Obj("RetryButton", canvas);
        retry.AddComponent<MenuRestartLevel>();
        // Retry reloads the scene this builder is making.
        Add<MenuLoadScene>(retry, "m_LevelName", endless ? "Endless" : "HedgeMaze0");

        // the pickups
        GameObject ammo = Obj("AmmoPickup", null, -8f, 5f);
        Add<AmmoPickup>(ammo, "m_TriggerDistance", 1f, "m_AmmoAmount", 5, "m_PickUpSpawn", Hidden("AmmoEffect", ammo));
        // The blood bag is on the BloodBags layer, which matches Aim's m_BloodBagLayers mask.
        GameObject bag = Obj("BloodBag", null, 8f, -5f, BloodBags);
        Add<CircleCollider2D>(bag, "radius", 0.4f);
        Add<BloodBag>(bag, "m_TriggerDistance", 1f);

        // the waves
        Dictionary<string, GameObject> enemies = EnemyPrefabs();
        GameObject waves = Obj("Waves");
        waves.AddComponent<AudioSource>();
        MonoBehaviour waveManager;
        if (!endless)
        {
            waveManager = Add<WaveManager>(waves, "m_EmptySpawn", enemies["emptySpawn"], "m_BasicPursue", enemies["basicPursue"], "m_BasicRanged", enemies["basicRanged"],
                "m_EyeBomb", enemies["eyeBomb"], "m_TurretA", enemies["turretA"], "m_MechHorseA", enemies["mechHorseA"], "m_DemonHeadA", enemies["demonHeadA"],
                "m_WaveAnnouncments", Clips("Wave", 3), "m_WaveFile", Data("HedgeMaze0Waves.txt"));
        }
        else
        {
            GameObject layouts = Obj("Layouts");
            GameObject[] levels = { Obj("LayoutA", layouts), Obj("LayoutB", layouts) };
            // Each layout adds one extra wall to the arena. The neon layout starts hidden.
            Wall(levels[0], -6f, 0f, 1f, 4f);
            Wall(levels[1], 0f, 4f, 6f, 1f);
            GameObject neon = Hidden("NeonLayout", layouts);
            Wall(neon, 0f, -4f, 6f, 1f);
            // Spawn credits start at 3 with at most 2 per spawn. The first boss comes after 40
            // seconds, later ones about every 60 seconds; the spawn area is from (-10, -6) to (10,
            // 6).
            waveManager = Add<EndlessWave>(waves, "m_SpawnCredits", 3, "m_MaxCreditPerSpawn", 2, "m_SpawnCreditIncreaseInterval", 10f, "m_SpawnCreditScoreThreshold", 1000L,
                "m_Spawners", new[] { Spawner("PursuerSpawner", new[] { enemies["basicPursue"], enemies["eyeBomb"] }, new GameObject[0], 1, 1),
                    Spawner("ShooterSpawner", new[] { enemies["basicRanged"] }, new[] { enemies["emptySpawn"] }, 1, 2) }.Select(s => s.GetComponent<ThingSpawner>()).ToArray(),
                "m_FillerSpawner", Spawner("FillerSpawner", new[] { enemies["basicPursue"] }, new GameObject[0], 0, 1).GetComponent<ThingSpawner>(),
                "m_FirstSpawnDelay", 1f, "m_SpawnInterval", 8f, "m_SpawnIntervalVariance", 2f,
                "m_BossSpawners", new[] { Spawner("BossSpawner", new[] { enemies["demonHeadA"] }, new GameObject[0], 0, 5) },
                "m_FirstBossDelay", 40f, "m_BossInterval", 60f, "m_BossIntervalVariance", 10f, "m_BossIntervalReduction", 0.9f,
                "m_BottomLeftCorner", new Vector2(-10f, -6f), "m_TopRightCorner", new Vector2(10f, 6f), "m_BlocksSpawning", 1 << Walls,
                "m_PossibleLevels", levels, "m_PossibleNeonLevels", new[] { neon });
        }

        // the pathfinding grid, after the layout is chosen
        GameObject grid = Obj("Grid", null, -12f, -8f);
        // The grid starts at (-12, -8) and spans 24 by 16, matching the inner bounds of the walls.
        Add<AStarGrid>(grid, "m_WallMask", 1 << Walls, "m_GridSize", new Vector2(24f, 16f), "m_NodeRadius", 0.5f, "indicator", Obj("PathIndicator"));
        grid.AddComponent<PathFinding>();
        Add<FlowField>(grid, "m_Target", player.transform, "m_TickRate", 0.25f);

        // PublicVars is added last, after every object it refers to exists; Program's screen print
        // reads the player through its instance.
        Add<PublicVars>(Obj("PublicVars"), "m_Player", player.transform, "m_PlayerAim", aim, "m_PlayerHealth", health, "m_PowerUps", powerUps,
            "m_DecalManager", decals, "m_Music", musicManager, "m_ProjPool", pool, "m_BulletSeqPreloader", preloader, "m_WaveManager", waveManager,
            "m_Score", score, "m_EnemiesKilledDisplay", killedDisplay);
    }

    static GUIShake Shaker(GameObject go) { return Add<GUIShake>(go, "m_ShakeTime", 0.3f, "m_ShakeStrength", 0.1f); }

    static DashGhost Ghost(string name)
    {
        GameObject g = Obj(name);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Animator>();
        return g.AddComponent<DashGhost>();
    }
}
