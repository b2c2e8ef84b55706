/*
 * Runs a drum game with eight buttons. init picks one of them at random as the target and places
 * the pulsing gu sprite on it, with a color and scale for that key. onButton plays that key's drum
 * sound on every press and shows a colored effect for 0.4 s. Only a hit on the target animates the
 * roles, counts toward a celebration and picks a new target. After 20 hits onCheer shows fireworks
 * with input locked. Other handlers react to taps on the trees and roles, and Escape loads the
 * home scene.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class PanelGu : MonoBehaviour {

	public GameObject lihua1;
	public GameObject lihua2;
	public GameObject[] buttons;
	public GameObject guTXInstantiate;
	public GameObject t1;
	public GameObject t3;
	public GameObject t4;
	public GameObject tree1;
	public GameObject tree2;
	public GameObject panel_buttons;
	public GameObject role1;
	public GameObject role2;

	public GameObject touchInstantiate;
	public GameObject timer;
	
	/// <summary>
	/// Counts correct hits since the last celebration; it returns to 0 at 20.
	/// </summary>
	private int touchButtonCount;
	private int currentKey;
	public GameObject gu;
	/// <summary>
	/// Keeps Update from tinting gu until init has set des.
	/// </summary>
	private bool isChange ;
	private Color des;
	void Start () {
		AudioManagerScript.getInstance ().playEffect (7, true);
		// Makes this object the receiver of key input, so that onKeyCode gets Escape.
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
		transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
		init ();
		GameObject.FindGameObjectWithTag ("Android").SendMessage ("UTAshowTableScreen", "play");
	}
	void init(){
		isChange = false;
		// The integer Range excludes its top value, so the key is 1 to 8; it is a 1-based index
		// into buttons.
		currentKey = UnityEngine.Random.Range (1, 9);
		gu.transform.position = buttons [currentKey - 1].transform.position;
		if (currentKey == 1) {
			des = new Color (131.0f/255.0f,111.0f/255.0f,1);
			gu.transform.localScale = new Vector3(0.68f,0.68f,1);
			gu.transform.position += new Vector3(0,-0.06f,0);
		} else if (currentKey == 2) {
			des = Color.green;
			gu.transform.localScale = new Vector3(0.71f,0.71f,1);
		} else if (currentKey == 3) {
			des = Color.red;
			gu.transform.localScale = new Vector3(0.73f,0.73f,1);
			gu.transform.position += new Vector3(-0.0529f,-0.0453f,0);
		} else if (currentKey == 4) {
			des = Color.cyan;
			gu.transform.localScale = new Vector3(0.65f,0.65f,1);
			gu.transform.position += new Vector3(0,-0.055f,0);
		} else if (currentKey == 5) {
			des =new Color (160.0f/255.0f,32.0f/255.0f,240.0f/255.0f);
			gu.transform.localScale = new Vector3(1,1,1);
			gu.transform.position += new Vector3(0,-0.074f,0);
		} else if (currentKey == 6) {
			des = Color.yellow;
			gu.transform.localScale = new Vector3(0.8f,0.8f,1);
		} else if (currentKey == 7) {
			des = Color.yellow;
			gu.transform.localScale = new Vector3(0.7f,0.7f,1);
		} else if (currentKey == 8) {
			des = Color.yellow;
			gu.transform.localScale = new Vector3(0.9f,0.9f,1);
		}
		// The scale for each key is multiplied by the screen factor afterwards, so the per-key
		// values stay in design units.
		gu.transform.localScale *= UIadaptation.getXY ().y;
		isChange = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(isChange == true){
			// PingPong runs 0→1→0 over 2 seconds, so gu fades from des to white and back without
			// stopping.
			float  right = Mathf.PingPong(Time.time, 1);
			gu.GetComponent<tk2dSprite>().color = Color.Lerp (des, Color.white,right);
		}
	}
	void OnEnable(){
		// Subscribes here and unsubscribes in OnDisable, so that a disable followed by an enable
		// does not add the handler twice.
		for(int i = 1;i<=8;i++){
			buttons[i-1].GetComponent<tk2dButton>().ButtonDownEvent += onButton;
		}
	}
	void OnDisable(){
		for(int i = 1;i<=8;i++){
			buttons[i-1].GetComponent<tk2dButton>().ButtonDownEvent -= onButton;
		}
	}
	private void onButton(tk2dButton source){
		// Button objects must be named "1" through "8"; any other name makes int.Parse throw.
		int key =int.Parse(source.gameObject.name);
		if(this.currentKey == key){
			role1.GetComponent<tk2dSpriteAnimator>().Play();
			role2.GetComponent<tk2dSpriteAnimator>().Play();
			touchButtonCount++;
			// For example, the 20th correct hit resets the count to 0 and calls onCheer before a
			// new target is picked.
			if(touchButtonCount >= 20){
				touchButtonCount = 0;
				onCheer();
				
			}
			// The new target is random, so it can be the same button again.
			init();
		}
		AudioManagerScript.getInstance ().playGu (key);
		// This runs for every press, whether or not it hit the target.
		GameObject	txGO = Instantiate(guTXInstantiate,buttons [key- 1].transform.position ,gameObject.transform.rotation);
		if (key == 1) {
			txGO.transform.GetComponent<tk2dSprite>().color = new Color (131.0f/255.0f,111.0f/255.0f,1);
			txGO.transform.localScale = new Vector3(1,1,1);
		} else if (key == 2) {
			txGO.transform.GetComponent<tk2dSprite>().color =Color.green;
			txGO.transform.localScale = new Vector3(1,1,1);
		} else if (key == 3) {
			role2.GetComponent<tk2dSpriteAnimator>().Play();
			// Finishing the earlier hop first puts role2 back at its start, so hops in quick
			// succession do not drift.
			role2.transform.DOKill(true);
			role2.transform.DOLocalMoveY(1.44f,0.2f).SetLoops(2,LoopType.Yoyo);
			txGO.transform.GetComponent<tk2dSprite>().color =Color.red;
			txGO.transform.localScale = new Vector3(1.05f,1.05f,1);
		} else if (key == 4) {
			txGO.transform.GetComponent<tk2dSprite>().color =Color.cyan;
			txGO.transform.localScale = new Vector3(0.9f,0.9f,1);
		} else if (key == 5) {
			txGO.transform.GetComponent<tk2dSprite>().color =new Color (160.0f/255.0f,32.0f/255.0f,240.0f/255.0f);
			txGO.transform.localScale = new Vector3(1.4f,1.4f,1);
			txGO.transform.position-=new Vector3(0,0.1f,0);
		} else if (key == 6) {
			txGO.transform.GetComponent<tk2dSprite>().color =Color.yellow;
			txGO.transform.localScale = new Vector3(1.3f,1.3f,1);
			t1.transform.DOPunchRotation(new Vector3(0,0,2),2.0f,4,1);
		} else if (key == 7) {
			txGO.transform.GetComponent<tk2dSprite>().color =Color.yellow;
			txGO.transform.localScale = new Vector3(1.04f,1.04f,1);
			t3.transform.DOPunchRotation(new Vector3(0,0,3),1.5f,3,1);
		} else if (key == 8) {
			txGO.transform.GetComponent<tk2dSprite>().color =Color.yellow;
			txGO.transform.localScale = new Vector3(1.43f,1.43f,1);
			t4.transform.DOPunchRotation(new Vector3(0,0,2),3.0f,5,1);
		}
		txGO.transform.localScale *= UIadaptation.getXY ().y;
		// Each effect removes itself after 0.4 s.
		Destroy(txGO,0.4f);
	}
	void onCheer () {
		LockScreen.getInstance ().lockAll ();
		AudioManagerScript.getInstance().playCheer ();
		AudioManagerScript.getInstance().playPao ();
		lihua1.SetActive(true);
		lihua2.SetActive(true);
		lihua1.GetComponent<tk2dSpriteAnimator> ().StopAndResetFrame ();
		lihua2.GetComponent<tk2dSpriteAnimator> ().StopAndResetFrame ();
		lihua1.GetComponent<tk2dSpriteAnimator> ().Play();
		lihua2.GetComponent<tk2dSpriteAnimator> ().Play();
		// timer's scale tween works only as a clock: after a 1 s delay it lowers the alpha of both
		// fireworks by 0.02 on each update for 2 s, and then restores white and hides them for the
		// next celebration.
		timer.transform.DOScale (1, 2).SetDelay (1).OnUpdate (() => {
			lihua1.GetComponent<tk2dSprite>().color -= new Color(0,0,0,0.02f);
			lihua2.GetComponent<tk2dSprite>().color -= new Color(0,0,0,0.02f);
		}).OnComplete (() => {
			lihua1.GetComponent<tk2dSprite>().color = Color.white;
			lihua2.GetComponent<tk2dSprite>().color = Color.white;
			lihua1.SetActive(false);
			lihua2.SetActive(false);
		});
		// This parallel 2 s rotation tween on timer unlocks input, which can happen before the
		// fade above ends.
		timer.transform.DORotate (Vector3.zero, 2, RotateMode.Fast).OnComplete (() => {
			LockScreen.getInstance ().unlockAll ();
		});
	}
	void onMenu(){
		AudioManagerScript.getInstance().onButton ();
		Application.LoadLevel ("home");
	}
	private void onKeyCode (KeyCode kc) {
		if (kc == KeyCode.Escape) {
			onMenu();
		}
	}
	void onTree1 () {
		AudioManagerScript.getInstance().playTree ();
		tree1.transform.DOKill (true);
		// TweenRotation is turned off during the punch so the two rotations do not fight, and it
		// is turned back on when the punch ends.
		tree1.GetComponent<TweenRotation> ().enabled = false;
		tree1.transform.DOPunchRotation(new Vector3(0,0,3),0.5f,10,1).OnComplete(() => {
			tree1.GetComponent<TweenRotation> ().enabled = true;
		});
	}
	void onTree2 () {
		AudioManagerScript.getInstance().playTree ();
		tree2.transform.DOPunchRotation(new Vector3(0,0,3),0.5f,10,1).OnComplete(() => {
		});
	}
	void onRole1 () {
		AudioManagerScript.getInstance ().playShame ();
		role1.GetComponent<tk2dSpriteAnimator> ().Play ("smile");
		// Removing the handler before adding it keeps a single subscription, however often role1
		// is tapped.
		role1.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted -= onAnimationCompleted;
		role1.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted += onAnimationCompleted;
	}
	void onAnimationCompleted (tk2dSpriteAnimator an, tk2dSpriteAnimationClip ac) {
		// Sets the "normal" clip and then stops on frame 1, so the role rests on a still pose.
		an.GetComponent<tk2dSpriteAnimator> ().Play ("normal");
		an.GetComponent<tk2dSpriteAnimator> ().Stop ();
		an.GetComponent<tk2dSpriteAnimator> ().SetFrame (1);
	}
}
