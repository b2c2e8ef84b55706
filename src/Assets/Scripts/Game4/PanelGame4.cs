/*
 * Turns pointer drags into notes: while the button is held, Update raycasts each frame, and when
 * the pointer enters a new collider tagged "item", onDownItem plays a clip and spawns a rising
 * note sprite. The clip is chosen by two numbers: the item's number and the numbered "down"-layer
 * zone under the pointer. Start also wires the scene into the ADControl singleton. It shows a top
 * banner and listens for rest-panel requests, and while any popup is open it hides the banner and
 * clears IsCanShowRest. The subscription is removed before either scene change, in onButtonHome's
 * "quit" branch and in onButtonMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PanelGame4 : MonoBehaviour {

	public GameObject panelExitInstantiate;
	public GameObject yinfuInstantiate;
	public GameObject bg;

	public GameObject[] items;
	public AudioClip[] clip1s;
	public AudioClip[] clip2s;

	/// <summary>
	/// isCheck is true only between button down and button up; preKey holds the last item number
	/// played so that holding over one item does not retrigger it every frame.
	/// </summary>
	private bool isPause = false;
	private bool isCheck = false;
	private int nowKey;
	private int preKey;

	
	// Use this for initialization
	void Start () {
		init();
		ADControl.getInstance().IsCanShowRest = true;
		ADControl.getInstance().showBanner(ADALIGN.TOP);
		// Each path that leaves this scene removes this handler first, so a later scene does not
		// receive the callback.
		ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
	}
	public GameObject panelPayInstantiate;

	private void onPanelRestShow (string type, string str)
	{
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;
		// "xiuxi" opens the exit panel, which closes only on "quit"; any other type opens the pay
		// panel with str, and the banner returns only when str is "backFromAD".
		if(type.Equals("xiuxi")){
			GameObject panelExit = Instantiate(panelExitInstantiate);
			panelExit.GetComponent<PanelExit>().initDelegate("xiuxi",(paras,paras2)=>{
				ADControl.getInstance().IsShow = false;
				if(paras.Equals("quit")){
					ADControl.getInstance().showBanner(ADALIGN.TOP);
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelExit);
				}
			});
		}else{
			GameObject panelPay = Instantiate(panelPayInstantiate);
			panelPay.GetComponent<PanelPay>().initDelegate(str,string.Empty,(paras,paras2)=>{
				ADControl.getInstance().IsShow = false;
				if(paras.Equals("close")){
					if(str.Equals("backFromAD")){
						ADControl.getInstance().showBanner(ADALIGN.TOP);
					}
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelPay);
				}
			});
		}
	}

	// Update is called once per frame
	void Update () {
		if(!isPause){
			if(Input.GetMouseButtonDown(0)){
				isCheck = true;
			}
			if(Input.GetMouseButtonUp(0)){
				nowKey = 0;
				preKey = 0;
				isCheck = false;
			}
			if(isCheck){
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if(Physics.Raycast(ray,out hit)){
					GameObject a = hit.collider.gameObject;
					if(a.tag.Equals("item")){
						// An object named "t2" gives key 2; int.Parse throws if the rest of the
						// name is not a number.
						int key = int.Parse(a.name.Replace("t",string.Empty));
						if(key == preKey){
							return;
						}else{
							preKey = key;
							
							onDownItem(a.GetComponent<tk2dUIItem>());
						}
					}else{
						// Resetting to 0 when the ray misses or hits a non-item lets the same item
						// sound again when the pointer slides back onto it.
						preKey = 0;
					}
				}else{
					preKey = 0;
				}
			}
		}
	}
	
	private void onKeyCode(KeyCode kc){
		if(kc == KeyCode.Escape){
			onButtonHome();
		}
	}
	
	private void init(){
		keyMonitor.getInstance().CurrentReceiver = gameObject;
		if(UIadaptation.IsScreenAbove16_9){
			bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9,1,1);
		}
	}
	
	private void onClickItem(tk2dUIItem item){
	}
	
	private void onUpItem(tk2dUIItem item){
	}
	
	private void onDownItem(tk2dUIItem item){
		
		int itemNum = int.Parse(item.gameObject.name.Replace("t",string.Empty));
		
		int downNum = 0;
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// The mask is the bit for the "down" layer, so this second ray within 200 units sees only
		// zone colliders, whose names must be plain numbers.
		LayerMask mask = 1 << LayerMask.NameToLayer("down");
		if(Physics.Raycast(ray,out hit,200,mask.value)){
			GameObject a = hit.collider.gameObject;
			downNum = int.Parse(a.name);
		}else{
			downNum = 0;
		}
		// 0 means no zone is under the pointer, so the item neither animates nor sounds.
		if(downNum == 0 ){
			return;
		}
		
		item.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
		
		// A fresh AudioSource per hit lets notes overlap; waitToDestroy removes each one after 0.5
		// s, which also cuts off any clip longer than that.
		AudioSource audio = gameObject.AddComponent<AudioSource>();
		audio.reverbZoneMix = 0;
		
		if(itemNum == 1){
			// Zone numbers start at 1, so zone 3 on item 1 plays clip1s[2]; for any other item
			// number the clip stays unset.
			audio.clip = clip1s[downNum-1];
		}else if(itemNum == 2){
			audio.clip = clip2s[downNum-1];
		}
		
		audio.Play();
		
		StartCoroutine(waitToDestroy(audio));
		
		GameObject yinfu = Instantiate(yinfuInstantiate);
		// The integer Random.Range excludes its upper bound, so the prefix is 1 to 4 and the tilt
		// is -20 to 19 degrees.
		yinfu.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles = new Vector3(0,0,UnityEngine.Random.Range(-20,20));
		
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = 0;
		yinfu.transform.position = pos;
		
		// SetSpeedBased makes the second value a speed in units per second, and SetRelative makes
		// the note rise 2 to 4 units above its start before it is destroyed.
		yinfu.transform.DOLocalMoveY(UnityEngine.Random.Range(2f,4f),UnityEngine.Random.Range(2f,3f)).SetSpeedBased().SetRelative().OnComplete(()=>{
			Destroy(yinfu);
		});
	}
	
	IEnumerator waitToDestroy(AudioSource au){
		yield return new WaitForSeconds(0.5f);
		
		Destroy(au);
	}
	
	private void onButtonHome(){
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;
		GameObject panelExit = Instantiate(panelExitInstantiate);
		// "close" restores the banner and rest prompts; "quit" unsubscribes and loads "menu".
		panelExit.GetComponent<PanelExit>().initDelegate("fanhui",(paras,paras2)=>{
			ADControl.getInstance().IsShow = false;
			if(paras.Equals("close")){
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				ADControl.getInstance().IsCanShowRest = true;
				Destroy(panelExit);
			}else if(paras.Equals("quit")){
				ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
				Application.LoadLevel("menu");
			}
		});
	}
	
	private void onButtonMode(){
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
		Application.LoadLevel("game4_1");
	}
}
