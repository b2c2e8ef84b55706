/*
 * Builds a drag-and-snap puzzle. Start records the local position of each child panel s1..sN. open
 * keeps only the chosen panel, cuts its sprites along marker pairs, and scatters the pieces with a
 * small force. The tk2d press and release handlers drag pieces and snap a released piece onto any
 * free piece within 0.5 units. onCheck then sees when every piece is joined under one parent,
 * moves that group home, shows the finished item and sends onPieceDone upward.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem5 : MonoBehaviour {

	public GameObject yinfuInstantiate;
	public GameObject[] item;
	private int currentItem;
	public GameObject starInstantiate;
	/// <summary>
	/// Holds each sliced piece, with the value true while it is loose and false once it has been
	/// snapped under another piece. Its Count is the total used by onCheck to detect completion.
	/// </summary>
	private Dictionary<GameObject,bool> piece=new Dictionary<GameObject, bool>();
	private bool isPiece=true;
	/// <summary>
	/// The home local position of each panel, so entry i-1 belongs to s{i}. onCheck moves the
	/// finished group back here.
	/// </summary>
	private List<Vector3> listPos=new List<Vector3>();
	// Use this for initialization
	void Start () {
		// Needs a child named s1 through s{item.Length}, or Find returns null and .gameObject
		// throws.
		for(int i=1;i<=item.Length;i++){
			GameObject panel=transform.Find("s"+i).gameObject;
			listPos.Add(panel.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Hides every finished-item object, then keeps only panel s{currentItem} and destroys the
	/// other panels. The kept panel's child markers d1, d2 and so on define both the cut lines and
	/// the scatter targets.
	/// </summary>
	private void open(int currentItem){
		this.currentItem=currentItem;
		//hide
		for(int i=1;i<=item.Length;i++){
			if(i==currentItem){
				stop(i);
                item[i - 1].SetActive(false);
			}else{
				stop(i);
				item[i-1].SetActive(false);
			}
		}
		//创造
		for(int i=1;i<=item.Length;i++){
			GameObject panel=transform.Find("s"+i).gameObject;
			if(i==currentItem){
				panel.SetActive(true);
				//init data
				List<cutLine> listLine=new List<cutLine>();
				int index=1;
				int count=1;
				// Pairs markers two at a time: with d1..d5, the lines are (d1,d2) and (d3,d4). At
				// index 5 the partner d6 is missing, so the loop stops and the odd d5 marker is
				// left unpaired.
				while(true){
					Transform start=panel.transform.Find("d"+index);
					Transform end=panel.transform.Find("d"+(index+1));
					if(start!=null && end!=null){
						cutLine line=new cutLine();
						line.vStart=start.position;
						line.vEnd=end.position;
						listLine.Add(line);
						index+=2;
					}else{
						break;
					}
					count++;
				}
				List<SpriteSlicer2DSliceInfo> listSlices=new List<SpriteSlicer2DSliceInfo>();
				// Only the last cut passes listSlices, so slice results are collected from that
				// call alone; the earlier cuts just split sprites.
				for(int j=1;j<=listLine.Count;j++){
					if(j!=listLine.Count){
						SpriteSlicer2D.SliceAllSprites(listLine[j-1].vStart,listLine[j-1].vEnd);
					}else{
						SpriteSlicer2D.SliceAllSprites(listLine[j-1].vStart,listLine[j-1].vEnd,true,ref listSlices);
					}
				}
				listLine.Clear();
                listLine = null;
				Debug.Log(listSlices.Count);
				if(listSlices.Count>0){
					for(int j=1;j<=listSlices.Count;j++){
						for(int w=1;w<=listSlices[j-1].ChildObjects.Count;w++){
							piece.Add(listSlices[j-1].ChildObjects[w-1],true);
							// Zero gravity and frozen rotation let pieces drift flat on the board
							// without falling or spinning.
							listSlices[j-1].ChildObjects[w-1].GetComponent<Rigidbody2D>().gravityScale=0;
							listSlices[j-1].ChildObjects[w-1].GetComponent<Rigidbody2D>().freezeRotation=true;
							listSlices[j-1].ChildObjects[w-1].name="piece";
							tk2dUIItem item;
							// Each piece becomes a tk2d UI item so presses and releases reach
							// onDownItem and onUpItem, and the drag component moves it.
							item=listSlices[j-1].ChildObjects[w-1].AddComponent<tk2dUIItem>();
							item.OnDownUIItem +=onDownItem;
							item.OnReleaseUIItem +=onUpItem;
							listSlices[j-1].ChildObjects[w-1].AddComponent<tk2dUIDragItem>();
							listSlices[j-1].ChildObjects[w-1].gameObject.layer=LayerMask.NameToLayer("touch");
						}
						
					}
				}
				listSlices.Clear();
                listSlices = null;
				//force
				float degrees=360f/piece.Count;
				float currentDegree=0;
				int indexPiece=0;
				// Holds the numbers 1..N, one per piece. Each piece draws one number at random and
				// removes it, so every piece aims at a different marker d1..dN. The panel must
				// therefore contain at least as many d markers as there are pieces.
				List<int> listIndex=new List<int>();
				for(int w=1;w<=piece.Count;w++){
					listIndex.Add(w);
				}
				foreach(GameObject key in piece.Keys){
					indexPiece++;
					int index1=Random.Range(0,listIndex.Count);
					Vector3 dir=panel.transform.Find("d"+(listIndex[index1])).position-key.transform.position;
					listIndex.RemoveAt(index1);
					dir=dir.normalized;
					dir.z=0;
					currentDegree+=degrees;
					// Pushes the piece toward its marker with magnitude 4, applied at this panel's
					// position.
					key.GetComponent<Rigidbody2D>().AddForceAtPosition(dir*4,transform.position);
				}
				listIndex=null;
			}else{
				panel.SetActive(false);
				Destroy(panel);
			}
		}
	}

	private void stop(int currentItem){
		if(currentItem==1){
		}else if(currentItem==2){

		}else if(currentItem==3){
		}
	}
	
	/// <summary>
	/// The random sprite name uses an integer from 1 to 4, giving names 10001 to 40001. The tilt is
	/// an integer from -20 to 19 degrees.
	/// </summary>
	private void play(int currentItem){
		GameObject yinfu=Instantiate(yinfuInstantiate);
		yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles=new Vector3(0,0,Random.Range(-20,20));
		yinfu.transform.parent=item[currentItem-1].transform;
		if(currentItem==1){
			yinfu.transform.localPosition=new Vector3(Random.Range(-2.0f,1.6f),Random.Range(-1.1f,0.27f),0);
		}else if(currentItem==2){
			yinfu.transform.localPosition=new Vector3(Random.Range(-2.0f,1.6f),Random.Range(-1.1f,0.27f),0);
		}else if(currentItem==3){
			yinfu.transform.localPosition=new Vector3(Random.Range(-2.0f,1.6f),Random.Range(-1.1f,0.27f),0);
		}
		// With SetSpeedBased, the second value is a speed, so the note rises 2 to 4 units relative
		// to its start at 2 to 3 units per second and is then destroyed.
		yinfu.transform.DOMoveY(Random.Range(2f,4f),Random.Range(2f,3.0f)).SetSpeedBased(true).SetRelative(true).OnComplete(()=>{
			Destroy(yinfu);
		});
	}


	/// <summary>
	/// Three cases by name. "parent" is a joined group, "piece" is a loose piece, and anything else
	/// is a joined child. SlicedSprite and Rigidbody2D are removed so physics stops moving what is
	/// being dragged. Sorting order -10 draws the dragged part above released parts at -19.
	/// </summary>
	private void onDownItem(tk2dUIItem item){
		if (item.GetComponent<SlicedSprite> ()!=null){
			item.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
			Destroy(item.GetComponent<SlicedSprite> ());
			Destroy(item.GetComponent<Rigidbody2D> ());
		}
		item.gameObject.layer=LayerMask.NameToLayer("touch");
		if (item.gameObject.name.Equals ("parent")) {
			item.GetComponent<MeshRenderer> ().sortingOrder = -10;
			for (int i = 1; i <= item.transform.childCount; i++) {
				item.transform.GetChild (i - 1).GetComponent<MeshRenderer> ().sortingOrder = -10;
				item.transform.GetChild (i - 1).gameObject.layer=LayerMask.NameToLayer("touch");
				if (item.transform.GetChild (i - 1).GetComponent<SlicedSprite> () != null) {
					item.transform.GetChild (i - 1).GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
					Destroy(item.transform.GetChild (i - 1).GetComponent<SlicedSprite> ());
					Destroy(item.transform.GetChild (i - 1).GetComponent<Rigidbody2D> ());
				}
			}
			item.GetComponent<tk2dUIDragItem> ().uiItem = item;
			item.GetComponent<tk2dUIDragItem> ().ButtonDown ();
		} else if (item.gameObject.name.Equals("piece")){
			item.GetComponent<tk2dUIDragItem> ().uiItem = item;
			item.GetComponent<tk2dUIDragItem> ().ButtonDown ();
			item.GetComponent<MeshRenderer> ().sortingOrder = -10;
		} else {
			// A grabbed child takes over as the group root. Its old parent is renamed "child" and
			// its siblings move under the grabbed item, so the whole group drags together.
			Transform parent = item.transform.parent;
			parent.gameObject.name = "child";
			item.transform.parent = transform;
			item.GetComponent<MeshRenderer> ().sortingOrder = -10;
			parent.GetComponent<MeshRenderer> ().sortingOrder = -10;
			parent.gameObject.layer=LayerMask.NameToLayer("touch");
			if (parent.GetComponent<SlicedSprite> () != null) {
				parent.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
				Destroy(parent.GetComponent<SlicedSprite> ());
				Destroy(parent.GetComponent<Rigidbody2D> ());
			}
			if (parent.childCount > 0) {
				// Children are copied into a list first, because reparenting them while indexing
				// parent.GetChild would shift the indices mid-loop.
				List<GameObject> listChild = new List<GameObject> ();
				for (int i = 1; i <= parent.childCount; i++) {
					parent.GetChild (i - 1).GetComponent<MeshRenderer> ().sortingOrder = -10;
					listChild.Add (parent.GetChild (i - 1).gameObject);
				}
				for (int i = 1; i <= listChild.Count; i++) {
					listChild [i - 1].transform.parent = item.transform;
					listChild [i - 1].gameObject.layer=LayerMask.NameToLayer("touch");
					if (listChild [i - 1].GetComponent<SlicedSprite> () != null) {
						listChild [i - 1].GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
						Destroy(listChild [i - 1].GetComponent<SlicedSprite> ());
						Destroy(listChild [i - 1].GetComponent<Rigidbody2D> ());
					}
				}
				listChild.Clear ();
                listChild = null;
			}
			parent.transform.parent = item.transform;
			item.GetComponent<tk2dUIDragItem> ().uiItem = item;
			item.GetComponent<tk2dUIDragItem> ().ButtonDown ();
			item.gameObject.name = "parent";
		}
	}
	/// <summary>
	/// Ends the drag and drops the sorting order back to -19. It then scans for the first other
	/// piece not named "child" whose centre lies within 0.5 world units, and snaps onto it.
	/// </summary>
	private void onUpItem(tk2dUIItem item){
		if (item.GetComponent<tk2dUIDragItem>()!=null) {
			item.GetComponent<tk2dUIDragItem> ().ButtonRelease ();
			item.GetComponent<MeshRenderer> ().sortingOrder = -19;
			if (item.transform.childCount > 0) {
				for (int i = 1; i <= item.transform.childCount; i++) {
					item.transform.GetChild (i - 1).GetComponent<MeshRenderer> ().sortingOrder = -19;
				}
			}
			Transform newParent = null;
			foreach (KeyValuePair<GameObject,bool> kvp in piece) {
				if (kvp.Key.Equals (item.gameObject))
					continue;
				if (kvp.Key.name.Equals ("child"))
					continue;
				float diss=Vector2.Distance(item.gameObject.transform.position,kvp.Key.transform.position);
				if (diss<=0.5f) {
					//检测新的父节点
					newParent = kvp.Key.transform;
					// The collider stays off while the piece slides into place, and the completion
					// callback turns it back on.
					item.GetComponent<Collider2D> ().enabled = false;
					item.transform.parent = kvp.Key.transform;
					piece [item.gameObject] = false;
					//子节点
					item.gameObject.name = "child";
					newParent.gameObject.name = "parent";
					//新父节点
					
					if (newParent.GetComponent<SlicedSprite> () != null) {
						newParent.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
						Destroy(newParent.GetComponent<SlicedSprite> ());
						Destroy(newParent.GetComponent<Rigidbody2D> ());
					}
					
					// Slides to the new parent's origin at 5 units per second. On arrival it plays
					// the find sound and a star effect that lasts 1 second. It then moves the
					// item's own children onto newParent, keeping the group one level deep, before
					// checking for completion.
					item.transform.DOLocalMove (Vector3.zero, 5).SetSpeedBased (true).OnComplete (() => {
						AudioManagerScript.getInstance().playFind();
						//播放那个粒子
						GameObject star=Instantiate(starInstantiate);
						star.transform.position=kvp.Key.transform.position;
						Destroy(star,1);
						item.GetComponent<Collider2D> ().enabled = true;
						if (item.transform.childCount > 0) {
							List<GameObject> listChild=new List<GameObject>();
							for (int i = 1; i <= item.transform.childCount; i++) {
								listChild.Add (item.transform.GetChild (i-1).gameObject);
							}
							for(int i=1;i<=listChild.Count;i++){
								listChild[i-1].transform.parent=newParent;
							}
							listChild.Clear();
                            listChild = null;
						}
						onCheck(newParent);
					});
					// The loop ends here, right after the dictionary is written, so the
					// enumeration never continues after that change.
					break;
				}
			}
		}
	}

	/// <summary>
	/// The puzzle is complete when one parent holds every other piece: with 6 pieces, that means 5
	/// children. listPos[currentItem-1] is the recorded home of panel s{currentItem}.
	/// </summary>
	private void onCheck(Transform parent){
		if (parent.childCount==piece.Count-1) {
			parent.transform.DOLocalMove (listPos[currentItem-1], 5).SetSpeedBased (true).OnComplete (() => {
				item[currentItem-1].SetActive(true);
				parent.gameObject.SetActive(false);
				isPiece=false;
				transform.parent.SendMessage("onPieceDone");
			});
		}
	}
}
