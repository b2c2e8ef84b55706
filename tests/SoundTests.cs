/*
 * Boots the game, advances the frame loop for set numbers of seconds, and checks sound behaviour
 * through two views: the clip names and lengths on the AudioSources of the object tagged "audio",
 * and the lines the engine logs for each play. Each test starts from a fresh data folder, so runs
 * do not share saved state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests {
    /// <summary>
    /// The lookup is repeated on every access, so it finds whichever audio object exists at that
    /// moment.
    /// </summary>
    static ItselfAudio Audio { get { return GameObject.FindGameObjectWithTag("audio").GetComponent<ItselfAudio>(); } }
    /// <summary>
    /// Returns true if any source on the audio object is playing a clip with this exact name.
    /// </summary>
    static bool Playing(string clip) { return Audio.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name == clip); }

    [Theory]
    [InlineData(SystemLanguage.ChineseSimplified, 3.0f)]
    [InlineData(SystemLanguage.English, 2.5f)]
    public void BootLoadsTheCommonSoundsOfTheLanguageBeforeHome(SystemLanguage language, float effect2Length) {
        TestScene.Boot(language);
        Assert.Equal(1, TestScene.Count("scene loaded home"));
        // The length is compared to two decimal places, and it differs by language (3.0 against
        // 2.5), which shows the effects are loaded for the chosen language.
        Assert.Equal(effect2Length, Audio.effects[1].length, 2);
        Assert.Equal(new[] { "1", "2", "back", "normal", "eraser" }, Audio.effects.Take(5).Select(c => c.name));
        // Index 11 holds "canvas12", so a name's number is its index plus one.
        Assert.Equal("canvas12", Audio.canvasButton[11].name);
        Assert.Equal("haha6", Audio.haha[5].name);
    }

    [Fact]
    public void HomePlaysEffectOneForFiveSeconds() {
        TestScene.Boot();
        Assert.True(Playing("1"));
        TestScene.Run(5f);
        Assert.False(Playing("1"));
    }

    [Fact]
    public void LaughLoopPlaysWhileNothingElseDoesAndGoesBackAfterInGameSounds() {
        TestScene.Boot();
        AudioManagerScript am = AudioManagerScript.getInstance();
        TestScene.ClearLog();
        am.playInGaming(true);
        // More than eight seconds with nothing else playing is enough for the laugh loop to start.
        TestScene.Run(8.2f);
        Assert.True(TestScene.Logged("play haha"));
        am.playEffectCommonInGaming(3);
        Assert.Equal("back", Audio.GamingSource.clip.name);
        TestScene.ClearLog();
        TestScene.Run(9.2f);
        Assert.True(TestScene.Logged("play haha"));
        am.stopHaha();
        TestScene.ClearLog();
        TestScene.Run(10f);
        Assert.False(TestScene.Logged("play haha"));
        am.playInGaming(true);
        // A false call straight after a true one keeps the laugh loop from starting again.
        am.playInGaming(false);
        TestScene.Run(10f);
        Assert.False(TestScene.Logged("play haha"));
    }

    [Fact]
    public void CanvasButtonsAndCommonEffectsIgnoreWhatTheyCannotPlay() {
        TestScene.Boot();
        AudioManagerScript am = AudioManagerScript.getInstance();
        TestScene.ClearLog();
        am.playCanvasButton("12");
        am.playCanvasButton("13");
        // Only one of the two calls plays a sound, so the call with "13" is ignored.
        Assert.Equal(1, TestScene.Count("play canvas"));
        am.playEffectCommon(3);
        am.playEffectCommon(3);
        // A second call to the same effect straight away does not replay it.
        Assert.Equal(1, TestScene.Count("play back"));
        // Once 1.1 seconds have passed, the same effect plays again.
        TestScene.Run(1.1f);
        am.playEffectCommon(3);
        Assert.Equal(2, TestScene.Count("play back"));
    }
}
