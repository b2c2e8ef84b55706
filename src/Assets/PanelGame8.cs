/*
 * Runs a tap-to-play note board. While the mouse button is held, Update raycasts every frame and
 * calls onDownItem each time the pointer reaches a new object tagged item. onDownItem plays that
 * item's clip and spawns a rising note sprite and a short-lived circle. preKey is the state that
 * stops one held press from retriggering the same item. ADControl banner and rest-popup flags are
 * switched off while any popup is open, and the rest handler subscribed in Start is removed before
 * either scene load.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PanelGame8 : MonoBehaviour {
    public GameObject panelExitInstantiate;
	public GameObject yinfuInstantiate;
	public GameObject circleInstantiate;
    public GameObject bg;
    public GameObject[] items;
    public AudioClip[] clips;
    private bool isPause;
    private bool isCheck;
    private int nowKey;
    /// <summary>
    /// preKey holds the number of the item last triggered during the current press, with 0 meaning
    /// none; nowKey is only ever reset.
    /// </summary>
    private int preKey;
    public GameObject panelPayInstantiate;
	// Use this for initialization
	void Start () {
        init();
        // Rest popups are allowed and the top banner shown; onPanelRestShow suspends both while
        // its popup is open.
        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        ADControl.getInstance().PanelRestShowCallBack += new ADControl.panelRestShow(onPanelRestShow);
	}

    /// <summary>
    /// Type "xiuxi" opens the exit panel, which is torn down only on "quit". Any other type opens
    /// the pay panel with str, torn down on "close"; the banner then returns only when str is
    /// "backFromAD".
    /// </summary>
    void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = Instantiate(panelExitInstantiate);
            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", new PanelExit.panelClose((string paras, string paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("quit"))
                {
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelExit);
                }
            }));
        }
        else
        {
            GameObject panelPay = Instantiate(panelPayInstantiate);
            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, new PanelPay.panelClose((string paras, string paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("close"))
                {
                    if (str.Equals("backFromAD"))
                    {
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelPay);
                }
            }));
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

			// Releasing ends the press, so the next press can trigger the same item again.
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
					GameObject obj = hit.collider.gameObject;
					if(obj.tag.Equals("item")){
						// Item names carry their number after a t, so "t3" gives key 3; Replace
						// drops every t, and a name that is not a number after that makes
						// int.Parse throw.
						int key = int.Parse(obj.name.Replace("t", string.Empty));
						if (key == preKey)
						{
							// Still on the item already triggered in this press, so nothing plays.
							return;
						}
						else
						{
							preKey = key;
							onDownItem(obj.GetComponent<tk2dUIItem>());
                        }
					}else{
						// Moving off items resets preKey, so sliding back onto the same item
						// sounds it again.
						preKey=0;
					}
				}
                else
                {
                    preKey = 0;
                }
			}
        }
	}

    void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.Escape)
        {
            onButtonHome();
        }
    }

    void init()
    {
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
        // On screens wider than 16:9 the background is stretched horizontally by the factor
        // UIadaptation gives.
        if (UIadaptation.IsScreenAbove16_9)
        {
            this.bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9, 1f, 1f);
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
        // Same parsing as Update: "t1" plays clips[0], so clips needs an entry for every item
        // number.
        int num = int.Parse(item.gameObject.name.Replace("t", string.Empty));
        // Each press gets its own AudioSource, so notes can overlap; waitToDestroy removes it
        // after half a second, which also ends its sound there.
        AudioSource au = base.gameObject.AddComponent<AudioSource>();
        au.reverbZoneMix=0f;
        au.clip = clips[num - 1];
        au.Play();
        StartCoroutine(waitToDestroy(au));

        GameObject yinfu = GameObject.Instantiate(yinfuInstantiate);
        // Integer Random.Range excludes the upper bound, so sprite names run from "10001" to
        // "40001" and the tilt from -20 to 19 degrees.
        yinfu.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1, 5) + "0001");
        yinfu.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-20, 20));
        Vector3 vec3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        vec3.z = 0;
        yinfu.transform.position = vec3;
        // SetSpeedBased turns the second value into a speed: the note rises 2 to 4 units above its
        // start at 2 to 3 units per second, then is destroyed.
        yinfu.transform.DOLocalMoveY(UnityEngine.Random.Range(2f, 4f), UnityEngine.Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() =>
        {
            Destroy(yinfu);
        });

        GameObject circle = GameObject.Instantiate(circleInstantiate);
        // The circle keeps z 0 but sits on the item's centre rather than the pointer, and lasts a
        // quarter second.
        vec3.x = item.transform.position.x;
        vec3.y = item.transform.position.y;
        circle.transform.position = vec3;
        GameObject.Destroy(circle, 0.25f);
    }

    IEnumerator waitToDestroy(AudioSource au)
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(au);
    }

    void onButtonHome()
    {
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        GameObject panelExit = Instantiate(panelExitInstantiate);
        // "close" restores the banner and rest popups; "quit" unsubscribes the rest handler before
        // loading the menu, so the ADControl singleton no longer holds this handler after the
        // scene unloads.
        panelExit.GetComponent<PanelExit>().initDelegate("fanhui", new PanelExit.panelClose((string paras, string paras2) =>
        {
            ADControl.getInstance().IsShow = false;
            if (paras.Equals("close"))
            {
                ADControl.getInstance().showBanner(ADALIGN.TOP);
                ADControl.getInstance().IsCanShowRest = true;
				Destroy(panelExit);		
            }else if(paras.Equals("quit")){
                ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
                Application.LoadLevel("menu");
            }
        }));
    }

    void onButtonMode()
    {
        AudioManagerScript.getInstance().playButton();
        // A new delegate for the same method on this instance compares equal, so -= removes the
        // handler added in Start.
        ADControl.getInstance().PanelRestShowCallBack -= new ADControl.panelRestShow(onPanelRestShow);
        Application.LoadLevel("game8_1");
    }
}
