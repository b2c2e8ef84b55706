using UnityEngine;

// The pay dialog, a prefab that the screens instantiate.
// Root: PanelAnimation, PanelPay. Children:
//   "price", "qq", "userID": tk2dTextMesh showing ADControl PayValue, PayQQ, PayUserID.
//   "buttonBuy": tk2dUIItem sending "onBuy" to the root (asks the SDK to pay).
//   "buttonClose": tk2dUIItem sending "onClose" to the root.
public class PanelPay : MonoBehaviour {

	public delegate void panelClose(string paras, string paras2);

	private panelClose callBack;
	private string type;
	private GameObject lastReceiver;

	public void initDelegate(string type, string str, panelClose cb){
		this.type = type;
		callBack = cb;
		transform.Find("price").GetComponent<tk2dTextMesh>().text = "price " + ADControl.getInstance().PayValue;
		transform.Find("qq").GetComponent<tk2dTextMesh>().text = "QQ " + ADControl.getInstance().PayQQ;
		transform.Find("userID").GetComponent<tk2dTextMesh>().text = "ID " + ADControl.getInstance().PayUserID;
	}

	void panelAnimationOver(){
		lastReceiver = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = gameObject;
	}

	void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Escape) {
			onClose();
		}
	}

	void onBuy(){
		AudioManagerScript.getInstance().playButton();
		if (!AndroidControl.isClear) {
			AndroidControl.SafeCall("pay", type);
		}
	}

	void onClose(){
		AudioManagerScript.getInstance().playButton();
		gameObject.SendMessage("destroyAndCallOther");
	}

	void onDestroyOver(){
		keyMonitor.getInstance().CurrentReceiver = lastReceiver;
		LockScreen.getInstance().unlockAll();
		if (callBack != null) {
			callBack("close", ADControl.getInstance().IsPay ? "1" : "0");
		}
	}
}
