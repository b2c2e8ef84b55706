/*
 * Boots the app from a persistent object. Start copies the SDK flag into PanelExit and
 * UnityControl, stores the tag of go in Exchange.all2ToB, and then starts loading a common sound
 * file chosen by language. That file is fetched with WWW, XOR-decoded with Exchange.all2ToB as a
 * repeating key, opened as an AssetBundle and handed to the audio singleton. Only then is
 * ADControl told the game is ready; when its callback reports CLOSE or FAILED, the screen turns
 * landscape and the home scene loads after a short tween. The UTA methods forward requests to
 * UnityControl and ADControl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AndroidUnityInteraction : MonoBehaviour {
    /// <summary>
    /// When set in the Inspector, Start wipes every PlayerPrefs value before anything else runs.
    /// </summary>
    public bool isDeleteData = false;
    public GameObject go;
    public bool isSDK;
    private GameObject callBackGO;
    private int loadIsDone = 0;

    // Use this for initialization
    void Start () {
        if (isDeleteData) {
            //保存的数据请勿在调试时使用以下重置方法。
            PlayerPrefs.DeleteAll();
        }
        PanelExit.isSDK = isSDK;
        UnityControl.isSDK = isSDK;
        // The tag stored here becomes the XOR key that Decryption reads, so it must be set before
        // loadSoundCommon starts; a tag other than the one the file was encoded with yields bytes
        // that are not a valid bundle.
        Exchange.all2ToB = go.tag;
        Application.targetFrameRate = 60;
        // Keeps this object alive across scene loads, so the coroutines and the ad callback can
        // still run after the home scene loads.
        DontDestroyOnLoad(this);
        loadSoundCommon();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void UTAshowTableScreen(object e) {
        UnityControl.SendShowTableScreen(e.ToString());
    }

    public void UTAshowIconList() {
        ADControl.getInstance().ShowIconAD();
    }

    public void UTAshowExitAD(string name) {
        UnityControl.SendShowExitAD();
    }

    public void loadSoundCommon() {
        string str = string.Empty;
        if (Application.systemLanguage.Equals(SystemLanguage.Chinese) ||
            Application.systemLanguage.Equals(SystemLanguage.ChineseSimplified) ||
            Application.systemLanguage.Equals(SystemLanguage.ChineseTraditional)) {
            if (Application.platform == RuntimePlatform.Android)
                str = Application.streamingAssetsPath + "/sytatraFiles/soundCommonB.sytatra";
            else
                str = "file://" + Application.streamingAssetsPath + "/sytatraFiles/soundCommonB.sytatra";
        }
        else {
            if (Application.platform == RuntimePlatform.Android)
                str = Application.streamingAssetsPath + "/sytatraFiles/soundCommonENB.sytatra";
            else
                str = "file://" + Application.streamingAssetsPath + "/sytatraFiles/soundCommonENB.sytatra";
        }

        StartCoroutine(LoadSoundBytes(str));
    }

    IEnumerator LoadSoundBytes(string path) {
        WWW bundle = new WWW(path);
        while (!bundle.isDone) {
            yield return bundle;
        }
        byte[] data = bundle.bytes;
        bundle.Dispose();

        // Decodes a copy, so the downloaded array can be dropped right after.
        byte[] decryptedData = Decryption(data);
        data = null;

        StartCoroutine(LoadSoundAsset(decryptedData));
    }

    IEnumerator LoadSoundAsset(byte[] decryptedData) {
        AssetBundle bundle = AssetBundle.LoadFromMemory(decryptedData);
        AudioManagerScript.getInstance().setEffectCommon(bundle);
        // Unload(false) releases the bundle but keeps the clips already loaded into ItselfAudio.
        bundle.Unload(false);
        Resources.UnloadUnusedAssets();
        yield return bundle;
        // Ready is signalled only once the common sounds are in place; SHOW does nothing and waits
        // for a later CLOSE or FAILED.
        ADControl.getInstance().setGameReady(delegate (ADSTATE ads) {
            switch (ads) {
                case ADSTATE.SHOW:
                    break;
                case ADSTATE.CLOSE:
                case ADSTATE.FAILED:
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                    // The 0.2 s move to local z 0 only serves as a short delay before the home
                    // scene loads.
                    transform.DOLocalMoveZ(0f, 0.2f).OnComplete(delegate () {
                        Application.LoadLevel("home");
                    });
                    break;
                default:
                    break;
            }
        });
    }

    private byte[] Decryption(byte[] data) {
        byte[] bytes = new byte[data.Length];
        for (int i = 0; i < data.Length; i++) {
            bytes[i] = data[i];
        }

        string pwd = Exchange.all2ToB;

        packXor(bytes, bytes.Length, pwd);
        return bytes;
    }

    /// <summary>
    /// XORs the first _len bytes in place with the key's characters cast to byte and starts again
    /// at the key's first character after its last one; e.g. with a 3-character key, byte index 3
    /// uses character 0 again.
    /// </summary>
    private void packXor(byte[] _data, int _len, string _pstr) {
        int num = 0;
        for (int i = 0; i < _len; i++) {
            if (num >= _pstr.Length) {
                num = 0;
            }

            _data[i] ^= (byte)_pstr[num++];
        }
    }
}
