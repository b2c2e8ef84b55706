/*
 * Runs a touch-played instrument screen with an ad banner and pop-up panels. While the mouse
 * button is held, Update raycasts every frame, and a hit on an object tagged "item" named t{n}
 * plays clips[n-1]. The played key turns grey until its clip ends, and a floating note sprite
 * appears. Rest and pay panels from ADControl, plus the home and mode buttons, toggle the banner
 * and rest flags. The rest callback is unsubscribed before each scene change.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class PanelGame6 : MonoBehaviour {
	
	public GameObject panelExitInstantiate;
	public GameObject yinfuInstantiate;
	public GameObject bg;
	public GameObject[] items;
	public AudioClip[] clips;
	private bool isPause;
	private bool isCheck;
	/// <summary>
	/// nowKey is only reset here. preKey remembers the key under the pointer so that holding still
	/// does not retrigger it.
	/// </summary>
	private int nowKey;
	private int preKey;
	public GameObject panelPayInstantiate;
    // Use this for initialization
    void Start () {
		init ();

        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        ADControl.getInstance().PanelRestShowCallBack += this.onPanelRestShow;
	}

    /// <summary>
    /// "xiuxi" opens the exit panel, where "quit" restores the banner and rest permission. Any
    /// other type opens the pay panel with str. There, "close" restores rest permission, and the
    /// banner returns only when str is "backFromAD".
    /// </summary>
    private void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = Instantiate(panelExitInstantiate);

            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("quit"))
                {


                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelExit);
                }
            });
        }
        else
        {
            GameObject panelPay = Instantiate(panelPayInstantiate);

            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("close"))
                {
                    if (str.Equals("backFromAD"))
                    {
                        //返回游戏一定要显示广告条
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }
                    //显示休息页的按钮接口
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelPay);
                }
            });
        }
    }

	// Update is called once per frame
	void Update () {
		// Sliding across keys plays each new key once. Moving off to a non-item or empty space
		// clears preKey, so the path t3 → background → t3 plays t3 twice, while staying on t3
		// plays it once.
		if (!isPause) {
			if (Input.GetMouseButtonDown (0))
				isCheck = true;
			if (Input.GetMouseButtonUp (0)) {
				nowKey=0;
				preKey=0;
				isCheck = false;
			}
			if (isCheck) {
				Ray rayTouch = Camera.main.ScreenPointToRay (Input.mousePosition);
				
				RaycastHit hit;
				// Uses a 3D raycast, so keys need 3D colliders.
				if (Physics.Raycast (rayTouch, out hit)) {
					GameObject item = hit.collider.gameObject;
					if (item.tag.Equals ("item")) {
						// For a key named "t12", this yields 12. A name not of the form t followed
						// by digits makes int.Parse throw.
						int key = int.Parse (item.name.Replace ("t", string.Empty));
						if (key==preKey)
							return;
						preKey=key;
						onDownItem (item.GetComponent<tk2dUIItem> ());
					} else {
						preKey=0;
					}
				} else {
					preKey=0;
				}
			}
		}
    }

	/// <summary>
	/// Escape opens the same exit flow as the home button.
	/// </summary>
	private void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Escape) {
			onButtonHome();
		}
	}

	private void init(){
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
		if (UIadaptation.IsScreenAbove16_9) {
			bg.transform.localScale=new Vector3(UIadaptation.ScreenScale_Base16_9,1,1);
		}
	}
	
	private void onClickItem(tk2dUIItem item){
	}
	
	private void onUpItem(tk2dUIItem item){
	}
	
	
	
	private void onDownItem(tk2dUIItem item){
		// Tints the key to 171/255 ≈ 0.67 grey while its clip plays.
		item.GetComponent<tk2dSprite> ().color = new Color (171 / 255f, 171 / 255f, 171 / 255f);
		int index = int.Parse (item.gameObject.name.Replace ("t", string.Empty));
		// A fresh AudioSource for each press lets overlapping presses play together. waitToDestroy
		// removes the source and restores white 0.1 s after the clip length.
		AudioSource au = gameObject.AddComponent<AudioSource> ();
		au.reverbZoneMix = 0;
		au.clip = clips [index-1];
		au.Play ();
		StartCoroutine(waitToDestroy(au,item.GetComponent<tk2dSprite> ()));

		GameObject yinfu = Instantiate (yinfuInstantiate) as GameObject;
		yinfu.GetComponent<tk2dSprite> ().SetSprite (UnityEngine.Random.Range (1, 5) + "0001");
		yinfu.transform.localEulerAngles = new Vector3 (0, 0, UnityEngine.Random.Range (-20, 20));
		Vector3 vPos=Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Flattens the spawn point onto the z = 0 plane.
		vPos.z=0;
		yinfu.transform.position=vPos;
		yinfu.transform.DOLocalMoveY (UnityEngine.Random.Range (2f, 4f), UnityEngine.Random.Range (2f, 3.0f)).SetSpeedBased (true).SetRelative (true).OnComplete (() => {
			Destroy (yinfu);
		});
	}

	IEnumerator waitToDestroy(AudioSource au,tk2dSprite s){
		yield return new WaitForSeconds (au.clip.length + 0.1f);
		s.color = new Color (1, 1, 1, 1);
		Destroy(au);
	}



	//button的事件
	private void onButtonHome(){
		AudioManagerScript.getInstance().playButton();
		
		ADControl.getInstance().hideBanner(true);
		
		//显示休息页的按钮接口
		ADControl.getInstance().IsCanShowRest = false;
		//是否显示了休息页
		ADControl.getInstance().IsShow = true;
		GameObject panelExit = Instantiate (panelExitInstantiate) as GameObject;
		
		panelExit.GetComponent<PanelExit> ().initDelegate ("fanhui", (paras, paras2) => {
			
			ADControl.getInstance().IsShow = false;
			if (paras.Equals ("close")) {
				
				//返回游戏一定要显示广告条
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				
				//显示休息页的按钮接口
				ADControl.getInstance().IsCanShowRest = true;
				Destroy (panelExit);
			} else if (paras.Equals ("quit")) {
				//取消监听时间
				ADControl.getInstance().PanelRestShowCallBack -= this.onPanelRestShow;
				Application.LoadLevel ("menu");
			}
		});
	}
	
	/// <summary>
	/// Unsubscribes before loading "game6_1" so the callback no longer targets this screen.
	/// </summary>
	private void onButtonMode(){
		
		
		AudioManagerScript.getInstance().playButton();
		//取消监听时间
		ADControl.getInstance().PanelRestShowCallBack -= this.onPanelRestShow;
		
		Application.LoadLevel("game6_1");
	}
}
