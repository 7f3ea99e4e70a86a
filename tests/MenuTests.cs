/*
 * Checks the menu scene from end to end: first-start defaults, and each settings cycle being saved
 * to PlayerPrefs, shown on its text, applied to the audio mixer and sounded. It also covers song
 * toggles and which song a level then plays, panel swaps, camera easing and spaced hover sounds,
 * quitting and the link, scene loads with and without a loading bar, and account creation and
 * login. Click calls the named handler and then runs a frame, so each assert sees the state after
 * that frame.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The returned source's played list records each clip in order.
    /// </summary>
    static AudioSource Sounds(string name) { return Named(name).GetComponent<AudioSource>(); }

    [Fact]
    public void SettingsAreWrittenOnFirstStartAndEachChangeIsSavedShownAndSounded()
    {
        Load("Menu");
        Assert.Equal("Full", PlayerPrefs.GetString("ShakeIntensity"));
        Assert.Equal(10, PlayerPrefs.GetInt("MusicVolume"));
        Click("OptionsButton", "OnClick");
        // Volume 10 is shown as "Max", while lower volumes show their number and 0 shows "Off".
        Assert.Equal(new[] { "Full", "Maximum Decals", "Random", "Max", "Max", "Nope" },
            new[] { "ShakeText", "DecalText", "ArenaText", "MusicText", "SFXText", "NeonText" }.Select(Shown));

        Click("Settings", "CycleShakeIntensity");
        Click("Settings", "CycleDecalAmount");
        Click("Settings", "CycleArena");
        Click("Settings", "CycleNeon");
        // An argument of 1 steps forward from Explodo to Manwell, whose model sprite is
        // Character2.
        Click("Settings", "CycleCharacter", "1");
        Click("Settings", "ChangeMusicVolume", "-1");
        Click("Settings", "ChangeSFXVolume", "-1");

        Assert.Equal(new[] { "Reduced", "Arbitrary Middle Ground", "Empty", "9", "9", "Please" },
            new[] { "ShakeText", "DecalText", "ArenaText", "MusicText", "SFXText", "NeonText" }.Select(Shown));
        Assert.Equal("Manwell", PlayerPrefs.GetString("Character"));
        Assert.Equal("Character2", Named("CharacterModel").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(9, PlayerPrefs.GetInt("SFXVolume"));
        var mixer = Field<AudioMixer>(Named("Settings").GetComponent<MenuPlayerPrefs>(), "m_AudioMixer");
        Assert.True(mixer.GetFloat("MusicVolume", out float db));
        // Music volume 9 becomes -8 dB on the mixer, compared to three decimals.
        Assert.Equal(-8f, db, 3);
        // The four cycles each play Cycle, the forward character step plays Up, and each volume
        // decrease plays Down.
        Assert.Equal(new[] { "Cycle", "Cycle", "Cycle", "Cycle", "Up", "Down", "Down" },
            Sounds("Settings").played.Select(c => c.name));

        // The arena's mixer carries the same value, so the saved volume is applied when a level
        // loads.
        Load("HedgeMaze0");
        Field<AudioMixer>(PublicVars.instance.Music, "m_Music").GetFloat("MusicVolume", out float arenaDb);
        Assert.Equal(db, arenaDb);
    }

    [Fact]
    public void EachSettingCyclesThroughItsValuesAndVolumeStaysWithinOffAndMax()
    {
        Load("Menu");
        var settings = Named("Settings").GetComponent<MenuPlayerPrefs>();
        // Select is lazy, so the cycles run only when ToArray enumerates them, once per element
        // and in order; shake wraps to Full after four steps.
        var shakes = Enumerable.Range(0, 4).Select(i => { settings.CycleShakeIntensity(); return PlayerPrefs.GetString("ShakeIntensity"); });
        Assert.Equal(new[] { "Reduced", "Minimal", "Oatmeal!?", "Full" }, shakes.ToArray());
        var decals = Enumerable.Range(0, 3).Select(i => { settings.CycleDecalAmount(); return PlayerPrefs.GetString("DecalAmount"); });
        Assert.Equal(new[] { "Arbitrary Middle Ground", "Maximum Performance", "Maximum Decals" }, decals.ToArray());
        // Stepping back from Explodo passes through all four characters and wraps round to it.
        var characters = Enumerable.Range(0, 4).Select(i => { settings.CycleCharacter(-1); return PlayerPrefs.GetString("Character"); });
        Assert.Equal(new[] { "Brutine", "Penny", "Manwell", "Explodo" }, characters.ToArray());
        settings.CycleNeon();
        settings.CycleNeon();
        Assert.Equal("Nope", PlayerPrefs.GetString("Neon"));

        // Twelve steps down from 10 stop at 0, shown as "Off", and one step up gives "1".
        for (int i = 0; i < 12; i++) settings.ChangeMusicVolume(-1);
        Assert.Equal(0, PlayerPrefs.GetInt("MusicVolume"));
        Assert.Equal("Off", Field<Text>(settings, "m_MusicText").text);
        settings.ChangeMusicVolume(1);
        Assert.Equal("1", Field<Text>(settings, "m_MusicText").text);
    }

    [Fact]
    public void SongTogglesShowAndSaveEachSongAndTheMusicNeverChoosesOneThatIsOff()
    {
        Load("Menu");
        Click("OptionsButton", "OnClick");
        Assert.Equal("Artist A - Song A", Shown("SongAToggleLabel"));
        Assert.Equal("On", Shown("SongAToggleButton"));

        Click("SongAToggle", "ToggleSong");
        // Turning a song off saves 0 under its name, greys its label to 0.4 and plays the Off
        // clip.
        Assert.Equal("Off", Shown("SongAToggleButton"));
        Assert.Equal(0, PlayerPrefs.GetInt("Song A"));
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f), Named("SongAToggleLabel").GetComponent<Text>().color);
        Assert.Equal("Off", Sounds("SongAToggle").played.Last().name);

        // Six different seeds all give Song B, so the switched-off song is never chosen rather
        // than merely unlikely.
        for (int seed = 0; seed < 6; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Load("HedgeMaze0");
            Assert.Equal("Song B", Shown("Song"));
        }

        // every song off: the level starts without music
        Load("Menu");
        Click("OptionsButton", "OnClick");
        Click("SongBToggle", "ToggleSong");
        Load("HedgeMaze0");
        Assert.False(PublicVars.instance.Music.enabled);
        Assert.Empty(PublicVars.instance.Music.GetComponent<AudioSource>().played);
    }

    [Fact]
    public void PanelsSwapTheCameraEasesToItsTargetAndHoverSoundsAreSpaced()
    {
        Load("Menu");
        Click("OptionsButton", "OnClick");
        Assert.Null(Named("MainPanel"));
        Assert.NotNull(Named("OptionsPanel"));

        // One frame after the move the camera is partway along, with x between 0.1 and 19.9; after
        // 2.5 s it sits exactly at (20,0,-10).
        Click("MainCamera", "MoveToPosition", "OptionsView");
        Assert.Equal("Whoosh", Sounds("MainCamera").played.Single().name);
        float x = Named("MainCamera").transform.position.x;
        Assert.InRange(x, 0.1f, 19.9f);
        Engine.Run(2.5f);
        Assert.True(Named("MainCamera").transform.position == new Vector3(20f, 0f, -10f));

        Click("BackButton", "OnClick");
        var hover = Named("PlayButton").GetComponent<MenuHoverSound>();
        // The second immediate call plays nothing, and the call 0.2 s later plays again, giving
        // two sounds.
        hover.PlayHoverSound();
        hover.PlayHoverSound();
        Engine.Run(0.2f);
        hover.PlayHoverSound();
        Assert.Equal(2, Sounds("PlayButton").played.Count);
    }

    [Fact]
    public void QuitAndLinkReachTheApplicationAndTheMenuPutsTimeBackToNormal()
    {
        // Time scale is set to 0 before the load, so the menu must put it back to 1.
        Time.timeScale = 0f;
        Load("Menu");
        Assert.Equal(1f, Time.timeScale);
        Click("QuitButton", "OnQuitClicked");
        Click("LinkButton", "OpenLink");
        Assert.True(Application.quitRequested);
        Assert.Equal("https://example.com/game", Application.openedURL);
    }

    [Fact]
    public void PlayLoadsWithItsBarAndEndlessLoadsDirectly()
    {
        Load("Menu");
        var play = Named("PlayButton").GetComponent<MenuLoadScene>();
        // The bar reads 0 first and shows an in-between fill before the cutscene scene becomes
        // active within 0.2 s.
        play.LoadLevel();
        Assert.NotNull(Named("LoadingBar"));
        var bar = Named("LoadingFill").GetComponent<Image>();
        var fills = new List<float>();
        Assert.True(RunUntil(() => { if (bar) fills.Add(bar.fillAmount); return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HedgeMaze0CS"; }, 0.2f));
        Assert.Equal(0f, fills[0]);
        Assert.Contains(fills, f => f > 0f && f < 1f);

        Load("Menu");
        // Endless loads in the same frame as the click, with no bar.
        Click("EndlessButton", "LoadLevel");
        Assert.Equal("Endless", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FirstStartMakesAnAccountAndALaterStartLogsIntoItKeepingTheSettings()
    {
        Load("Menu");
        Engine.RunFrame();
        string customId = PlayerPrefs.GetString("CustomID");
        // First start creates a 16-digit custom ID, stores the PlayFab ID and logs in.
        Assert.Matches("^[0-9]{16}$", customId);
        Assert.NotEqual("", PlayerPrefs.GetString("PlayFabID"));
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Named("Settings").GetComponent<MenuPlayerPrefs>().CycleNeon();

        // After credentials are forgotten, the next start logs in with the stored custom ID
        // instead of creating a new one, and the Neon change made before survives.
        PlayFabClientAPI.ForgetAllCredentials();
        Load("Menu");
        Engine.RunFrame();
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Assert.Equal(customId, PlayerPrefs.GetString("CustomID"));
        Assert.Equal("Please", PlayerPrefs.GetString("Neon"));
    }

    [Fact]
    public void AFailedCreationRetriesWithANewID()
    {
        PlayFabClientAPI.Reachable = false;
        Load("Menu");
        // While unreachable, the first candidate ID is kept unsaved; once reachable, creation
        // retries with a different 16-digit ID and only then stores it.
        string first = Field<string>(Named("Login").GetComponent<PlayFabLogin>(), "m_CandidateID");
        Engine.Run(0.1f);
        Assert.False(PlayerPrefs.HasKey("CustomID"));
        PlayFabClientAPI.Reachable = true;
        Engine.Run(0.1f);
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Assert.Matches("^[0-9]{16}$", PlayerPrefs.GetString("CustomID"));
        Assert.NotEqual(first, PlayerPrefs.GetString("CustomID"));
    }
}
