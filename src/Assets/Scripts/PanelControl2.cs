/*
 * Drives a scene that shows one of three items, chosen from Exchange.currentItem, first in a piece
 * phase and then as a sound toy the player taps. Start turns off the touch collider and shows the
 * 2D camera. onPieceDone switches to the 3D camera, turns the collider on and plays the clip once
 * while repeatedly telling panelItem to "play". When that ends, isPiece and isSound clear and
 * onTouch plays the looping clip with a fade. Ad popups and the home button open panels over the
 * 3D camera, restore a camera by isPiece when closed, and prev/next wrap the item among 1 to 3 and
 * reload the scene.
 */
using UnityEngine;
using DG.Tweening;

public class PanelControl2 : MonoBehaviour
{
	public GameObject panelExitInstantiate;
	public GameObject panelItem;
	public GameObject pressInstantiate;
	public AudioClip[] clips;
	public AudioSource au;
	/// <summary>
	/// Zero-based index into clips, kept one below currentItem.
	/// </summary>
	int currentIndex;
	/// <summary>
	/// One-based item number, 1 to 3, sent to panelItem and stored back into Exchange.
	/// </summary>
	int currentItem;
	/// <summary>
	/// Set on the first tap that plays sound, so au.Play() starts the clip only once; later taps
	/// only unpause it.
	/// </summary>
	bool isStart;
	/// <summary>
	/// True while onPieceDone's playback runs; taps then only spawn the press effect.
	/// </summary>
	bool isSound;
	public GameObject bg;
	public GameObject Camera2d;
	public GameObject Camera3d;
	/// <summary>
	/// True until onPieceDone's playback finishes; it blocks sound taps and decides which camera is
	/// restored when a popup closes.
	/// </summary>
	bool isPiece=true;

	void Start()
	{
		init();
		ADControl.getInstance().IsCanShowRest = true;
		ADControl.getInstance().showBanner(ADALIGN.TOP);
		// Every method that leaves the scene removes this handler again before loading.
		ADControl.getInstance().PanelRestShowCallBack += new ADControl.panelRestShow(onPanelRestShow);
		GameObject.Find("buttonPic").gameObject.SetActive(false);
		GetComponent<BoxCollider>().enabled=false;
		AudioManagerScript.getInstance().playScaleTo();
		Camera2d.SetActive(true);
		Camera3d.SetActive(false);
	}


