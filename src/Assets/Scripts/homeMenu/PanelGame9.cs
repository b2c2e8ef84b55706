/*
 * Plays a note each time the held pointer moves onto a new tagged item and keeps the ad banner and
 * pause panels in step with ADControl. While the button is held, Update raycasts every frame and
 * calls onDownItem only when the hit item changes. onDownItem raycasts again against the "down"
 * layer, where a numbered collider picks the clip. Start subscribes onPanelRestShow. Both
 * scene-leaving paths unsubscribe before loading another level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class PanelGame9 : MonoBehaviour
{
	public GameObject panelExitInstantiate;
	public GameObject yinfuInstantiate;
	public GameObject bg;
	public GameObject[] items;

	public AudioClip[] clip1s;
	public AudioClip[] clip2s;
	public AudioClip[] clip3s;
	public AudioClip[] clip4s;


	/// <summary>
	/// When true, Update ignores all pointer input.
	/// </summary>
	bool isPause=false;
	/// <summary>
	/// True from mouse down until mouse up; raycasting happens only in that span.
	/// </summary>
	bool isCheck=false;

	int nowKey=0;
	/// <summary>
	/// Number of the last item sounded, or 0 when the pointer is over no item. Clearing it lets an
	/// item play again when the pointer leaves and returns.
	/// </summary>
	int preKey=0;
	public GameObject panelPayInstantiate;
	// Use this for initialization
	void Start ()
	{
		init ();

		ADControl.getInstance ().IsCanShowRest = true;
		ADControl.getInstance ().showBanner (ADALIGN.TOP);

		ADControl.getInstance ().PanelRestShowCallBack += onPanelRestShow;


	}

	/// <summary>
	/// Hides the banner and blocks further rest panels while one is open. A "xiuxi" type shows
	/// PanelExit and any other type shows PanelPay with str. Any callback clears IsShow, but only
	/// "quit" or "close" restores state and destroys the panel.
	/// </summary>
	void onPanelRestShow (string type, string str)
	{
		ADControl.getInstance ().hideBanner (true);
		ADControl.getInstance ().IsCanShowRest = false;
		ADControl.getInstance ().IsShow = true;
		if (type.Equals ("xiuxi")) {
			GameObject panelExit = Instantiate (panelExitInstantiate);
			panelExit.GetComponent<PanelExit> ().initDelegate ("xiuxi", delegate(string paras,string paras2) {
				ADControl.getInstance ().IsShow = false;
				if (paras.Equals ("quit")) {
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelExit);
				}
			});
		} else {
			GameObject panelPay = Instantiate (panelPayInstantiate);
			panelPay.GetComponent<PanelPay> ().initDelegate (str, string.Empty, delegate(string paras,string paras2) {

				ADControl.getInstance().IsShow=false;
				if (paras.Equals ("close")) {
					// After a pay panel closes, the banner returns only when the panel was opened
					// with "backFromAD".
					if(str.Equals("backFromAD")){
						ADControl.getInstance ().showBanner (ADALIGN.TOP);
					}
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelPay);
				}
			});
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!isPause) {
			if (Input.GetMouseButtonDown (0)) {
				isCheck = true;
			}
			if (Input.GetMouseButtonUp (0)) {
				nowKey=0;
				preKey=0;
				isCheck=false;
			}
			if(isCheck){
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;

				if(Physics.Raycast(ray,out hit)){
					GameObject key=hit.collider.gameObject;
					if(key.tag.Equals("item")){
						// Item objects must be named "t" plus digits, e.g. "t3" gives 3; any other
						// characters make int.Parse throw.
						int kk=int.Parse (key.name.Replace ("t", string.Empty));
						// Still over the same item, so a held pointer sounds each item once on
						// entry.
						if(kk==preKey){
						}else{
							preKey=kk;
							onDownItem(key.GetComponent<tk2dUIItem>());
						}
					}else{
						preKey=0;
					}
				}else{
					preKey=0;
				}
			}
		}
	}
	//监听按键
	void onKeyCode (KeyCode kc)
	{
		if (kc == KeyCode.Escape) {
			onButtonHome ();
		}
	}

	private void init ()
	{
		//启动按键监听
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
		if (UIadaptation.IsScreenAbove16_9) {
			bg.transform.localScale = new Vector3 (UIadaptation.ScreenScale_Base16_9, 1, 1);
		}
	}

	private void onClickItem (tk2dUIItem item)
	{


	}

	private void onUpItem (tk2dUIItem item)
	{
		
		
	}

	private void onDownItem (tk2dUIItem item)
	{


		// Item number 1 to 4 selects which clip array is used.
		int currentItem = int.Parse (item.gameObject.name.Replace ("t", ""));
		int currentSound = 0;
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		// Only colliders on the "down" layer within 200 units count. The hit object's name is a
		// 1-based clip index, e.g. item "t2" over collider "5" plays clip2s[4].
		LayerMask mask = 1 << LayerMask.NameToLayer ("down");
		if (Physics.Raycast (ray, out hit, 200f, mask.value)) {			
			GameObject switchBtn = hit.collider.gameObject;
			currentSound = int.Parse (switchBtn.name);
		}else{ 	
			return;
		}
		// A collider named "0" means no note.
		if (currentSound == 0) {	
			return;
		}//得到当前要播放的音乐ID
		item.GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (1);

		// Each note gets its own AudioSource so overlapping notes don't cut each other off;
		// waitToDestroy removes it afterwards.
		AudioSource au = gameObject.AddComponent<AudioSource> ();
		au.reverbZoneMix = 0.0f;
		//播放音符对应的声音
		if (currentItem == 1) {
			au.clip=clip1s[currentSound-1];
		} else if(currentItem == 2){
			au.clip=clip2s[currentSound-1];
		} else if(currentItem == 3){
			au.clip=clip3s[currentSound-1];
		} else if(currentItem == 4){
			au.clip=clip4s[currentSound-1];
		}
		au.Play ();
		StartCoroutine(waitToDestroy(au));
		GameObject yinfu = Instantiate (yinfuInstantiate);
		// Integer Random.Range excludes its maximum, so the sprite name is one of "10001" to
		// "40001".
		yinfu.GetComponent<tk2dSprite> ().SetSprite (Random.Range (1, 5) + "0001");
		yinfu.transform.localEulerAngles = new Vector3 (0, 0, Random.Range (-20, 20));
		Vector3 v2 = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		v2.z = 0;
		yinfu.transform.position = v2;
		// Speed-based, so the second value is units per second: the note rises 2 to 4 units at 2
		// to 3 units/s, then is destroyed.
		yinfu.transform.DOLocalMoveY (Random.Range (2f, 4f), Random.Range (2f, 3f), false).SetSpeedBased (true).SetRelative (true).OnComplete (delegate() {
			Destroy (yinfu);
		});


	}
	IEnumerator waitToDestroy(AudioSource au){
		// Waits 0.2 s past the clip's length before removing the source.
		yield return new WaitForSeconds(au.clip.length+0.2f);
		Destroy(au);
	}
	//首页按钮
	private void onButtonHome ()
	{

		AudioManagerScript.getInstance ().playButton ();
		ADControl.getInstance ().hideBanner (true);
		ADControl.getInstance ().IsCanShowRest = false;
		ADControl.getInstance ().IsShow = true;
		GameObject panelExit = Instantiate (panelExitInstantiate);
		panelExit.GetComponent<PanelExit> ().initDelegate ("fanhui", delegate(string paras,string paras2) {
			ADControl.getInstance().IsShow=false;
			if (paras.Equals ("close")) {
				ADControl.getInstance ().showBanner (ADALIGN.TOP);
				ADControl.getInstance ().IsCanShowRest = true;
				Destroy (panelExit);
			} else if (paras.Equals ("quit")) {
				// Unsubscribes before loading so the handler isn't left registered after this
				// scene is gone.
				ADControl.getInstance ().PanelRestShowCallBack -= onPanelRestShow;
				Application.LoadLevel ("menu");
			}
		});

	}

	void onButtonMode(){
		AudioManagerScript.getInstance ().playButton ();
		ADControl.getInstance ().PanelRestShowCallBack -= onPanelRestShow;
		Application.LoadLevel ("game9_1");
	}
}
