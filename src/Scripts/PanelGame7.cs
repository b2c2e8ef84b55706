/*
 * Runs an instrument screen. While the mouse or finger is held, it raycasts under the pointer
 * every frame. Each time the pointer reaches a new object tagged "item", it plays a clip picked
 * from that item's number and the numbered "down"-layer zone beneath it, then floats a rising note
 * sprite. Start also hooks the screen into the ADControl singleton: it shows a top banner, allows
 * rest prompts and subscribes onPanelRestShow, which opens an exit or pay panel. Leaving through
 * the home dialog or the mode button removes that subscription before another scene loads.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
public class PanelGame7 : MonoBehaviour {

        public GameObject panelExitInstantiate;
        public GameObject yinfuInstantiate;
        public GameObject bg;
        public GameObject[] items;
        public AudioClip[] clip1s;
        public AudioClip[] clip2s;
        public AudioClip[] clip3s;
        public AudioClip[] clip4s;
        public AudioClip[] clip5s;
        public AudioClip[] clip6s;
        private bool isPause= false ;
        /// <summary>
        /// True from a mouse-button press until its release; Update raycasts only during that time.
        /// </summary>
        private bool isCheck = false;
        int nowKey=0;
        /// <summary>
        /// Number of the item last played in the current drag, so resting on an item doesn't replay
        /// it every frame. It is reset to 0 on release or when the pointer leaves every item, so
        /// sliding off and back on plays it again.
        /// </summary>
        int preKey = 0;
    // Use this for initialization
    void Start()
    {
        init();
        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
    }

    /// <summary>
    /// Called by ADControl when a rest prompt is due. While the spawned panel is open, the banner
    /// stays hidden and further prompts are blocked. Type "xiuxi" opens an exit panel, and any
    /// other type opens a pay panel carrying str.
    /// </summary>
    void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = (GameObject)Object.Instantiate(panelExitInstantiate);
            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("quit"))
                {
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;

                    Object.Destroy(panelExit);
                }

            });
        }
        else
        {
            GameObject panelPay = (GameObject)Object.Instantiate(panelPayInstantiate);
            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("close"))
                {
                    // The banner returns only when the reason was "backFromAD"; prompts are
                    // re-enabled either way.
                    if (str.Equals("backFromAD"))
                    {
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }
                    ADControl.getInstance().IsCanShowRest = true;
                    Object.Destroy(panelPay);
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
            if(isCheck){
            Ray ray= Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit rayHit;
            if(Physics.Raycast(ray,out rayHit))  
            { 
             GameObject go = rayHit.collider.gameObject;
             if (go.tag.Equals("item"))
             {
                 // Item names are "t" plus a number, so "t3" gives key 3.
                 int key = int.Parse(go.name.Replace("t",string.Empty));
                 if (key != preKey)
                 {
                     preKey = key;
                     onDownItem(go.GetComponent<tk2dUIItem>());
                 }
             }
             else
             {
                 preKey = 0;
             }
          
          }
          else {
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

    void init() {
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
        if (UIadaptation.IsScreenAbove16_9)
        {
            bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9, 1, 1);
        }
    
    }


    void onClickItem(tk2dUIItem item)
    { 
     
        
    
    }


    void onUpItem(tk2dUIItem item) { 
          
        
     }

    /// <summary>
    /// Plays one note. A second raycast, limited to the "down" layer within 200 units, reads the
    /// zone's name as a 1-based clip index, so "t3" over zone "2" plays clip3s[1]. If no zone is
    /// hit, nothing happens.
    /// </summary>
    void onDownItem(tk2dUIItem item)
    { 
        int itemNum =int.Parse(item.gameObject.name.Replace("t", string.Empty));
        int downNum = 0;

        Ray ray= Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit rayHit;
        LayerMask mask = 1 << LayerMask.NameToLayer("down");
        if(Physics.Raycast(ray,out rayHit,200f,mask.value))  
        { 
            GameObject go = rayHit.collider.gameObject;
            downNum = int.Parse(go.name);
        }
        else
        {


            downNum = 0;
        }
         
        if (downNum == 0)
        {
            return;
        }
        item.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);

        // A new AudioSource per note lets notes overlap; waitToDestroy removes it 0.2 seconds
        // after the clip's length.
        AudioSource au = gameObject.AddComponent<AudioSource>();
        au.reverbZoneMix = 0;
        if (itemNum == 1)
        {
            au.clip = clip1s[downNum-1];
        }
        else if (itemNum == 2)
        {
            au.clip = clip2s[downNum-1];
        }
        else if (itemNum == 3)
        {
            au.clip = clip3s[downNum-1];
        }
        else if (itemNum == 4)
        {
            au.clip = clip4s[downNum-1];
        }
        else if (itemNum == 5)
        {
            au.clip = clip5s[downNum-1];
        }
        else if (itemNum == 6)
        {
            au.clip = clip6s[downNum-1];
        }
        au.Play();
           StartCoroutine(waitToDestroy(au));
        GameObject yinfu = Instantiate(yinfuInstantiate);
        // Integer Random.Range excludes its upper bound, so the sprite name is 1–4 followed by
        // "0001" (e.g. "20001") and the tilt is −20 to 19 degrees.
        yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1,5)+"0001");
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        Vector3 vv = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        vv.z = 0;
        yinfu.transform.position = vv;
        
        // SetSpeedBased turns the second argument into a speed, so the note rises 2–4 units at 2–3
        // units per second and is then destroyed.
        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2.0f, 3.0f)).SetSpeedBased(true).SetRelative(true).OnComplete(()=>{
            Destroy(yinfu);
        });

        
    }




    IEnumerator waitToDestroy(AudioSource au)
    {
        yield return new WaitForSeconds(au.clip.length + 0.2f);
        Destroy(au);
    }



    /// <summary>
    /// Opens the "fanhui" dialog with the banner hidden and prompts blocked. "close" restores both,
    /// and "quit" loads the menu scene.
    /// </summary>
    void onButtonHome() { 
       AudioManagerScript.getInstance().playButton();
       ADControl.getInstance().hideBanner(true);
       ADControl.getInstance().IsCanShowRest = false;
       ADControl.getInstance().IsShow = true;
       GameObject panelExit =Instantiate(panelExitInstantiate);
       panelExit.GetComponent<PanelExit>().initDelegate("fanhui",(paras,paras2)=>{
           ADControl.getInstance().IsShow = false;
          if(paras.Equals("close")){
             ADControl.getInstance().showBanner(ADALIGN.TOP);
             ADControl.getInstance().IsCanShowRest = true;

             Destroy(panelExit);
          }else if(paras.Equals("quit")){
              // Unsubscribe before leaving so ADControl stops calling onPanelRestShow on this
              // panel after the scene changes.
              ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
            Application.LoadLevel("menu");

          }

       
       });
    
    }
 
    /// <summary>
    /// Drops the rest-prompt subscription before loading "game7_1", for the same reason as
    /// onButtonHome.
    /// </summary>
    void onButtonMode()
    { 
      AudioManagerScript.getInstance().playButton();
      ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
      Application.LoadLevel("game7_1");
    
    }




#region utils
    public GameObject panelPayInstantiate;

#endregion
}
