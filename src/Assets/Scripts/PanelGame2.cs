/*
 * A finger-driven music panel in which, while the pointer is held, each frame raycasts under it
 * and every newly touched item plays its clip and animation and releases a rising note sprite.
 * Start sets up the layout and the top banner and subscribes onPanelRestShow to the ad
 * controller's rest-panel event. That handler and onButtonHome both suspend ads, open a dialog and
 * restore ads when the dialog reports close. Each path that loads another scene unsubscribes from
 * the event first, so the callback does not outlive this panel.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PanelGame2 : MonoBehaviour {

	public GameObject panelExitInstantiate;
	
	public GameObject yinfuInstantiate;

	public GameObject bg;

	public GameObject[] items;

	public AudioClip[] clips;

	bool isPause;

	bool isCheck;

	int nowKey;

	int preKey;

	// Use this for initialization
	void Start () {
		init ();
		ADControl.getInstance ().IsCanShowRest = true;
		ADControl.getInstance ().showBanner (ADALIGN.TOP);
		// Removed again at the scene-leaving calls in onButtonHome and onButtonMode.
		ADControl.getInstance ().PanelRestShowCallBack += onPanelRestShow;
	}
	
	public GameObject panelPayInstantiate;

	void onPanelRestShow (string type, string str) {
		ADControl.getInstance ().hideBanner (true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;
		if (type.Equals ("xiuxi")) {
			GameObject panelExit = GameObject.Instantiate (panelExitInstantiate);
			panelExit.GetComponent<PanelExit> ().initDelegate ("xiuxi", delegate(string paras,string paras2) {
				ADControl.getInstance().IsShow = false;
				if (paras.Equals ("quit")) {
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance().IsCanShowRest = true;
					GameObject.Destroy (panelExit);
				}
			});
		} else {
			GameObject panelPay = GameObject.Instantiate (panelPayInstantiate);
			panelPay.GetComponent<PanelPay> ().initDelegate (str, string.Empty, delegate (string paras,string paras2) {
				ADControl.getInstance().IsShow = false;
				if (paras.Equals ("close")) {
					if (str.Equals("backFromAD")) {
						ADControl.getInstance().showBanner(ADALIGN.TOP);
					}
					ADControl.getInstance().IsCanShowRest = true;
					GameObject.Destroy(panelPay);
				}
			});
		}
	}

	// Update is called once per frame
	void Update () {
		// Input is processed only while isPause is false.
		if (!isPause) {
			if (Input.GetMouseButtonDown (0)) {
				isCheck = true;
			}
			if (Input.GetMouseButtonUp (0)) {
				// Releasing clears preKey, so the next press on the same item sounds again.
				nowKey = 0;
				preKey = 0;
				isCheck = false;
			}
			if (isCheck) {
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit)) {
					GameObject temp = hit.collider.gameObject;
					if (temp.tag.Equals (tagState.item.ToString ())) {
						// The name minus the enum text gives the item number, e.g. "t3" gives 3,
						// later used as clips[2].
						int key = int.Parse (temp.name.Replace (typeObj.t.ToString (), string.Empty));
						// Sliding within one item triggers it once; moving off every item sets
						// preKey to 0 so re-entry retriggers.
						if (key == preKey) {
						} else {
							preKey = key;
							onDownItem (temp.GetComponent<tk2dUIItem> ());
						}
					}else{
						preKey = 0;
					}
				} else {
					preKey = 0;
				}
			}
		}
	}

	void onKeyCode(KeyCode kc) {
		switch (kc) {
		case KeyCode.Escape:
			{
				onButtonHome();
			}
			break;
		}
	}

	void init() {
		// Routes key events such as Escape, handled in onKeyCode, to this object.
		keyMonitor.getInstance().CurrentReceiver = gameObject;
		if (UIadaptation.IsScreenAbove16_9) {
			bg.transform.localScale = new Vector3 (UIadaptation.ScreenScale_Base16_9, 1, 1);
		}
	}

	void onClickItem(tk2dUIItem item) {}

	void onUpItem(tk2dUIItem item) {}

	/// <summary>
	/// 按下小怪物的时候音符从小怪物下方升起并消失
	/// </summary>
	void onDownItem(tk2dUIItem item) {
		int key = int.Parse (item.gameObject.name.Replace (typeObj.t.ToString (), string.Empty));

		item.GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (1);

		// A fresh AudioSource per touch lets overlapping notes play together; waitToDestroy
		// removes it 0.2 s after the clip ends.
		AudioSource au = gameObject.AddComponent<AudioSource> ();
		au.reverbZoneMix = 0;
		au.clip = clips [key - 1];
		au.Play ();
		StartCoroutine (waitToDestroy (au));

		GameObject yinfu;
		yinfu = GameObject.Instantiate (yinfuInstantiate);
		// The integer Range excludes 5, so the prefix is 1 to 4.
		yinfu.GetComponent<tk2dSprite> ().SetSprite (Random.Range (1, 5) + "0001");
		yinfu.transform.localEulerAngles = new Vector3 (0.0f, 0.0f, Random.Range (-20, 20));
		Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		pos.z = 0.0f;
		yinfu.transform.position = pos;
		// SetSpeedBased makes the second value a speed, so the note rises 2 to 4 units upward
		// relative to its start at 2 to 3 units per second.
		yinfu.transform.DOLocalMoveY (UnityEngine.Random.Range (2.0f, 4.0f), UnityEngine.Random.Range (2.0f, 3.0f)).SetSpeedBased (true).SetRelative (true)
			.OnComplete (() => {
				GameObject.Destroy (yinfu);
			});
	}

	IEnumerator waitToDestroy(AudioSource au) {
		yield return new WaitForSeconds (au.clip.length + 0.2f);
		GameObject.Destroy (au);
	}

	/// <summary>
	/// Raises the button home event.
	/// </summary>
	void onButtonHome() {
		AudioManagerScript.getInstance ().playButton ();
		ADControl.getInstance ().hideBanner (true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;
		GameObject panelExit = GameObject.Instantiate (panelExitInstantiate);
		panelExit.GetComponent<PanelExit> ().initDelegate ("fanhui", delegate(string paras,string paras2) {
			ADControl.getInstance().IsShow = false;
			if (paras.Equals ("close")) {
				ADControl.getInstance ().showBanner (ADALIGN.TOP);
				ADControl.getInstance().IsCanShowRest = true;
				GameObject.Destroy (panelExit);
			} else if (paras.Equals ("quit")) {
				ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
				Application.LoadLevel (Scenes.menu.ToString ());
			}
		});
	}

	void onButtonMode() {
		AudioManagerScript.getInstance ().playButton ();
		ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;

		Application.LoadLevel (Scenes.game2_1.ToString ());
	}
}
