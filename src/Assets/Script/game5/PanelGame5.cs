/*
 * Plays notes as the pointer is pressed or dragged across objects tagged "item". While the button
 * is held, Update raycasts every frame. Each item newly touched goes to onDownItem, which animates
 * it, plays its clip on a temporary AudioSource and floats a note sprite upward. Start hooks the
 * rest callback of the ADControl singleton, and both that handler and the home button hide the
 * banner and open a dialog whose callback restores it. Before any scene load the handler is
 * removed so the singleton stops calling this panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PanelGame5 : MonoBehaviour {

	public GameObject panelExitInstantiate;
	public GameObject yinfuInstantiate;

	public GameObject bg;

	public GameObject[] items;
	public AudioClip[] clips;

	/// <summary>
	/// First letter of the last touched item's name; onDownItem strips it from the name to get the
	/// clip number, so Update must set it first.
	/// </summary>
	private string currentS = "a";
	private bool isPause;

	private bool isCheck;
	private int nowKey;
	/// <summary>
	/// Number of the item last played in the current drag, 0 for none. Holding over one item plays
	/// it only once, and moving onto empty space or a non-item resets it so coming back replays it.
	/// </summary>
	private int preKey;

	public GameObject panelPayInstantiate;

	// Use this for initialization
	void Start () {


		init();


		ADControl.getInstance().IsCanShowRest = true;
		ADControl.getInstance().showBanner(ADALIGN.TOP);
		ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
	}

	private void onPanelRestShow(string type,string str)
	{
				
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;

		// "xiuxi" opens the exit panel in rest mode. Any other type opens the pay panel with str,
		// and only str "backFromAD" brings the banner back when that panel closes.
		if (type.Equals("xiuxi"))
		{
			GameObject panelExit = GameObject.Instantiate<GameObject>(panelExitInstantiate);
			panelExit.GetComponent<PanelExit>().initDelegate("xiuxi",(string paras,string paras2)=>{
				ADControl.getInstance().IsShow = false;
				if (paras.Equals("quit"))
				{					
					ADControl.getInstance().showBanner(ADALIGN.TOP);					
					ADControl.getInstance().IsCanShowRest = true;
					GameObject.Destroy(panelExit);
				}
			});
		}
		else
		{
			GameObject panelPay = GameObject.Instantiate<GameObject>(panelPayInstantiate);
			panelPay.GetComponent<PanelPay>().initDelegate(str,string.Empty,(string paras,string paras2)=>{
				ADControl.getInstance().IsShow = false;
				if (paras.Equals("close"))
				{
					if (str.Equals("backFromAD"))
					{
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
		if (!isPause)
		{
			if (Input.GetMouseButtonDown(0))
			{
				isCheck = true;
			}
			if (Input.GetMouseButtonUp(0))
			{
				nowKey = 0;
				preKey = 0;
				isCheck = false;
			}
			if (isCheck)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					GameObject hitGo = hit.collider.gameObject;
					if (hitGo.tag.Equals("item"))
					{
						int key = 0;
						// Names are a letter plus a number: "a3" gives key 3, and any name not
						// starting with "a" has its "t" removed, so "t12" gives 12. onDownItem
						// then plays clips[key-1].
						currentS = hitGo.name.Substring(0, 1);
						if (currentS.Equals("a"))
						{
							key = int.Parse(hitGo.name.Replace("a", string.Empty));
						}
						else
						{
							key = int.Parse(hitGo.name.Replace("t", string.Empty));
						}

						if (key == preKey)
						{
							
						}
						else
						{
							preKey = key;
							onDownItem(hitGo.GetComponent<tk2dUIItem>());
						}	
					}
					else
					{
						preKey = 0;
					}
				}
				else
				{
					preKey = 0;
				}
			}
		}
	}

	private void onKeyCode(KeyCode kc)
	{
		if (kc == KeyCode.Escape)
		{
			onButtonHome();
		}
	}

	private void init()
	{


		keyMonitor.getInstance().CurrentReceiver = gameObject;


		if (UIadaptation.IsScreenAbove16_9) {
			bg.transform.localScale = new Vector3 (UIadaptation.ScreenScale_Base16_9, 1, 1);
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
		int index = int.Parse(item.gameObject.name.Replace(currentS,string.Empty));
		item.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);

		// A new AudioSource per touch lets quick touches overlap instead of cutting each other
		// off; waitToDestroy removes it 0.2 s after the clip ends.
		AudioSource au = gameObject.AddComponent<AudioSource>();
		au.reverbZoneMix = 0;
		au.clip = clips[index-1];
		au.Play();
		StartCoroutine(waitToDestroy(au));

		GameObject yinfu =GameObject.Instantiate<GameObject>(yinfuInstantiate);
		// Integer Random.Range excludes its upper bound, so the sprite name runs from "10001" to
		// "40001" and the tilt from -20 to 19 degrees.
		yinfu.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles = new Vector3(0,0,UnityEngine.Random.Range(-20,20));

		Vector3 mv = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		mv.z = 0;
		yinfu.transform.position = mv;

		// SetSpeedBased makes the second value a speed: the note rises 2 to 4 units from its start
		// at 2 to 3 units per second, then is destroyed.
		yinfu.transform.DOLocalMoveY(UnityEngine.Random.Range(2.0f,4.0f),UnityEngine.Random.Range(2.0f,3.0f)).SetSpeedBased().SetRelative().OnComplete(()=>
		{
			Destroy(yinfu);
		});
	}

	private IEnumerator waitToDestroy(AudioSource au)
	{
		yield return new WaitForSeconds(au.clip.length+0.2f);
		Destroy(au);
	}

	private void onButtonHome()
	{

		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;

		GameObject panelExit = GameObject.Instantiate<GameObject>(panelExitInstantiate);
		panelExit.GetComponent<PanelExit>().initDelegate("fanhui",(string paras,string paras2)=>{
			ADControl.getInstance().IsShow = false;
			if (paras.Equals("close"))
			{
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				ADControl.getInstance().IsCanShowRest = true;
				GameObject.Destroy(panelExit);
			}else if (paras.Equals("quit"))
			{
				// Unsubscribing before the menu loads keeps the singleton's event from holding
				// this panel after the scene changes.
				ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
				Application.LoadLevel("menu");
			}
		});
	}

	private void onButtonMode()
	{
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
		Application.LoadLevel("game5_1");
	}
}
