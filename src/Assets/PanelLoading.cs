using UnityEngine;

// The loading panel, a prefab that the menu screen instantiates before a game scene loads.
// Root: PanelAnimation, PanelLoading; a child with a tk2dSpriteAnimator whose default clip is the loading animation.
public class PanelLoading : MonoBehaviour {

	public delegate void panelClose(string paras);

	public float loadingTime = 1.0f;

	private panelClose callBack;

	public void initDelegate(panelClose cb){
		callBack = cb;
	}

	void panelAnimationOver(){
		LockScreen.getInstance().lockAll();
		tk2dSpriteAnimator anim = GetComponentInChildren<tk2dSpriteAnimator>();
		if (anim != null) {
			anim.Play();
		}
		Invoke("onLoadingOver", loadingTime);
	}

	void onLoadingOver(){
		PanelMask.getInstance().unMaskAll();
		LockScreen.getInstance().unlockAll();
		if (callBack != null) {
			callBack("close");
		}
	}
}
