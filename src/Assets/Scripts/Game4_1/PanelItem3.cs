/*
 * Runs a drag-together puzzle. open(n) keeps panel "s"+n and destroys the other panels, then cuts
 * the panel's sprite with SpriteSlicer2D along lines given by marker pairs "d1"/"d2", "d3"/"d4"
 * and so on. Each resulting piece gets a tk2d drag item and a push toward a random marker. Object
 * names carry the state: "piece" is loose, "parent" is the root of a group, and "child" is
 * attached to a root. onDownItem starts a drag and makes the pressed object the root of its group.
 * onUpItem snaps a drop onto a nearby piece. When one root holds every other piece, onCheck moves
 * it home, shows the finished item and sends "onPieceDone" to the parent transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class PanelItem3 : MonoBehaviour {

	public GameObject yinfuInstantiate;
	public GameObject[] item;
	/// <summary>
	/// Holds every slice created by open; a value turns false once that piece is attached as a
	/// child, and Count is the total onCheck compares against.
	/// </summary>
	private Dictionary<GameObject, bool> piece = new Dictionary<GameObject, bool>();
	private bool isPiece = true;
	private int currentItem;
	private List<Vector3> listPos = new List<Vector3>();

	public GameObject starInstantiate;
	
	// Use this for initialization
	void Start () {
		// Start needs every "s1" to "sN" (N = item.Length) and records their local positions
		// before open can destroy the unused ones.
		for(int i = 1; i <= item.Length; i++){
			GameObject panel = transform.Find("s"+i).gameObject;
			listPos.Add(panel.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void open(int currentItem){
		this.currentItem = currentItem;
		for(int i = 1; i <= item.Length; i++){
			if(i == currentItem){
				stop(i);
				item[i-1].SetActive(false);
			}else{
				stop(i);
				item[i-1].SetActive(false);
			}
		}

		for(int i = 1; i <= item.Length; i++){
			GameObject panel = transform.Find("s"+i).gameObject;
			if(i == currentItem){
				panel.SetActive(true);

				int index1 = 1;
				int index = 1;

				List<cutLine> listLine = new List<cutLine>();

				// Markers are taken two at a time until the first missing one, so d1 to d5 give
				// the lines d1-d2 and d3-d4.
				while(true){
					Transform d1 = panel.transform.Find("d"+index1);
					Transform d2 = panel.transform.Find("d"+(index1+1));
					
					if(d1 != null && d2 != null){
						
						cutLine line = new cutLine();
						line.vStart = d1.position;
						line.vEnd = d2.position;
						listLine.Add(line);
						
						index1+=2;
					}else{
						break;
					}
					index++;
				}
				
				List<SpriteSlicer2DSliceInfo> listInfo = new List<SpriteSlicer2DSliceInfo>();
				
				// Only the last cut passes listInfo by ref, and the pieces registered below are
				// the child objects listed in it.
				for(int m = 1; m <= listLine.Count; m++){
					if(m != listLine.Count){
						SpriteSlicer2D.SliceAllSprites(listLine[m-1].vStart,listLine[m-1].vEnd);
					}else{
						SpriteSlicer2D.SliceAllSprites(listLine[m-1].vStart,listLine[m-1].vEnd,true,ref listInfo);
					}
				}
				
				listLine.Clear();
				listLine = null;
				
				Debug.Log(listInfo.Count);
				
				if(listInfo.Count > 0){
					for (int k = 1; k <= listInfo.Count; k++) {
							
						for (int j = 1; j <= listInfo[k-1].ChildObjects.Count; j++) {
							// Gravity is off and rotation frozen so pieces drift without falling
							// or spinning; the name "piece" and the "touch" layer are what
							// onDownItem expects.
							piece.Add(listInfo[k-1].ChildObjects[j-1],true);
							listInfo[k-1].ChildObjects[j-1].GetComponent<Rigidbody2D>().gravityScale = 0;
							listInfo[k-1].ChildObjects[j-1].GetComponent<Rigidbody2D>().freezeRotation = true;
							listInfo[k-1].ChildObjects[j-1].name = "piece";

							tk2dUIItem ui = listInfo[k-1].ChildObjects[j-1].AddComponent<tk2dUIItem>();
							ui.OnDownUIItem += onDownItem; 
							ui.OnReleaseUIItem += onUpItem;
							listInfo[k-1].ChildObjects[j-1].AddComponent<tk2dUIDragItem>();
							listInfo[k-1].ChildObjects[j-1].gameObject.layer = LayerMask.NameToLayer("touch");
						}
					}
				}

				listInfo.Clear();
				listInfo = null;

				float angleStep = 360/(float)(piece.Count);
				float totalAngle = 0;

				int index2 = 0;

				List<int> listIndex = new List<int>();
				// Each piece draws a marker number from 1 to piece.Count without replacement, so 4
				// pieces need markers d1 to d4 to exist.
				for(int ii = 1; ii <= piece.Count; ii++){
					listIndex.Add(ii);
				}

				foreach (GameObject ys in piece.Keys) {


					index2 ++;


					int randomIndex = UnityEngine.Random.Range(0, listIndex.Count);

					Vector3 direction = panel.transform.Find("d"+listIndex[randomIndex]).position-ys.transform.position;
					listIndex.RemoveAt(randomIndex);

					direction = direction.normalized;
					direction.z = 0;
					totalAngle += angleStep;
					// A force of magnitude 4 toward the marker, applied at this panel's position,
					// would add torque, but the frozen rotation keeps pieces upright.
					ys.GetComponent<Rigidbody2D>().AddForceAtPosition(direction*4, transform.position);
				}
				listIndex = null;
			}else{
				panel.SetActive(false);
				Destroy(panel);
			}
		}
	}

	private void stop(int currentItem){
		switch(currentItem){
		case 1:
			break;
		case 2:
			break;
		case 3:
			break;
		default:
			break;
		}
	}

	private void play(int currentItem){
		// Spawns a note under item[currentItem-1] at a random local offset (the same range for
		// items 1 to 3) that floats up and is destroyed.
		GameObject yinfu = Instantiate(yinfuInstantiate);
		yinfu.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles = new Vector3(0,0,UnityEngine.Random.Range(-20,20));

		yinfu.transform.parent = item[currentItem - 1].transform;

		switch(currentItem){
		case 1:
			yinfu.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2f,0.6f),UnityEngine.Random.Range(-1.1f,0.27f),0);
			break;
		case 2:
			yinfu.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2f,0.6f),UnityEngine.Random.Range(-1.1f,0.27f),0);
			break;
		case 3:
			yinfu.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2f,0.6f),UnityEngine.Random.Range(-1.1f,0.27f),0);
			break;
		default:
			break;
		}

		yinfu.transform.DOLocalMoveY(UnityEngine.Random.Range(2f,4f),UnityEngine.Random.Range(2f,3f)).SetSpeedBased().SetRelative().OnComplete(()=>{
			Destroy(yinfu);
		});
	}
	
	private void onDownItem(tk2dUIItem item){
		if(item.GetComponent<SlicedSprite>()){
			// Setting the body Static stops it at once, because Destroy takes effect only at the
			// end of the frame.
			item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
			Destroy(item.GetComponent<SlicedSprite>());
			Destroy(item.GetComponent<Rigidbody2D>());
		}
		item.gameObject.layer = LayerMask.NameToLayer("touch");

		if(item.gameObject.name.Equals("parent")){
			// While dragged, a group draws at order -10; onUpItem sets -19, so the held group is
			// drawn above resting pieces.
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
			for(int i = 1; i <= item.transform.childCount; i++){
				item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder = -10;
				item.transform.GetChild(i-1).gameObject.layer = LayerMask.NameToLayer("touch");
				if(item.transform.GetChild(i-1).GetComponent<SlicedSprite>()){
					item.transform.GetChild(i-1).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
					Destroy(item.transform.GetChild(i-1).GetComponent<SlicedSprite>());
					Destroy(item.transform.GetChild(i-1).GetComponent<Rigidbody2D>());
				}
			}
			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
		}else if(item.gameObject.name.Equals("piece")){
			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
		}else{
			// Pressing a child makes it the root: with root A holding B and C, pressing B moves B
			// under this panel, then C and A under B, and renames A "child" and B "parent".
			Transform parent = item.transform.parent;
			parent.gameObject.name = "child";
			item.transform.parent = transform;
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
			parent.GetComponent<MeshRenderer>().sortingOrder = -10;
			parent.gameObject.layer = LayerMask.NameToLayer("touch");
			if(parent.GetComponent<SlicedSprite>()){
				parent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
				Destroy(parent.GetComponent<SlicedSprite>());
				Destroy(parent.GetComponent<Rigidbody2D>());
			}
			if(parent.childCount > 0){
				// Children are copied out first because reparenting them while looping would shift
				// the GetChild indices.
				List<GameObject> listChild = new List<GameObject>();
				for (int i = 1; i <= parent.childCount; i++) {
					parent.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder = -10;
					listChild.Add(parent.GetChild(i-1).gameObject);
				}
				for (int i = 1; i <= listChild.Count; i++) {
					listChild[i-1].transform.parent = item.transform;
					listChild[i-1].gameObject.layer = LayerMask.NameToLayer("touch");
					if(listChild[i-1].GetComponent<SlicedSprite>()){
						listChild[i-1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						Destroy(listChild[i-1].GetComponent<SlicedSprite>());
						Destroy(listChild[i-1].GetComponent<Rigidbody2D>());
					}
				}
				listChild.Clear();
				listChild = null;
			}
			parent.parent = item.transform;
			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.gameObject.name = "parent";
		}
	}
	/// <summary>
	/// Only the first other piece not named "child" within 0.5 world units is used, and the break
	/// stops the scan there.
	/// </summary>
	private void onUpItem(tk2dUIItem item){
		if(item.GetComponent<tk2dUIDragItem>()){
			item.GetComponent<tk2dUIDragItem>().ButtonRelease();
			item.GetComponent<MeshRenderer>().sortingOrder = -19;
			if(item.transform.childCount > 0){
				for(int i = 1; i <= item.transform.childCount; i++){
					item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder = -19;
				}
			}
			Transform newParent = null;
			foreach (KeyValuePair<GameObject,bool> kvp in piece) {
				if(kvp.Key.Equals(item.gameObject)){
					continue;
				}
				if(kvp.Key.name.Equals("child")){
					continue;
				}
				if(Vector2.Distance(item.gameObject.transform.position,kvp.Key.transform.position) <= 0.5f){
					newParent = kvp.Key.transform;
					
					// The collider stays off while the piece glides in, so it can't be grabbed
					// mid-tween.
					item.GetComponent<Collider2D>().enabled = false;
					item.transform.parent = kvp.Key.transform;
					piece[item.gameObject] = false;
					item.gameObject.name = "child";
					newParent.gameObject.name = "parent";

					if(newParent.GetComponent<SlicedSprite>()){
						newParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						Destroy(newParent.GetComponent<SlicedSprite>());
						Destroy(newParent.GetComponent<Rigidbody2D>());
					}

					// Glides to the new root's centre at 5 units per second. It then plays a
					// sound, shows a star for one second and moves its own children up to
					// newParent, so every group stays one level deep.
					item.transform.DOLocalMove(Vector3.zero,5).SetSpeedBased().OnComplete(()=>{
						AudioManagerScript.getInstance().playFind();
						GameObject star = Instantiate(starInstantiate);
						star.transform.position = kvp.Key.transform.position;
						Destroy(star,1);
						

						item.GetComponent<Collider2D>().enabled = true;
						if(item.transform.childCount >0){
							List<GameObject> listChild = new List<GameObject>();
							for (int i = 1; i <= item.transform.childCount; i++) {
								listChild.Add(item.transform.GetChild(i-1).gameObject);
							}
							for (int i = 1; i <= listChild.Count; i++) {
								listChild[i-1].transform.parent = newParent;
							}
							listChild.Clear();
							listChild = null;
						}
						onCheck(newParent);
					});

					break;
				}
			}
		}
	}

	private void onCheck(Transform parent){
		// Because groups are flat, a root with piece.Count-1 children holds everything; with 6
		// pieces that is 5 children.
		if(parent.childCount == piece.Count-1){


			parent.DOLocalMove(listPos[currentItem-1],5).SetSpeedBased().OnComplete(()=>{
				item[currentItem-1].SetActive(true);
				parent.gameObject.SetActive(false);
				isPiece = false;
				transform.parent.SendMessage("onPieceDone");

			});
		}
	}
}
