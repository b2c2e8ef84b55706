/*
 * Lets the player sound items by pressing or dragging across them. While the mouse button is held,
 * Update raycasts under the pointer each frame and calls onDownItem on reaching an object tagged
 * "item" other than the one last hit. onDownItem plays that item's clip on a temporary AudioSource
 * and sends a note sprite floating upward. Rest, pay and home-button panels stop further rest
 * popups until they are closed, and the ADControl handler is removed before another scene is
 * loaded.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PanelGame1 : MonoBehaviour
{
	public GameObject panelExitInstantiate;
	public GameObject yinfuInstantiate;
	public GameObject bg;
	public GameObject[] items;
	public AudioClip[] clips;
	bool isPause;
	/// <summary>
	/// True between mouse down and mouse up; raycasting only happens then.
	/// </summary>
	bool isCheck;
	int nowKey;
	/// <summary>
	/// Number of the item last triggered, or 0; it stops one item from sounding again every frame
	/// while the pointer stays on it.
	/// </summary>
	int preKey;
	// Use this for initialization
	void Start () 
	{
		init();
		ADControl.getInstance().IsCanShowRest = true;
		ADControl.getInstance().showBanner(ADALIGN.TOP);
		ADControl.getInstance().PanelRestShowCallBack += new ADControl.panelRestShow(onPanelRestShow);
	}
	
	public GameObject panelPayInstantiate;
	void onPanelRestShow(string type, string str)
	{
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
				}
			});
		}
		
		
	}
	void Update()
	{
		if(isPause) return;
		if(Input.GetMouseButtonDown(0))
		{
			isCheck = true;
		}
		if(Input.GetMouseButtonUp(0))
		{
			nowKey = 0;
			preKey = 0;
			isCheck=false;
		}
		
		if(isCheck) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray,out hit)) {
				GameObject go = hit.collider.gameObject;
				if(go.tag.Equals("item"))
				{
					// Item objects are named "t" plus their number, so "t3" gives 3 and plays
					// clips[2].
					int key=int.Parse(go.name.Replace("t",string.Empty));					
					if(key == preKey) return;
					preKey = key;
					onDownItem(go.GetComponent<tk2dUIItem>());
					
				}else{
					// The pointer left the items, so moving back onto the same item sounds it
					// again.
					preKey=0;
				}
			}else{
				preKey=0;
			}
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
		keyMonitor.getInstance().CurrentReceiver=gameObject;
		if(UIadaptation.IsScreenAbove16_9 == true)
		{
			bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9,1,1);
		}

	}

	void onClickItem(tk2dUIItem item)
	{

	}

	void onUpItem(tk2dUIItem item)
	{

	}

	void onDownItem(tk2dUIItem item)
	{
		int num=int.Parse(item.gameObject.name.Replace("t",string.Empty));
		item.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
		// A new AudioSource for each note lets notes overlap; waitToDestroy removes it 0.2 s after
		// its clip ends.
		AudioSource au = gameObject.AddComponent<AudioSource>();		
		au.reverbZoneMix = 0f;
		au.clip = clips[num-1];
		au.Play();
		StartCoroutine(waitToDestroy(au));
		GameObject yinfu = Instantiate(yinfuInstantiate);
		// The integer Random.Range(1,5) yields 1 to 4, giving sprite names such as "30001"; the
		// tilt is likewise an integer from -20 to 19 degrees.
		yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles = new Vector3(0,0,Random.Range(-20,20));
		Vector3 truePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		truePos.z = 0;
		yinfu.transform.position = truePos;
		// With SetSpeedBased the second argument is a speed, so the note rises 2 to 4 units above
		// its start at 2 to 3 units per second, then is destroyed.
		yinfu.transform.DOLocalMoveY(Random.Range(2f,4f),Random.Range(2f,3f)).SetSpeedBased(true).SetRelative(true).OnComplete(delegate
		{
			Destroy(yinfu);
		});
	}
	IEnumerator waitToDestroy(AudioSource au)
	{
		yield return new WaitForSeconds(au.clip.length+0.2f);
		// Destroys only the AudioSource component, not this game object.
		Destroy(au);
	}
	void onButtonHome()
	{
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
			}
			else if(paras.Equals("quit")==true)
			{	
				ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
				Application.LoadLevel("menu");
			}
		});
	}
	void onButtonMode()
	{
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
		// Reloads the "game1_1" scene.
		Application.LoadLevel("game1_1");
	}

}
