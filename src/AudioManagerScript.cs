/*
 * Singleton facade that callers use to reach the ItselfAudio component on the object tagged
 * "audio". Each method forwards to the matching ItselfAudio method. Short effects are also gated
 * on Exchange.effectSound being 1, while background music, canvas music, loading, stopping,
 * in-game and scene methods pass through regardless of that setting. When isDebug is true, the
 * lookup is skipped and every call except stopHaha does nothing.
 */
using UnityEngine;

public class AudioManagerScript {
    /// <summary>
    /// Built by the static field initializer, so an object tagged "audio" with an ItselfAudio
    /// component must exist by the first use of this class; otherwise GetComponent is called on
    /// null and the type initializer fails.
    /// </summary>
    private static AudioManagerScript am = new AudioManagerScript();
    public ItselfAudio mainAudioScript;
    /// <summary>
    /// Fixed at false here, so every guard below passes and the constructor performs the lookup.
    /// </summary>
    bool isDebug = false;

	// Use this for initialization
	private AudioManagerScript () {
        if (!isDebug) {
            // The found component sits on an object kept by DontDestroyOnLoad in
            // ItselfAudio.Awake, so this cached reference stays valid across scene changes.
            mainAudioScript = GameObject.FindGameObjectWithTag("audio").GetComponent<ItselfAudio>();
        }
    }

    public static AudioManagerScript getInstance() {
        return am;
    }

    public void playCamera() {
        // Effect sounds play only when Exchange.effectSound is exactly 1; any other value, e.g. 0,
        // silences them without an error.
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playCamera();
        }
    }

    public void playWin() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playWin();
        }
    }

    public void playTiny() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playTiny();
        }
    }

    public void playFind() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playFind();
        }
    }

    /// <summary>
    /// Background music ignores effectSound, and this class never checks Exchange.bgSound, so any
    /// on/off rule for it lies with the caller.
    /// </summary>
    public void playBG(bool isPlay) {
        if (!isDebug) {
            mainAudioScript.playBG(isPlay);
        }
    }

    public void playCanvas(int i) {
        if (!isDebug) {
            mainAudioScript.playCanvas(i);
        }
    }

    public void stopCanvas() {
        if (!isDebug) {
            mainAudioScript.stopCanvas();
        }
    }

    public void playButton() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playButton();
        }
    }

    public void playScaleTo() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playScaleTo();
        }
    }

    public void playPenSmile() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playPenSmile();
        }
    }

    public void playPaint(bool isPlay) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playPaint(isPlay);
        }
    }

    public void playRoleSmile(int i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playRoleSmile(i);
        }
    }

    public void playSelectColorPen() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playSelectColorPen();
        }
    }

    /// <summary>
    /// ItselfAudio ignores this call while an effect with the same number is still registered as
    /// playing.
    /// </summary>
    public void playEffectCommon(int i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playEffectCommon(i);
        }
    }

    /// <summary>
    /// t is the time after which the source is destroyed, so it can cut the clip short; e.g. t =
    /// 0.5 on a 2 s clip stops it after 0.5 s.
    /// </summary>
    public void playEffectCommonTime(int i, float t) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playEffectCommonTime(i, t);
        }
    }

    public void playCanvasButton(string i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playCanvasButton(i);
        }
    }

    /// <summary>
    /// Stopping is not gated on effectSound, so a sound started before effects were turned off can
    /// still be cut.
    /// </summary>
    public void stopEffectCommon(int i) {
        if (!isDebug) {
            mainAudioScript.stopEffectCommon(i);
        }
    }

    /// <summary>
    /// Called once the decoded common-sound bundle has loaded; effect and canvas button sounds that
    /// read those slots need it to have run first.
    /// </summary>
    public void setEffectCommon(AssetBundle bundle) {
        if (!isDebug) {
            mainAudioScript.setEffectCommon(bundle);
        }
    }

    /// <summary>
    /// Replaces the named clips that the in-game canvas methods look up.
    /// </summary>
    public void setEffectCanvas(Object[] obs) {
        if (!isDebug) {
            mainAudioScript.setEffectCanvas(obs);
        }
    }

    public void playEffectCommonInGaming(int i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playEffectCommonInGaming(i);
        }
    }

    public void playEffectCanvasInGaming(string i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playEffectCanvasInGaming(i);
        }
    }

    public void playCanvasWinInGaming(int i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playCanvasWinInGaming(i);
        }
    }

    /// <summary>
    /// Not gated, so the loop can be ended while effects are muted; the loop's own clips are played
    /// by ItselfAudio with no effectSound check.
    /// </summary>
    public void playInGaming(bool isStart) {
        if (!isDebug) {
            mainAudioScript.playInGaming(isStart);
        }
    }

    public void stopHaha() {
        mainAudioScript.stopHaha();
    }

    /// <summary>
    /// With isStopOther true, every registered common effect is stopped before effect i starts.
    /// </summary>
    public void playEffect(int i, bool isStopOther) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playEffect(i, isStopOther);
        }
    }

    /// <summary>
    /// Alias of playButton, so the same effectSound rule applies.
    /// </summary>
    public void onButton() {
        playButton();
    }

    public void playGu(int i) {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playGu(i);
        }
    }

    public void playCheer() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playCheer();
        }
    }

    public void playPao() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playPao();
        }
    }

    public void playTree() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playTree();
        }
    }

    public void playShame() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playShame();
        }
    }

    public void playSmile() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playSmile();
        }
    }

    public void playYinfu() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playYinfu();
        }
    }

    public void playFall() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playFall();
        }
    }

    public void playCaocong() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playCaocong();
        }
    }

    public void playBee() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playBee();
        }
    }

    public void playButterFly() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playButterFly();
        }
    }

    public void playFish() {
        if (!isDebug && Exchange.effectSound == 1) {
            mainAudioScript.playFish();
        }
    }

    /// <summary>
    /// Scene voices are not gated here because ItselfAudio.playScene checks effectSound itself and
    /// must still schedule the scene change when muted.
    /// </summary>
    public void playScenePiano() {
        if (!isDebug) {
            mainAudioScript.playScenePiano();
        }
    }

    public void playSceneMuqin() {
        if (!isDebug) {
            mainAudioScript.playSceneMuqin();
        }
    }

    public void playSceneGu() {
        if (!isDebug) {
            mainAudioScript.playSceneGu();
        }
    }
}
