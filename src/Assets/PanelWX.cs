using UnityEngine;

// The WX promotion panel: the menu screen's "panelWX", an inactive child of the PanelHome object, shown once its Tile has the picture.
// Root: PanelAnimation, Tile, PanelWX. Children:
//   "sprite": SpriteRenderer showing the picture (set by Tile).
//   "buttonOpen": tk2dUIItem sending "onOpen" to the root.
//   "buttonClose": tk2dUIItem sending "onClose" to the root (hidden when isForceOpen is "1").
public class PanelWX : MonoBehaviour {

	public delegate void panelClose(string paras);

	private panelClose callBack;
	private string from;
	private bool isForce;
	private string paras;
	private GameObject lastReceiver;

	public void initDelegate(panelClose cb, string from, string isForceOpen){
		callBack = cb;
		this.from = from;
		isForce = "1".Equals(isForceOpen);
		transform.Find("buttonClose").gameObject.SetActive(!isForce);
	}

	void panelAnimationOver(){
		lastReceiver = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = gameObject;
	}

	void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Escape && !isForce) {
			onClose();
		}
	}

	void onClose(){
		leave("close");
	}

	void onOpen(){
		AndroidControl.Statistics("wxClick", ADControl.getInstance().ShowType + "_" + from);
		leave("click");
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
			callBack(paras);
		}
	}
}
