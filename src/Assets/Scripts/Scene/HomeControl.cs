/*
 * Runs a home screen on which taps play sounds, start tweens and choose the next scene. Start
 * registers with keyMonitor, starts background music, loops the role1 and role3 animations, shows
 * productIconButton when Exchange asks for it, and sends "UTAshowTableScreen" to the
 * "Android"-tagged object. Update pulses the alpha of three sprites. onPiano, onMuqin and onGu
 * lock the screen and store Exchange.home and Exchange.SceneName. onGoScene then clears
 * Exchange.home and loads the stored scene name, so one of those three must run before it. The
 * tree and role handlers spawn short-lived tweened copies or play clips that reset themselves.
 */
using UnityEngine;
using DG.Tweening;

public class HomeControl : MonoBehaviour
{
	public GameObject yeziInstantiate;
	public GameObject yeziPos;
	public GameObject beeInstantiate;
	public GameObject beePos;
	public GameObject butterflyInstantiate;
	public GameObject butterflyPos;
	public GameObject t1;
	public GameObject t2;
	public GameObject role1;
	public GameObject role2;
	public GameObject role3;
	public tk2dSprite sprite1;
	public tk2dSprite sprite2;
	public tk2dSprite sprite3;
	public GameObject[] yinfus;
	public GameObject productIconButton;

	/// <summary>
	/// Collects frame time so that Update steps the alphas once every 0.05 seconds.
	/// </summary>
	float deltaTime = 0;
	float deltaTime2 = 0;
	/// <summary>
	/// The starting alphas are offset by 0.5, so the three sprites pulse out of phase.
	/// </summary>
	float alpha1 = 0f;
	float alpha2 = 0.5f;
	float alpha3 = 1f;
	/// <summary>
	/// The step added each tick. Update flips its sign at the bounds.
	/// </summary>
	float value1 = 0.02f;
	float value2 = 0.02f;
	float value3 = 0.02f;
	int soundNum = 0;

	// Use this for initialization
	void Start ()
	{
		keyMonitor.getInstance ().CurrentReceiver = gameObject;

		AudioManagerScript.getInstance ().playBG (true);
		AudioManagerScript.getInstance ().playEffect (1, false);

		// This sets the shared default clips to Loop before playing them. onGoScene sets them back
		// to Once before leaving the scene.
		role1.GetComponent<tk2dSpriteAnimator> ().DefaultClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
		role1.GetComponent<tk2dSpriteAnimator> ().Play ();
		role3.GetComponent<tk2dSpriteAnimator> ().DefaultClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
		role3.GetComponent<tk2dSpriteAnimator> ().Play ();

		if (Exchange.isShowProductIcon) {
			productIconButton.SetActive (true);
		} else {
			productIconButton.SetActive (false);
		}

		if (!Exchange.isPlayMovie) {
			Exchange.isPlayMovie = true;
		}
		// FindGameObjectWithTag returns null when no object has the "Android" tag, and SendMessage
		// on null would then throw.
		GameObject.FindGameObjectWithTag ("Android").SendMessage ("UTAshowTableScreen", "home");
	}

	void OnEnable ()
	{
		// Handlers are added here and removed in OnDisable, so re-enabling the object never
		// attaches onYinfu twice. The index i - 1 covers every element.
		for (int i = 1; i <= yinfus.Length; i++) {
			yinfus [i - 1].GetComponent<tk2dButton> ().ButtonDownEvent += onYinfu; 
		}
	}

	void OnDisable ()
	{
		for (int i = 1; i <= yinfus.Length; i++) {
			yinfus [i - 1].GetComponent<tk2dButton> ().ButtonDownEvent -= onYinfu; 
		}
	}

	void onYinfu (tk2dButton source)
	{
		AudioManagerScript.getInstance ().playYinfu ();
		// Disabling the button stops repeated presses from starting overlapping fades until the
		// second tween re-enables it.
		source.gameObject.GetComponent<tk2dButton> ().enabled = false;
		// DOScale works here as a 1-second timer. Each OnUpdate takes 0.02 alpha, so the total
		// fade depends on the frame count: about 60 updates at 60 fps, 1.2 in all. The second
		// tween adds the same amount per frame.
		source.transform.DOScale (new Vector3 (1f, 1f, 1f), 1f).OnUpdate (() => {
			source.gameObject.GetComponent<tk2dSprite> ().color -= new Color (0f, 0f, 0f, 0.02f);
		}).OnComplete (() => {
			source.transform.DOScale (new Vector3 (1f, 1f, 1f), 1f).OnUpdate (() => {
				source.gameObject.GetComponent<tk2dSprite> ().color += new Color (0f, 0f, 0f, 0.02f);
			}).OnComplete (() => {
				source.gameObject.GetComponent<tk2dButton> ().enabled = true;	
			});
		});

	}

