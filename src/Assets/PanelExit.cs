using UnityEngine;

// The quit / back / rest dialog, a prefab that the screens instantiate.
// Root: PanelAnimation, PanelExit. Children:
//   "tuichu", "fanhui", "xiuxi": the picture of each type; only the one of the dialog's type is shown.
//   "buttonClose": tk2dUIItem sending "onClose" to the root (hidden for "xiuxi").
//   "buttonQuit": tk2dUIItem sending "onQuit" to the root (quit, back, or go on after the rest).
public class PanelExit : MonoBehaviour {

	public static bool isSDK;

	public delegate void panelClose(string paras, string paras2);

	private panelClose callBack;
	private string type;
	private string paras;
	private GameObject lastReceiver;

	public void initDelegate(string type, panelClose cb){
		this.type = type;
		callBack = cb;
		foreach (string t in new string[]{ "tuichu", "fanhui", "xiuxi" }) {
			transform.Find(t).gameObject.SetActive(t.Equals(type));
		}
		transform.Find("buttonClose").gameObject.SetActive(!type.Equals("xiuxi"));
	}

	void panelAnimationOver(){
		lastReceiver = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = gameObject;
	}

	void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Escape) {
			if (type.Equals("xiuxi")) {
				onQuit();
			} else {
				onClose();
			}
		}
	}

	void onClose(){
		leave("close");
	}

	void onQuit(){
		leave("quit");
	}

	void leave(string str){
		AudioManagerScript.getInstance().playButton();
		paras = str;
		gameObject.SendMessage("destroyAndCallOther");
	}

	void onDestroyOver(){
		keyMonitor.getInstance().CurrentReceiver = lastReceiver;
		LockScreen.getInstance().unlockAll();
		if (callBack != null) {
			callBack(paras, ADControl.getInstance().IsPay ? "1" : "0");
		}
	}
}
