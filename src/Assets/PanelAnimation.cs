/*
 * Slides the panel down from y 9.6 to 0 when it is enabled, and back up to 9.6 when it leaves.
 * While a slide runs, LockScreen holds input, and PanelMask covers other panels during the time
 * this one is shown. Each exit method passes a tag string to onUpOver: "end" destroys the panel,
 * "show" also sends onShowAgain to the saved caller, "hide" keeps it alive, and "callOther"
 * reports before destroying. Calls reach it through SendMessage, and saveMyCaller must run before
 * "show" so the caller is known.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class PanelAnimation : MonoBehaviour {

	private  GameObject callByWho;
	private  float moveTime = 0.3f;

	void Start () {
	}
	private void OnEnable(){

			// Input stays locked until onDownOver("enable") unlocks it at the end of the slide.
			LockScreen.getInstance ().lockAll();
			PanelMask.getInstance ().maskAll ();
			gameObject.transform.localPosition = new Vector3(0,9.6f,-3);
			transform.DOMoveY(0,moveTime).SetEase(Ease.Linear).OnComplete(()=>{
				onDownOver("enable");
			});
	}
	private void onShowAgain(){
		
		// Runs on a panel that was kept while another panel covered it; the "show" path of that
		// other panel's onUpOver calls this method.
		callBack ("showAgainRefleshData");
		PanelMask.getInstance ().maskAll ();
		gameObject.transform.localPosition = new Vector3(0,9.6f,-3);
		
		transform.DOMoveY(0,moveTime).SetEase(Ease.Linear).OnComplete(()=>{
			onDownOver("showAgain");
		});

	}

	private void onDownOver(string str){
		if(str.Equals("enable")){
			LockScreen.getInstance ().unlockAll();
			// Tells the other scripts on this object that the entry slide has finished, so they
			// can start.
			gameObject.SendMessage("panelAnimationOver");
		}
		if(str.Equals("showAgain")){
			LockScreen.getInstance ().unlockAll();
		}
	}
	private void destroy(){
		
			LockScreen.getInstance ().lockAll();
			transform.DOMoveY(9.6f,moveTime).SetEase(Ease.Linear).OnComplete(()=>{
				onUpOver("end");
			});

	}
	private void destroyAndShowVisible(){
		LockScreen.getInstance ().lockAll();
		transform.DOMoveY(9.6f,moveTime).SetEase(Ease.Linear).OnComplete(()=>{
			onUpOver("show");
		});
		
	}
	private void gotoVisible(){
		LockScreen.getInstance ().lockAll();
		transform.DOMoveY(9.6f,moveTime).SetEase(Ease.Linear).OnComplete(()=>{
			onUpOver("hide");
		});

	}
	private void destroyAndCallOther(){
		LockScreen.getInstance ().lockAll();
		transform.DOMoveY(9.6f,moveTime).SetEase(Ease.Linear).OnComplete(()=>{
			onUpOver("callOther");
		});
		
	}
	private void onUpOver(string str){

		// Every exit unmasks, but only "end" unlocks input here; the other branches leave the
		// unlock to whatever receives the message.
		PanelMask.getInstance ().unMaskAll ();
		if(str.Equals("end")){
			LockScreen.getInstance ().unlockAll();
			callByWho=null;
			Destroy(gameObject);
		}else if(str.Equals("show")){
			// callByWho is null unless saveMyCaller ran first.
			callByWho.SendMessage("onShowAgain");
			callByWho=null;
			Destroy(gameObject);
		}else if(str.Equals("hide")){
			callBack("onHideOver");
		}else if(str.Equals("callOther")){
			callBack("onDestroyOver");
			callByWho=null;
			Destroy(gameObject);
		}

	}


	
	// Update is called once per frame
	void Update () {
	}
	private void saveMyCaller(){
		// Takes over the reference held in Exchange.visibleGO and clears it, so that the next
		// panel cannot reuse it.
		callByWho = Exchange.visibleGO;
		Exchange.visibleGO = null;

	}
	private void callBack(string functionName){
		gameObject.SendMessage(functionName);
	}


}