	void onPiano ()
	{
		// No scene loads here. The name stored below is loaded later by onGoScene.
		LockScreen.getInstance ().lockAll ();
		AudioManagerScript.getInstance ().playEffect (4, false);
		Exchange.home = gameObject;
		Exchange.SceneName = "pianoFree";
		AudioManagerScript.getInstance ().playScenePiano ();
		AudioManagerScript.getInstance ().playBG (false);
	}

	void onMuqin ()
	{
        AudioManagerScript.getInstance().playEffect(3, false);
		LockScreen.getInstance ().lockAll ();
		Exchange.home = gameObject;
		Exchange.SceneName = "muQinFree";
		AudioManagerScript.getInstance ().playSceneMuqin ();
		AudioManagerScript.getInstance ().playBG (false);
	}

	void onGu ()
	{
		AudioManagerScript.getInstance ().playEffect (2, false);
		LockScreen.getInstance ().lockAll ();
		Exchange.home = gameObject;
		Exchange.SceneName = "gu";
		AudioManagerScript.getInstance ().playSceneGu ();
		AudioManagerScript.getInstance ().playBG (false);
	}

	// Update is called once per frame
	void Update ()
	{
		deltaTime += Time.deltaTime;

		// Example for alpha1, starting at 0 with a step of +0.02: after about 101 ticks (about 5
		// seconds) it passes 2 and the step turns negative. It then falls until it drops below 0.
		// The bounds are checked after the color is set, so the sprite briefly gets a value just
		// past either bound.
		if (deltaTime >= 0.05f) {
			// Resetting to 0 instead of subtracting 0.05 drops leftover time, so each frame makes
			// at most one step.
			deltaTime = 0;
			alpha1 += value1; 
			sprite1.color = new Color (1, 1, 1, alpha1);
			alpha2 += value2; 
			sprite2.color = new Color (1, 1, 1, alpha2);
			alpha3 += value3; 
			sprite3.color = new Color (1, 1, 1, alpha3);

			if (alpha1 > 2) {
				value1 = -0.02f; 
			} else if (alpha1 < 0) {
				value1 = 0.02f; 
			}
			if (alpha2 > 2) {
				value2 = -0.02f; 
			} else if (alpha2 < 0) {
				value2 = 0.02f; 
			}

			if (alpha3 > 2) {
				value3 = -0.02f; 
			} else if (alpha3 < 0) {
				value3 = 0.02f; 
			}


		}
	}

	void onKeyCode (KeyCode kc)
	{
		// Escape only sends "UTAshowExitAD" to the "Android"-tagged object. Other keys are
		// ignored.
		if (kc == KeyCode.Escape) {
			GameObject.FindGameObjectWithTag ("Android").SendMessage ("UTAshowExitAD", string.Empty);
		}
	}

	void onGoScene ()
	{
		Exchange.home = null;
		// The animations are stopped and their wrap modes are set to Once before LoadLevel, which
		// undoes what Start set up.
		role1.GetComponent<tk2dSpriteAnimator> ().Stop ();
		role3.GetComponent<tk2dSpriteAnimator> ().Stop ();
		role1.GetComponent<tk2dSpriteAnimator> ().DefaultClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
		role3.GetComponent<tk2dSpriteAnimator> ().DefaultClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
		Application.LoadLevel (Exchange.SceneName);
	}

	void onTree1 ()
	{
		AudioManagerScript.getInstance ().playTree ();

		AudioManagerScript.getInstance ().playFall ();
		// DOKill(true) completes any running tween on t1 so punches never stack. The TweenRotation
		// stays off until the punch completes.
		t1.transform.DOKill (true);
		t1.GetComponent<TweenRotation> ().enabled = false;
		t1.transform.DOPunchRotation (new Vector3 (0f, 0f, 3f), 0.5f, 10, 1f).OnComplete (() => {
			t1.GetComponent<TweenRotation> ().enabled = true;
		});

		GameObject go = Instantiate (yeziInstantiate) as GameObject;
		// Instantiate gives the copy no parent, so local and world coordinates match. The tweens
		// below mix position and local moves for that reason.
		go.transform.position = yeziPos.transform.position + new Vector3 (Random.Range (-0.8f, 0.1f), 0f, 0f);
		go.transform.eulerAngles = new Vector3 (0f, 0f, Random.Range (0, 360));
		go.transform.DOLocalMoveY (-1.58f, 1f, false).SetEase (Ease.OutBounce);
		float posX = go.transform.position.x;

		// Random.Range(1, 3) with ints returns 1 or 2, a 50/50 choice. This branch spins the copy
		// clockwise and drifts it 1.6 to the right. It fades by 0.03 per update once it is 0.5
		// past its start, and the copy is destroyed when the move finishes.
		if (Random.Range (1, 3) == 1) {
			go.transform.DORotate (new Vector3 (0f, 0f, -360f), 2f, RotateMode.LocalAxisAdd).SetLoops (-1, LoopType.Restart);
			go.transform.DOLocalMoveX (go.transform.position.x + 1.6f, 2f, false).SetDelay (0.4f).OnUpdate (() => {
				if (go.transform.position.x >= posX + 0.5f) {
					go.GetComponent<tk2dSprite> ().color -= new Color (0f, 0f, 0f, 0.03f);
				}
			}).OnComplete (() => {
				Destroy (go);
			});
		} else {
			// This mirror branch spins the copy the other way and drifts it 1.3 to the left.
			// Fading starts 0.3 past its start.
			go.transform.DORotate (new Vector3 (0f, 0f, 360f), 2f, RotateMode.LocalAxisAdd).SetLoops (-1, LoopType.Restart);
			go.transform.DOLocalMoveX (go.transform.position.x - 1.3f, 2f, false).SetDelay (0.4f).OnUpdate (() => {
				if (go.transform.position.x <= posX - 0.3f) {
					go.GetComponent<tk2dSprite> ().color -= new Color (0f, 0f, 0f, 0.03f);
				}
			}).OnComplete (() => {
				Destroy (go);
			});
		}
	}