	public GameObject panelPayInstantiate;
	/// <summary>
	/// Called by ADControl: "xiuxi" opens the exit panel in its rest mode, any other type opens the
	/// pay panel with str; both set IsCanShowRest to false so no further rest popup appears until
	/// the panel is closed.
	/// </summary>
	void onPanelRestShow(string type, string str)
	{
		Camera2d.SetActive(false);
		Camera3d.SetActive(true);
		ADControl.getInstance().hideBanner(true);
		
		
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;
		if(type.Equals("xiuxi"))
		{
			GameObject panelExit = Instantiate(panelExitInstantiate);
			panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", delegate(string paras, string paras2)
			{
				ADControl.getInstance().IsShow = false; 
				if(paras.Equals("quit")==true)
				{
					ADControl.getInstance().showBanner(ADALIGN.TOP);
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelExit);
					if(isPiece){
						Camera2d.SetActive(true);
						Camera3d.SetActive(false);
					}else{

						Camera2d.SetActive(false);
						Camera3d.SetActive(true);
					}
				}
			});
		}else{
			GameObject panelPay = Instantiate(panelPayInstantiate);
			panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, delegate(string paras, string paras2)
			{
				ADControl.getInstance().IsShow = false;
				if(paras.Equals("close")==true)
				{
					if(str.Equals("backFromAD"))
					{
						ADControl.getInstance().showBanner(ADALIGN.TOP);
					}
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelPay);
					if(isPiece){
						Camera2d.SetActive(true);
						Camera3d.SetActive(false);
					}
				}
			});
		}
		
		
	}

	void onKeyCode(KeyCode kc)
	{
		if(kc == KeyCode.Escape)
		{
			onButtonHome();
		}
	}

	void init()
	{
		// Makes this object the receiver of key events, which reach onKeyCode.
		keyMonitor.getInstance().CurrentReceiver=gameObject;
		if(UIadaptation.IsScreenAbove16_9 == true)
		{
			bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9,1,1);
		}
		isStart=false;
		// Example: Exchange.currentItem 2 selects clips[1].
		currentIndex=Exchange.currentItem-1;
		currentItem = Exchange.currentItem;

		au.clip = clips[currentIndex];
		panelItem.SendMessage("open",currentItem);
	}
	
	void Update ()
	{
	
	}


	
	void onTouch(tk2dUIItem item)
	{
		if (isSound) {
			GameObject pressFX = Instantiate(pressInstantiate);
			Vector3 temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			temp.z = 0;
			pressFX.transform.position = temp;
			Destroy (pressFX, 0.55f);
			return;
		}
			if (isPiece) {
				return;
			}
			if(!isStart) {
				isStart=true;
				au.Play();
			}
				// Every later tap keeps the clip looping and restarts the fade cycle; DOKill drops
				// the running fade tweens so their callbacks stop changing the volume.
				au.loop=true;
				float startVolume=au.volume;
				float temp2=0;
				transform.DOKill(false);
				if(au.isPlaying==false)
				{	
					au.UnPause();
				}
				// The Z-scale tweens only serve as timers. Over the first 0.5 s of the 1 s tween,
				// the volume rises from its current value to 1 and then holds (from 0.4 it reaches
				// 0.7 after 0.25 s). The next 0.5 s tween fades it to 0 and pauses the clip, so
				// sound stops about 1.5 s after the last tap.
				transform.DOScaleZ(1,1).OnUpdate(delegate {	
					temp2 += Time.deltaTime;
					au.volume = Mathf.Lerp(startVolume,1,temp2/0.5f);
				}).OnComplete(delegate {
					float temp=0;
					transform.DOScaleZ(1,0.5f).OnUpdate(delegate{
						temp+= Time.deltaTime;
						au.volume = Mathf.Lerp(1,0,temp/0.5f);
					}).OnComplete(delegate{
						au.Pause();
					});
				});
				
				panelItem.SendMessage("play",currentItem);
				
				GameObject press = Instantiate(pressInstantiate);
				Vector3 truePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				truePos.z = 0;
				press.transform.position = truePos;
				Destroy (press, 0.55f);
			
	}
	void onButtonHome()
	{	Camera2d.SetActive(false);
		Camera3d.SetActive(true);

		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().hideBanner(true);
		
		
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;
		
		GameObject panelExit = Instantiate(panelExitInstantiate);
		panelExit.GetComponent<PanelExit>().initDelegate("fanhui", delegate(string paras, string paras2)
		{
			ADControl.getInstance().IsShow = false; 
			if(paras.Equals("close")==true)
			{
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				
				ADControl.getInstance().IsCanShowRest = true;
				Destroy(panelExit);
				if(isPiece){
					Camera2d.SetActive(true);
					Camera3d.SetActive(false);
				}else{
					
					Camera2d.SetActive(false);
					Camera3d.SetActive(true);
				}
			}
			else if(paras.Equals("quit")==true)
			{	
				ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
				Application.LoadLevel("menu");
			}
		});
	}
	void onButtonPre() {
		AudioManagerScript.getInstance().playButton();
		// Example: from item 1, currentItem 0 wraps to 3 and currentIndex -1 wraps to 2; the value
		// goes through Exchange because the reloaded scene reads it again in init.
		currentIndex --;
		if(currentIndex<=-1){ 
			currentIndex=2;
		}
		transform.DOKill(false);
		au.volume=0;
		au.Stop();

		ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
		currentItem --;
		if(currentItem<=0) {
			currentItem = 3;
		}
		Exchange.currentItem = currentItem;
		Application.LoadLevel(Exchange.CanvasName+"_1");
	}
	void onButtonNext() {
		AudioManagerScript.getInstance().playButton();
		currentIndex ++;
		if(currentIndex>=3) {
			currentIndex = 0;
		}
		transform.DOKill(false);
		au.volume=0;
		au.Stop();

		ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
		// Example: item 3 becomes 4 and wraps to 1.
		currentItem ++;
		if(currentItem >= 4)
		{
			currentItem=1;
		}
		Exchange.currentItem = currentItem;
		Application.LoadLevel(Exchange.CanvasName+"_1");
	}
	void onButtonMode()
	{
		
		AudioManagerScript.getInstance().playButton();

		ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
		Application.LoadLevel(Exchange.CanvasName);
	}
	void onButtonPic()
	{
		AudioManagerScript.getInstance().playButton();

		currentItem ++;
		if(currentItem >= 4)
		{
			currentItem=1;
		}
		// Changes only the item panelItem shows; au.clip and the scene stay as they were.
		panelItem.SendMessage("open",currentItem);
	}

	void onPieceDone(){
		isSound = true;
		GetComponent<BoxCollider>().enabled=true;
		Camera2d.SetActive(false);
		Camera3d.SetActive(true);
		panelItem.SendMessage("play",currentItem);
		// Each loop of the 0.5 s tween is one step, so playback spans the clip length rounded up
		// to half a second: a 3.2 s clip gives 7 steps, 3.5 s, with "play" sent again after each
		// step.
		int repeat = Mathf.CeilToInt(au.clip.length*2);
		au.loop = false;
		au.Play();
		transform.DOScaleZ(1,0.5f).SetLoops(repeat).OnStepComplete(delegate{			
			panelItem.SendMessage("play",currentItem);
			
		
		}).OnUpdate (delegate {
		}).OnComplete(delegate{
			isPiece = false;
			isSound = false;
		});
	}


}
