/*
 * Runs a touch instrument scene: holding the pointer and sliding it over objects tagged "item"
 * plays one clip per newly entered key, tints it briefly and launches a floating note sprite.
 * Update raycasts each frame while the button is held and passes each new key to onDownItem, which
 * spawns a short-lived AudioSource and the note animation. Start subscribes to ADControl's rest
 * callback; onPanelRestShow and onButtonHome pause ad state, open a panel, and restore that state
 * when the panel reports back. Both scene-leaving paths remove the subscription before loading
 * another scene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PanelGame11 : MonoBehaviour {

	public GameObject panelExitInstantiate;

	public GameObject yinfuInstantiate;

	public GameObject bg;

	public GameObject[] items;

	public AudioClip[] clips;

	private bool isPause=false;

	//鼠标事件
	private bool isCheck=false;

	/// <summary>
	/// Key number under the pointer in the previous hit frame, or 0 when the last ray hit nothing
	/// playable, so a held pointer resting on one key does not retrigger it.
	/// </summary>
	private int nowKey=0,preKey=0;

	public GameObject panelPayInstantiate;

	// Use this for initialization
	void Start () {
		init();
		ADControl.getInstance().IsCanShowRest=true;
		ADControl.getInstance().showBanner(ADALIGN.TOP);
		ADControl.getInstance().PanelRestShowCallBack+=onPanelRestShow;
	}

	/// <summary>
	/// Handles the shared ADControl rest event: hides the banner and blocks further rest events
	/// while a panel is open; "xiuxi" opens the exit panel, any other type opens the pay panel with
	/// str.
	/// </summary>
	private void onPanelRestShow(string type,string str)
	{
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow=true;
		if(type.Equals("xiuxi"))
		{
			GameObject panelExit = GameObject.Instantiate(panelExitInstantiate);
			panelExit.GetComponent<PanelExit>().initDelegate("xiuxi",delegate(string paras,string paras2){
				ADControl.getInstance().IsShow=false;
				if (paras.Equals("quit"))
				{
					ADControl.getInstance().showBanner(ADALIGN.TOP);
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelExit);
				}
			});
		}else
		{
			GameObject panelPay = GameObject.Instantiate(panelPayInstantiate);
			panelPay.GetComponent<PanelPay>().initDelegate(str,string.Empty,delegate(string paras,string paras2){
				ADControl.getInstance().IsShow=false;
				if (paras.Equals("close"))
				{
					// The banner comes back only for the "backFromAD" source; in every other close
					// case it stays hidden.
					if(str.Equals("backFromAD"))
					{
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
		if(!isPause)
		{
			if (UnityEngine.Input.GetMouseButtonDown (0)) {

				isCheck=true;
				
			}
			// Releasing clears both keys, so the next press plays whatever key it lands on, even
			// the one just played.
			if (UnityEngine.Input.GetMouseButtonUp (0)) {

				nowKey=0;
				preKey=0;
				isCheck=false;
			}

			if(isCheck)
			{
				//射线
				Ray r = Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(r, out hit))
				{
					GameObject target=hit.collider.gameObject;
					if(target.tag.Equals("item"))
					{
						// Key comes from the object name with every "t" removed, e.g. "t3" gives
						// 3, which onDownItem maps to clips[2].
						int key=int.Parse(target.name.Replace("t",string.Empty));
						if(key==preKey)
						{
						}else
						{
							preKey=key;
							onDownItem(target.GetComponent<tk2dUIItem>());
						}
					}else
					{
						// Resetting on a miss lets the pointer leave a key and slide back onto it
						// to play it again.
						preKey=0;
					}
				}else
				{
					preKey=0;
				}
			}
		}
	}

	private void onKeyCode(KeyCode kc)
	{
		if(kc==KeyCode.Escape)
		{
			onButtonHome();
		}
	}

	private void init()
	{
		keyMonitor.getInstance().CurrentReceiver=gameObject;

		if(UIadaptation.IsScreenAbove16_9)
		{
			bg.transform.localScale=new Vector3(UIadaptation.ScreenScale_Base16_9,1,1);
		}

	}

	private void onClickItem(tk2dUIItem item)
	{
	}

	private void onUpItem(tk2dUIItem item)
	{
	}

	private void onDownItem(tk2dUIItem item)
	{
		// Greys the key; waitToDestroy sets it back to white 0.2 s later.
		item.GetComponent<tk2dSlicedSprite>().color=new Color(0.67058825f,0.67058825f,0.67058825f);
		
		int temp=int.Parse(item.gameObject.name.Replace("t",string.Empty));
		// Each press gets its own AudioSource, so quickly played keys overlap instead of cutting
		// each other off.
		AudioSource _audioS = gameObject.AddComponent<AudioSource>();
		
		_audioS.reverbZoneMix = 0f;
		
		_audioS.clip = clips[temp-1];
		
		_audioS.Play();
		
		StartCoroutine(waitToDestroy(_audioS,item.GetComponent<tk2dSlicedSprite>()));
		
		GameObject yinGo=Instantiate(yinfuInstantiate);
		
		// The int overload of Random.Range excludes its upper bound, so this picks sprite "10001"
		// to "40001".
		yinGo.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1,5)+"0001");
		
		yinGo.transform.localEulerAngles=new Vector3(0,0,UnityEngine.Random.Range(-20,20));
		
		Vector3 v3=Camera.main.ScreenToWorldPoint(Input.mousePosition);
		v3.z=0;
		
		yinGo.transform.position=v3;
		
		// With SetRelative and SetSpeedBased the note rises 2 to 4 units above its start at 2 to 3
		// units per second, then destroys itself.
		yinGo.transform.DOLocalMoveY(UnityEngine.Random.Range(2f,4f),UnityEngine.Random.Range(2f,3f)).SetSpeedBased().SetRelative().OnComplete(delegate() {
			Destroy(yinGo);
		});
	}

	IEnumerator waitToDestroy(AudioSource au,tk2dSlicedSprite s)
	{
		yield return new WaitForSeconds(0.2f);

		s.color=Color.white;

		// Waits out the rest of the clip plus a margin before removing the AudioSource.
		yield return new WaitForSeconds(au.clip.length+0.1f);
		Destroy(au);
	}

	private void onButtonHome()
	{
		AudioManagerScript.getInstance().playButton();

		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		
		ADControl.getInstance().IsShow=true;
		
		GameObject panelExit = GameObject.Instantiate(panelExitInstantiate);
		panelExit.GetComponent<PanelExit>().initDelegate("fanhui",delegate(string paras,string paras2){
			ADControl.getInstance().IsShow=false;
			if (paras.Equals("close"))
			{
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				ADControl.getInstance().IsCanShowRest = true;
				Destroy(panelExit);
			}
			else if(paras.Equals("quit"))
			{
				// Unsubscribing first keeps the ADControl instance from calling into this panel
				// after the scene changes.
				ADControl.getInstance().PanelRestShowCallBack-=onPanelRestShow;
				Application.LoadLevel("menu");
			}
		});
	}

	private void onButtonMode()
	{
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().PanelRestShowCallBack-=onPanelRestShow;
		Application.LoadLevel("game11_1");
	}
}