	void onTree2 ()
	{
		AudioManagerScript.getInstance ().playTree ();
		t2.transform.DOPunchRotation (new Vector3 (0f, 0f, 3f), 0.5f, 10, 1f);
	}

	void onTree3 ()
	{
		AudioManagerScript.getInstance ().playCaocong ();
		AudioManagerScript.getInstance ().playBee ();
		GameObject go = Instantiate (beeInstantiate) as GameObject;
		// The copy rises 1.5 to 2 and shifts sideways by up to 1.5. The child "bee" starts fading
		// after 1 second, and the whole copy is destroyed when that 1.5-second fade completes,
		// which can be before the move ends.
		go.transform.localPosition = beePos.transform.position + new Vector3 (Random.Range (-0.5f, 0.5f), 0f, 0f);
		go.transform.DOLocalMove (new Vector3 (go.transform.position.x + Random.Range (-1.5f, 1.5f), go.transform.position.y + Random.Range (1.5f, 2f), 0f), Random.Range (1.5f, 2f), false);
		GameObject beeB = go.transform.FindChild ("bee").gameObject;
		beeB.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.5f).SetDelay (1f).OnUpdate (() => {
			beeB.GetComponent<tk2dSprite> ().color -= new Color (0f, 0f, 0f, 0.03f);
		}).OnComplete (() => {
			Destroy (go);
		}); 
	}

	void onTree4 ()
	{
		AudioManagerScript.getInstance ().playCaocong ();
		AudioManagerScript.getInstance ().playButterFly ();
		GameObject go = Instantiate (butterflyInstantiate) as GameObject;
		// Same pattern as onTree3, using the "butterfly" child.
		go.transform.localPosition = butterflyPos.transform.position + new Vector3 (Random.Range (-0.5f, 0.5f), 0f, 0f);
		go.transform.DOLocalMove (new Vector3 (go.transform.position.x + Random.Range (-1.5f, 1.5f), go.transform.position.y + Random.Range (1.5f, 2f), 0f), Random.Range (1.5f, 2f), false);
		GameObject butterflyB = go.transform.FindChild ("butterfly").gameObject;
		butterflyB.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.5f).SetDelay (1f).OnUpdate (() => {
			butterflyB.GetComponent<tk2dSprite> ().color -= new Color (0f, 0f, 0f, 0.03f);
		}).OnComplete (() => {
			Destroy (go);
		}); 
	}

	void onRole3 ()
	{
		AudioManagerScript.getInstance ().playShame ();
		role3.GetComponent<tk2dSpriteAnimator> ().Play ("smile");

		// Removing before adding keeps one subscription however often the role is tapped.
		role3.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted -= onAnimationCompleted;
		role3.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted += onAnimationCompleted;
	}

	void onRole2 ()
	{
		AudioManagerScript.getInstance ().playSmile ();
		role2.GetComponent<tk2dSpriteAnimator> ().Play ("smile");
		role2.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted -= onAnimationCompleted;
		role2.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted += onAnimationCompleted;
	}

	void onAnimationCompleted (tk2dSpriteAnimator an, tk2dSpriteAnimationClip ac)
	{
		// Returns whichever animator finished to its "normal" clip.
		an.GetComponent<tk2dSpriteAnimator> ().Play ("normal");
	}

	void onProduct ()
	{
		// Only forwards "UTAshowIconList" to the "Android"-tagged object.
		GameObject.FindGameObjectWithTag ("Android").SendMessage ("UTAshowIconList");
	}
}
