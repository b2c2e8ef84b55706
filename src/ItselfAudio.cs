/*
 * Persistent audio player behind AudioManagerScript. Each short effect gets a fresh AudioSource on
 * this object plus a coroutine that destroys it after the clip's length. Numbered common effects
 * are also tracked in effectCommonDIC, so a number cannot overlap itself and can be stopped early.
 * In-game voices share GamingSource and use DOTween scale tweens on this transform's Z as timers,
 * chaining playHaha and hahaLoop into a cycle that DOKill ends. Scene voices notify Exchange.home
 * after a delay equal to the clip length.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class ItselfAudio : MonoBehaviour {
    public AudioSource m_AudioBG;                //背景音乐  
    public AudioSource m_AudioPaint;             //画画音效,

    public AudioClip cameraC;
    public AudioClip win;
    public AudioClip buttonPress;
    public AudioClip scaleTo;
    public AudioClip penSmile1;
    public AudioClip penSmile2;
    public AudioClip penSmile3;
    public AudioClip role1Smile;
    public AudioClip role2Smile;
    public AudioClip pen1;
    public AudioClip pen2;
    public AudioClip pen3;
    public AudioClip tiny;
    public AudioClip find;
    public AudioClip[] haha;
    public AudioClip[] canvasButton;
    public AudioClip[] effects;
    public AudioClip[] bg;
    //effect0 space page1
    //effect1 space page2
    //effect2 back
    //effect3 normal
    //effect4 eraser

    private Dictionary<string, AudioClip> effectDictionary = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Created on first use by playCanvas and reused, so canvas music never stacks; stopCanvas
    /// depends on playCanvas having run first.
    /// </summary>
    private AudioSource bgCanvas;

    /// <summary>
    /// Maps a common-effect number to its live source; while an entry exists, that number cannot be
    /// started again.
    /// </summary>
    private Dictionary<int, AudioSource> effectCommonDIC = new Dictionary<int, AudioSource>();
    private Dictionary<string, AudioSource> effectCanvasDIC = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Single source for in-game voices, so starting one stops the one before.
    /// </summary>
    public AudioSource GamingSource;
        
    // Use this for initialization
    void Start () {
        
    }

    void Update() {
    }

    //初始化的时候执行，保证目标在切换场景时不被销毁
    void Awake() {
        // Keeps this object, its added sources and its running coroutines across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Waits the clip length from the start call; sources started with PlayDelayed use
    /// waitToDestroyAdd so the delay is added.
    /// </summary>
    IEnumerator waitToDestroy(AudioSource au) {
        yield return new WaitForSeconds(au.clip.length);
        Destroy(au);
    }

    IEnumerator waitToDestroyAdd(AudioSource au, float t) {
        yield return new WaitForSeconds(au.clip.length + t);
        Destroy(au);
    }

    /// <summary>
    /// The wait is fixed when the coroutine starts, so by the end stopEffectCommon may already have
    /// destroyed au and key i may hold a newer source; the ContainsValue check removes the entry
    /// only while it still holds this source.
    /// </summary>
    IEnumerator waitToDestroyEffectCommon(AudioSource au, int i) {
        yield return new WaitForSeconds(au.clip.length);
        if (effectCommonDIC.ContainsValue(au)) {
            effectCommonDIC.Remove(i);
        }
        Destroy(au);
    }

    /// <summary>
    /// Same as waitToDestroyEffectCommon, but it ends after t seconds instead of after the clip
    /// length.
    /// </summary>
    IEnumerator waitToDestroyEffectCommonTime(AudioSource au, int i, float t) {
        yield return new WaitForSeconds(t);
        if (effectCommonDIC.ContainsValue(au)) {
            effectCommonDIC.Remove(i);
        }
        Destroy(au);
    }

    IEnumerator waitToDestroyEffectCanvas(AudioSource au, string str) {
        yield return new WaitForSeconds(au.clip.length);
        if (effectCanvasDIC.ContainsValue(au)) {
            effectCanvasDIC.Remove(str);
        }
        Destroy(au);
    }

    public void playTiny() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        // 0 sends none of this source's signal to reverb zones.
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = tiny;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    public void playFind() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = find;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    public void playCamera() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = cameraC;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    public void playWin() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = win;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    public void playButton() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = buttonPress;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    public void playScaleTo() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = scaleTo;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    public void playPenSmile() {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        // The integer Random.Range excludes its upper bound, so i is 1, 2 or 3, each equally
        // likely.
        int i = Random.Range(1, 4);
        if (i == 1) {
            PlayerAudio.clip = penSmile1;
        }
        if (i == 2) {
            PlayerAudio.clip = penSmile2;
        }
        if (i == 3) {
            PlayerAudio.clip = penSmile3;
        }
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    /// <summary>
    /// Plays only when not already playing, so repeated calls do not restart the music.
    /// </summary>
    public void playBG(bool isPlay) {
        if (isPlay) {
            if (!m_AudioBG.isPlaying) {
                m_AudioBG.Play();
            }
        }
        else {
            m_AudioBG.Stop();
        }
    }

    public void playCanvas(int i) {
        if (bgCanvas == null) {
            bgCanvas = gameObject.AddComponent<AudioSource>();
        }
        bgCanvas.loop = true;
        i = 3;
        bgCanvas.clip = bg[i - 1];
        bgCanvas.volume = 0.45f;
        bgCanvas.Play();
    }

    public void stopCanvas() {
        bgCanvas.Stop();
    }

    /// <summary>
    /// Turning off only clears loop, so the current pass of the paint sound finishes rather than
    /// stopping at once.
    /// </summary>
    public void playPaint(bool isPlay) {
        if (isPlay) {
            m_AudioPaint.loop = true;
            m_AudioPaint.Play();
        }
        else {
            m_AudioPaint.loop = false;
        }
    }

    /// <summary>
    /// Any value other than 1 picks role2Smile.
    /// </summary>
    public void playRoleSmile(int i) {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        if (i == 1) {
            PlayerAudio.clip = role1Smile;
        }
        else {
            PlayerAudio.clip = role2Smile;
        }
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }
    
    /// <summary>
    /// Plays pen1, pen2 and pen3 with the delays 0, 0.25 and 0.15 s shuffled among them; each pick
    /// removes its delay from the list, so the third source gets the one left. E.g. picks of index
    /// 1 then 1 give pen1 0.25, pen2 0.15 and pen3 0.
    /// </summary>
    public void playSelectColorPen() {
        List<float> l = new List<float>() { 0, 0.25f, 0.15f};
        int index = 0;
        float randomFloat = 0f;
        // The integer upper bound is exclusive, so this picks from 0 to 2, and the next pick from
        // 0 to 1 for the two delays left.
        index = Random.Range(0, 3);
        randomFloat = l[index];
        l.RemoveAt(index);
        AudioSource PlayerAudio1 = gameObject.AddComponent<AudioSource>();
        PlayerAudio1.reverbZoneMix = 0;
        PlayerAudio1.clip = pen1;
        PlayerAudio1.PlayDelayed(randomFloat);
        StartCoroutine(waitToDestroyAdd(PlayerAudio1, randomFloat));

        index = Random.Range(0, 2);
        randomFloat = l[index];
        l.RemoveAt(index);
        AudioSource PlayerAudio2 = gameObject.AddComponent<AudioSource>();
        PlayerAudio2.reverbZoneMix = 0;
        PlayerAudio2.clip = pen2;
        PlayerAudio2.PlayDelayed(randomFloat);
        StartCoroutine(waitToDestroyAdd(PlayerAudio2, randomFloat));

        index = 0;
        randomFloat = l[index];
        l.RemoveAt(index);
        AudioSource PlayerAudio3 = gameObject.AddComponent<AudioSource>();
        PlayerAudio3.reverbZoneMix = 0;
        PlayerAudio3.clip = pen3;
        PlayerAudio3.PlayDelayed(randomFloat);
        StartCoroutine(waitToDestroyAdd(PlayerAudio3, randomFloat));
        l.Clear(); l = null;
    }

    /// <summary>
    /// i is 1-based into effects, so 1 plays effects[0]; the early return means a number already
    /// playing is neither restarted nor doubled.
    /// </summary>
    public void playEffectCommon(int i) {
        if (effectCommonDIC.ContainsKey(i)) {
            return;
        }
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        effectCommonDIC.Add(i, PlayerAudio);
        PlayerAudio.clip = effects[i - 1];
        PlayerAudio.Play();
        StartCoroutine(waitToDestroyEffectCommon(PlayerAudio, i));
    }

    public void playEffectCommonTime(int i, float t) {
        if (effectCommonDIC.ContainsKey(i)) {
            return;
        }
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        effectCommonDIC.Add(i, PlayerAudio);
        PlayerAudio.clip = effects[i - 1];
        PlayerAudio.Play();
        StartCoroutine(waitToDestroyEffectCommonTime(PlayerAudio, i, t));
    }

    /// <summary>
    /// i is a 1-based number held in text; values above canvasButton.Length are ignored, e.g. "13"
    /// with 12 clips, and a non-numeric string makes int.Parse throw.
    /// </summary>
    public void playCanvasButton(string i) {
        if (int.Parse(i) > canvasButton.Length) {
            return;
        }
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = canvasButton[int.Parse(i) - 1];
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    /// <summary>
    /// Destroying the source stops it at once; its pending coroutine later finds it gone from the
    /// dictionary and leaves the key alone.
    /// </summary>
    public void stopEffectCommon(int i) {
        if (effectCommonDIC.ContainsKey(i)) {
            Destroy(effectCommonDIC[i]);
            effectCommonDIC.Remove(i);
        }
    }

    /// <summary>
    /// Fills slots in the existing arrays, so effects needs at least 5 entries, canvasButton 12 and
    /// haha 6 from the Inspector; a name the bundle lacks leaves null in its slot.
    /// </summary>
    public void setEffectCommon(AssetBundle bundle) {
        effects[0] = bundle.LoadAsset("1") as AudioClip;
        effects[1] = bundle.LoadAsset("2") as AudioClip;
        effects[2] = bundle.LoadAsset("back") as AudioClip;
        effects[3] = bundle.LoadAsset("normal") as AudioClip;
        effects[4] = bundle.LoadAsset("eraser") as AudioClip;
        for (int i = 1; i <= 12; i++) {
            canvasButton[i - 1] = bundle.LoadAsset("canvas" + i ) as AudioClip;
        }
        for (int i = 1; i <= 6; i++) {
            haha[i - 1] = bundle.LoadAsset("haha" + i) as AudioClip;
        }
    }

    /// <summary>
    /// Rebuilds the name-to-clip map keyed by each object's name, and null leaves it empty; a
    /// duplicate name makes Dictionary.Add throw.
    /// </summary>
    public void setEffectCanvas(Object[] obs) {
        effectDictionary.Clear();
        if (obs != null) {
            for (int i = 1; i <= obs.Length; i++) {
                AudioClip ac = obs[i - 1] as AudioClip;
                effectDictionary.Add(obs[i - 1].name, ac);
            }
        }
    }

    public void playEffectCommonInGaming(int i) {
        // Kills pending tweens first, so a completion callback left by an earlier voice cannot
        // start playHaha early.
        transform.DOKill();
        if (GamingSource.isPlaying) {
            GamingSource.Stop();
        }
        GamingSource.clip = effects[i - 1];
        GamingSource.Play();
        // The Z scale tween only serves as a timer that lasts as long as the clip, after which the
        // idle voices resume.
        transform.DOScaleZ(1f, GamingSource.clip.length).OnComplete(delegate () {
            playHaha();
        });
    }

    public void playEffectCanvasInGaming(string str) {
        transform.DOKill();
        if (GamingSource.isPlaying) {
            GamingSource.Stop();
        }
        // With no canvas clips loaded, nothing plays and the idle voices resume after 1 s;
        // otherwise str must be a loaded name, or the lookup throws KeyNotFoundException.
        if (effectDictionary.Count > 0) {
            GamingSource.clip = effectDictionary[str];
            GamingSource.Play();
            transform.DOScaleZ(1f, GamingSource.clip.length).OnComplete(delegate () {
                playHaha();
            });
        }
        else {
            transform.DOScaleZ(1f, 1f).OnComplete(delegate () {
                playHaha();
            });
        }
    }

    public void playCanvasWinInGaming(int i) {
        transform.DOKill();
        if (GamingSource.isPlaying) {
            GamingSource.Stop();
        }
        // Expects a clip named "win" followed by the number in the set given to setEffectCanvas,
        // e.g. i = 2 reads "win2".
        GamingSource.clip = effectDictionary["win" + i.ToString()];
        GamingSource.Play();
        transform.DOScaleZ(1f, GamingSource.clip.length).OnComplete(delegate () {
            playHaha();
        });
    }

    /// <summary>
    /// If GamingSource is idle, plays one of the six haha clips at random and returns to playHaha
    /// when it ends; if something is playing, it waits another cycle instead.
    /// </summary>
    public void hahaLoop() {
        if (!GamingSource.isPlaying) {
            GamingSource.clip = haha[Random.Range(0, 6)];
            GamingSource.loop = false;
            GamingSource.Play();
            transform.DOScaleZ(1f, GamingSource.clip.length).OnComplete(delegate () {
                playHaha();
            });
        }
        else {
            playHaha();
        }
    }

    /// <summary>
    /// Each cycle waits 8 s, then calls hahaLoop, which schedules the next cycle, so the loop runs
    /// until DOKill, stopHaha or playInGaming(false).
    /// </summary>
    public void playHaha() {
        transform.DOKill();
        transform.DOScaleZ(1f, 8f).OnStepComplete(delegate () {
            hahaLoop();
        });
    }

    /// <summary>
    /// false kills the voice tweens and clears the clip, which ends the loop.
    /// </summary>
    public void playInGaming(bool isStart) {
        if (isStart) {
            playHaha();
        }
        else {
            transform.DOKill();
            GamingSource.Stop();
            GamingSource.clip = null;
        }
    }

    public void stopHaha() {
        transform.DOKill();
        GamingSource.Stop();
    }

    public AudioClip[] gu;
    public AudioClip cheer;
    public AudioClip pao;
    public AudioClip tree;
    public AudioClip shame;
    public AudioClip smile;
    public AudioClip yinfu;
    public AudioClip fall;
    public AudioClip caocong;
    public AudioClip bee;
    public AudioClip butterFly;
    public AudioClip fish;
    public AudioClip scenePiano;
    public AudioClip sceneMuqin;
    public AudioClip sceneGu;

    /// <summary>
    /// Shared one-shot path for the clip fields below: a fresh source, destroyed after the clip's
    /// length.
    /// </summary>
    void playOnce(AudioClip ac) {
        AudioSource PlayerAudio = gameObject.AddComponent<AudioSource>();
        PlayerAudio.reverbZoneMix = 0;
        PlayerAudio.clip = ac;
        PlayerAudio.Play();
        StartCoroutine(waitToDestroy(PlayerAudio));
    }

    /// <summary>
    /// The keys are copied to a new list because stopEffectCommon removes entries during the loop.
    /// </summary>
    public void playEffect(int i, bool isStopOther) {
        if (isStopOther) {
            foreach (int k in new List<int>(effectCommonDIC.Keys)) {
                stopEffectCommon(k);
            }
        }
        playEffectCommon(i);
    }

    /// <summary>
    /// i is 1-based, so playGu(1) plays gu[0].
    /// </summary>
    public void playGu(int i) {
        playOnce(gu[i - 1]);
    }

    public void playCheer() { playOnce(cheer); }
    public void playPao() { playOnce(pao); }
    public void playTree() { playOnce(tree); }
    public void playShame() { playOnce(shame); }
    public void playSmile() { playOnce(smile); }
    public void playYinfu() { playOnce(yinfu); }
    public void playFall() { playOnce(fall); }
    public void playCaocong() { playOnce(caocong); }
    public void playBee() { playOnce(bee); }
    public void playButterFly() { playOnce(butterFly); }
    public void playFish() { playOnce(fish); }

    public void playScenePiano() { playScene(scenePiano); }
    public void playSceneMuqin() { playScene(sceneMuqin); }
    public void playSceneGu() { playScene(sceneGu); }

    //场景语音播完后进入Exchange.SceneName; 关闭音效时不出声，但照样等语音的时长
    void playScene(AudioClip ac) {
        if (Exchange.effectSound == 1) {
            playOnce(ac);
        }
        // goScene is called by its name through Invoke, so renaming it stops the scene change;
        // ac's length is read even when muted, so the clip must be assigned.
        Invoke("goScene", ac.length);
    }

    /// <summary>
    /// Releases all LockScreen locks, then notifies the stored home object if one is set; when
    /// Exchange.home is null, only the unlock happens.
    /// </summary>
    void goScene() {
        LockScreen.getInstance().unlockAll();
        if (Exchange.home != null) {
            Exchange.home.SendMessage("onGoScene");
        }
    }
}
