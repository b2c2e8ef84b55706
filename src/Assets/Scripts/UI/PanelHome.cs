/*
 * Runs the level-selection screen: Start registers this object for Escape keys, restores the saved
 * scroll position, shows the top banner and subscribes to ADControl and MainJson events. A level
 * button saves the scroll position, shows a loading panel and then loads scene "game<N>_1"; Escape
 * opens an exit panel whose quit loads "home". Because ADControl and MainJson are singletons that
 * outlive this panel, both leaving paths remove this panel's handlers first. A successful JSON
 * result fills panelWX's Tile with a random entry not yet clicked or shown, and onTileDone may
 * then open it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelHome : MonoBehaviour
{

	public GameObject panelWX;
	public GameObject panelLoadingInstantiate;
	public GameObject panelExitInstantiate;
	public GameObject pushInstantiate;
	public GameObject bg;

	public GameObject[] buttons;

	public GameObject panelPayInstantiate;

		/// <summary>
		/// Holds the part of the clicked button's name after its first six characters, e.g.
		/// "button3" gives "3".
		/// </summary>
		private string canvasNum = "1";
    /// <summary>
    /// Set by onHomeButton; when true, the button whose suffix is "6" opens feeds instead of a
    /// level.
    /// </summary>
    private bool isFeed = false;
    private string feed_url = string.Empty;

    // Use this for initialization
    void Start ()
		{
      AudioManagerScript.getInstance ().playBG (true);
      setCurrentGO ();
				UIAlignment ();
				AudioManagerScript.getInstance ().stopHaha ();
				init ();
				GameObject.FindGameObjectWithTag("Android").SendMessage("UTAshowTableScreen",TableScreenEnum.MAP);
				ADControl.getInstance ().IsCanShowRest = true;
				ADControl.getInstance ().showBanner (ADALIGN.TOP);
				// These handlers are removed in onButton and in the quit path of onMenu.
				ADControl.getInstance ().PanelRestShowCallBack += onPanelRestShow;
				ADControl.getInstance().HomeButtonCallBack += onHomeButton;

        // Subscribe before GetJson so that an immediate replay of a SUCCESS state reaches
        // onJsonCallBack.
        MainJson.getInstance().Callback += onJsonCallBack;
        MainJson.getInstance().GetJson();
    }

		/// <summary>
		/// While either panel is open, IsCanShowRest is false and IsShow true; the panel's callback
		/// sets IsShow back to false. The exit panel is destroyed only on "quit" and the pay panel
		/// only on "close"; after the pay panel the banner returns only if str is "backFromAD".
		/// </summary>
		void onPanelRestShow (string type, string str)
		{
				ADControl.getInstance ().hideBanner (true);

				ADControl.getInstance ().IsCanShowRest = false;

                ADControl.getInstance().IsShow = true;

                if (type.Equals("xiuxi"))
				{

						GameObject panelExit = Instantiate (panelExitInstantiate) as GameObject;
						
						panelExit.GetComponent<PanelExit> ().initDelegate ("xiuxi", delegate (string paras,string paras2) {

								ADControl.getInstance().IsShow = false;

                if (paras.Equals("quit")) {

										ADControl.getInstance ().showBanner (ADALIGN.TOP);

										ADControl.getInstance ().IsCanShowRest = true;

										Destroy (panelExit);

								}
						});
				}
				else
				{

						GameObject panelPay = Instantiate(panelPayInstantiate);

			                  panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, delegate (string paras,string paras2) {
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

				                });
          }
    }
	
	// Update is called once per frame
	void Update ()
    {

    }

	/// <summary>
	/// Reached through keyMonitor's SendMessage because setCurrentGO registered this object.
	/// </summary>
	void onKeyCode(KeyCode kc)
	{

    	if (kc == KeyCode.Escape)
        {

      		onMenu();

    	}

  	}
  
	void setCurrentGO()
    {

    keyMonitor.getInstance().CurrentReceiver = gameObject;

  }

  /// <summary>
  /// Only the x scale of bg changes, by UIadaptation.ScreenScale_Base16_9, when
  /// UIadaptation.IsScreenAbove16_9 is set.
  /// </summary>
  void UIAlignment()
    {

    	if (UIadaptation.IsScreenAbove16_9)
        {

      		bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9, 1.0f, 1.0f);
    	}
  }

	/// <summary>
	/// The loop counts from 1 so that buttons[k-1] gets the sprite named k, e.g. buttons[0] gets
	/// "1" and buttons[5] gets "6".
	/// </summary>
	void init()
	{
		for (int i = 1; i <= buttons.Length; i++ ) {
			buttons[i-1].GetComponent<BoxCollider>().enabled = true;
			buttons[i-1].GetComponent<tk2dSprite>().SetSprite(i.ToString());
		}
		Exchange.CanvasDone = "game0";

		// remember last scroll position
		float ck_scroll = -1;
		ck_scroll = PlayerPrefs.GetFloat("ck_scroll", -1);
		// -1 is the default when no position was saved, so the content starts at the origin;
		// otherwise only the saved x offset is restored.
		if (ck_scroll == -1) {
			gameObject.GetComponent<tk2dUIScrollableArea> ().contentContainer.transform.localPosition = new Vector3 (0, 0, 0);
		} else {
			gameObject.GetComponent<tk2dUIScrollableArea> ().contentContainer.transform.localPosition = new Vector3 (ck_scroll, 0, 0);
		}
	}

	/// <summary>
	/// OnEnable and OnDisable add and remove the same handler so clicks are never counted twice
	/// after re-enabling.
	/// </summary>
	void OnEnable()
	{
		for (int i = 1; i <= buttons.Length; i++ )
		{
			buttons[i-1].GetComponent<tk2dUIItem>().OnClickUIItem += onButton;
		}
	}

	void OnDisable()
	{
		for (int i = 1; i <= buttons.Length; i++ )
		{
			buttons[i-1].GetComponent<tk2dUIItem>().OnClickUIItem -= onButton;
		}
	}

	/// <summary>
	/// Removing the JSON handler comes first, so it is gone even when the feed branch returns
	/// early.
	/// </summary>
	void onButton(tk2dUIItem source)
	{
    MainJson.getInstance().Callback -= onJsonCallBack;

    if (isFeed)
        {
        canvasNum = source.gameObject.name.Substring(6, source.gameObject.name.Length - 6);
        // The feed branch returns before the scroll position is saved and before input is locked,
        // and keeps the ADControl handlers since the scene stays.
        if (canvasNum.Equals("6")) {
          ADControl.getInstance().IsCanShowRest = false;
          AudioManagerScript.getInstance().playButton();
          ADControl.getInstance().ShowFeeds(feed_url);
          return;
        }
      }

      // remember last scroll position
		PlayerPrefs.SetFloat ("ck_scroll",gameObject.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.localPosition.x);

    // The lock lasts only until loadSound, called a few lines below, unlocks again; in between
    // ItselfKeyMonitor ignores keys.
    LockScreen.getInstance().lockAll();

        canvasNum = source.gameObject.name.Substring(6, source.gameObject.name.Length - 6);

    UnityControl.Statistics("open_scene", "scene"+canvasNum);

    Exchange.CanvasName = "game" + canvasNum;

		AudioManagerScript.getInstance().stopEffectCommon(2);
		// Int32.Parse throws if the name suffix is not a whole number, which stops the rest of
		// this method.
		loadSound(System.Int32.Parse(canvasNum));
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
		ADControl.getInstance().HomeButtonCallBack -= onHomeButton;
		ADControl.getInstance().IsCanShowRest = false;
		// On "close" the loading panel stops effect 1 and the background music and loads "game" +
		// canvasNum + "_1", e.g. "game3_1" for canvasNum "3".
		GameObject panelLoading = Instantiate(panelLoadingInstantiate);
		panelLoading.GetComponent<PanelLoading>().initDelegate(delegate(string paras) {
			if (paras.Equals("close")) {
				AudioManagerScript.getInstance().stopEffectCommon(1);
	            AudioManagerScript.getInstance().playBG(false);


				Application.LoadLevel("game" + canvasNum + "_1");
			}
		});
	}

  /// <summary>
  /// Opens the exit panel with "fanhui". "close" restores the banner and rest panels; "quit"
  /// removes this panel's singleton handlers, saves the scroll position and loads scene "home".
  /// </summary>
  void onMenu()
    {

    AudioManagerScript.getInstance().playButton();

    ADControl.getInstance().hideBanner(true);

    ADControl.getInstance().IsCanShowRest = false;

    ADControl.getInstance().IsShow = true;

    GameObject panelExit = Instantiate(panelExitInstantiate);

    panelExit.GetComponent<PanelExit>().initDelegate("fanhui", delegate (string paras,string paras2) {

      ADControl.getInstance().IsShow = false;

      if (paras.Equals("close"))
            {

        ADControl.getInstance().showBanner(ADALIGN.TOP);

        ADControl.getInstance().IsCanShowRest = true;

        Destroy(panelExit);

            }
            else if (paras.Equals("quit"))
            {
        MainJson.getInstance().Callback -= onJsonCallBack;


        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;

                ADControl.getInstance().HomeButtonCallBack -= onHomeButton;

                AudioManagerScript.getInstance().stopEffectCommon(2);

				// remember last scroll position
				PlayerPrefs.SetFloat ("ck_scroll",gameObject.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.localPosition.x);

                Application.LoadLevel("home");

            }

        });

  }

  /// <summary>
  /// Plays the button sound, clears the canvas effect, unloads unused assets and lifts the input
  /// lock set in onButton.
  /// </summary>
  public void loadSound(int i)
    {

    AudioManagerScript.getInstance().playButton();

    AudioManagerScript.getInstance().setEffectCanvas(null);

    Resources.UnloadUnusedAssets();
        LockScreen.getInstance().unlockAll();
        
    }

    /// <summary>
    /// Only "menumiddle" is handled: obs[0] "1" turns feed mode on, any other value turns it off.
    /// buttons[5] is the button init gives sprite "6"; it shows the feeds sprite at scale 0.44 in
    /// feed mode and its own sprite at 1.2 otherwise.
    /// </summary>
    void onHomeButton(string buttonName, params object[] obs)
    {

        if (buttonName.Equals("menumiddle"))
        {

            if ((obs[0] as string).Equals("1"))
            {
              isFeed = true;
              // feed_url changes only when a second argument is passed; otherwise the earlier
              // address stays.
              if (obs.Length >= 2 ) { 
                feed_url = obs[1] as string;
				GameObject gm = buttons[5];
			  	gm.GetComponent<tk2dSprite>().SetSprite("htt_feeds3");
				gm.transform.GetComponent<tk2dSprite>().scale = new Vector3(0.44f,0.44f,1.0f);
              }


            }
            else
            {
              isFeed = false;
			  GameObject gm = buttons[5];
			  gm.GetComponent<tk2dSprite>().SetSprite("6");
				gm.transform.GetComponent<tk2dSprite>().scale = new Vector3(1.2f,1.2f,1.0f);
            }

        }

    }

    /// <summary>
    /// Collects keys of entries neither clicked nor shown and picks one with the integer
    /// Random.Range, whose upper bound is exclusive: with 3 candidates the index is 0, 1 or 2. The
    /// chosen entry's pic2 and its list key go to panelWX's Tile; with no candidates the tile stays
    /// as it was.
    /// </summary>
    void onJsonCallBack(State s)
    {
        if (s == State.SUCCESS && ADControl.getInstance().wxList != null)
        {
            List<int> mList = new List<int>();

            foreach (KeyValuePair<int, ADControl.WXxcxClass> wxs in ADControl.getInstance().wxList)
            {

                if (!wxs.Value.isClick && !wxs.Value.isShow)
                {

                    mList.Add(wxs.Key);

                }

            }

            if (mList.Count > 0)
            {

                int index = Random.Range(0, mList.Count);

                ADControl.WXxcxClass wa = ADControl.getInstance().wxList[mList[index]];

                panelWX.GetComponent<Tile>().set(wa.id, wa.pic2, wa.path, mList[index]);

            }

        }

    }

    /// <summary>
    /// Opens panelWX only when ADControl allows both WX panels and rest panels. The entry is marked
    /// shown at once, so later onJsonCallBack runs skip it.
    /// </summary>
    void onTileDone()
    {

        if (ADControl.getInstance().IsShowWX && ADControl.getInstance().IsCanShowRest)
        {

            ADControl.getInstance().wxList[panelWX.GetComponent<Tile>().listID].isShow = true;

            ADControl.getInstance().IsCanShowRest = false;

            ADControl.getInstance().IsShow = true;

            ADControl.getInstance().hideBanner(true);

            panelWX.SetActive(true);

            panelWX.GetComponent<PanelWX>().initDelegate(delegate (string paras) {

                if (paras.Equals("close"))
                {
                    ADControl.getInstance().IsCanShowRest = true;

                    ADControl.getInstance().showBanner(ADALIGN.TOP);

                    Destroy(panelWX);

                }
                else if (paras.Equals("click"))
                {

                    // A click marks the entry clicked in memory and stores 1 under the tile id in
                    // PlayerPrefs.
                    ADControl.getInstance().wxList[panelWX.GetComponent<Tile>().listID].isClick = true;

                    PlayerPrefs.SetInt(panelWX.GetComponent<Tile>().id, 1);

                    Destroy(panelWX);

                    // Unity's Destroy takes effect after the current frame, so panelWX's Tile can
                    // still be read here after the Destroy call.
                    AndroidControl.OpenS(panelWX.GetComponent<Tile>().id, panelWX.GetComponent<Tile>().path);

                }

            }, "menu", ADControl.getInstance().wxList[panelWX.GetComponent<Tile>().listID].isForceOpen);

        }
    }
}
